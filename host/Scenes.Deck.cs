// The deck screens: MainMenuDeck (choose the cards for a match) and MainMenuDeckManagement (feed and sell cards),
// with the card prefabs (also for other scenes: AnimalCard, SpecialCard, BlackCard) as Unity's scene and prefab files held them.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterDeck()
		{
			Runtime.Scenes["MainMenuDeck"] = () => Deck(false);
			Runtime.Scenes["MainMenuDeckManagement"] = () => Deck(true);
		}

		// A child at a place in its parent.
		static GameObject ChildAt(GameObject parent, string name, Vector3 at)
		{
			GameObject go = Child(parent, name);
			go.transform.localPosition = at;
			return go;
		}
		static tk2dUIItem Button(GameObject go, GameObject target, string method)
		{
			return Wire(go, target, method).GetComponent<tk2dUIItem>();
		}

		// A card's skin prefab: the sprite its collider is touched on, the loader of its parts, the parts its card finds.
		static GameObject CardSkin<T>(GameObject skin) where T : MonoBehaviour
		{
			Add<tk2dSprite>(skin);
			Add<BoxCollider2D>(skin);
			Child(skin, "New").SetActive(false);
			foreach (string part in new[] { "animal", "background" })
				Add<SpriteRenderer>(Child(skin, part));
			ChildAt(skin, "ShadowLocatorZoomOut", new Vector3(0.1f, -0.1f, 0));
			ChildAt(skin, "ShadowLocatorZoomIn", new Vector3(0.05f, -0.05f, 0));
			Add<T>(skin, load =>
			{
				foreach (var f in typeof(T).GetFields().Where(f => f.Name.StartsWith("_pref_")))
				{
					GameObject part = (GameObject)f.GetValue(load);
					string name = f.Name.Substring(6);
					if (name == "destroy" || name == "info" || name == "feeding")
					{
						Add<tk2dUIItem>(part);
						Add<MeshRenderer>(Child(part, "icon"));
					}
				}
			});
			skin.SceneMade = false;	// an authored prefab: what it lacks before its parts load is not there
			return skin;
		}
		// A card prefab: child 0 "CardLoading" shown while the skin loads, the card script, the skin made when it is enabled;
		// the wrapper that updates the card each frame, the battle's attack bump and shake (off until the battle turns it on).
		public static T CardPrefab<T, TLoad>(GameObject card) where T : ANIMAL_CardEntity where TLoad : MonoBehaviour
		{
			Child(card, "CardLoading");
			T entity = card.AddComponent<T>();
			CardArt(entity);
			Add<ANIMAL_CardCreateSkin>(card, s => CardSkin<TLoad>(s._prefabsSkin));
			Add<ANIMAL_CardWrapperEntity>(card);
			Add<ANIMAL_CardAnimations>(card);
			Add<ANIMAL_CardVibration>(card, v => v.enabled = false);
			return entity;
		}

		// A tutorial prefab: child 0 is the balloon with the text and the hand; a tap goes on.
		static void Tutorial(GameObject go)
		{
			go.tag = "Tutorial";
			GameObject skin = Child(go, "Skin");
			Add<tk2dTextMesh>(Child(skin, "Text"));
			Add<MeshRenderer>(Child(skin, "Hand"));
			Add<ANIMAL_Tutorial>(go);
		}
		// The sale's box: the price and yes/no, then a question to confirm; the Italian scene's box asks yes/no only.
		static void SellMessageBox(GameObject go)
		{
			if (ANIMAL_ITALIAN.IsItalian)
				Add<ANIMAL_FormDoubleMessageBox>(go, m =>
				{
					MessageBox(m._prefabsMessageBox, true);
					Wire(m._buttonYes.gameObject, go, "OK");
					Wire(m._buttonNo.gameObject, go, "NO");
				});
			else
				Add<ANIMAL_FormSellMessageBox>(go, m =>
				{
					MessageBox(m._prefabsMessageBox, true);
					Wire(m._buttonYes.gameObject, go, "OK");
					Wire(m._buttonNo.gameObject, go, "NO");
				});
		}

		static readonly string[] kFilters = { "All", "Exp", "Pet", "Adult", "Evoluted", "Blacks", "Specials", "Terrestri", "Anfibii", "Acqua", "Volatili", "Insetti", "Preistorici" };

		// The deck screen: the scrolling list of the player's cards, the deck's slots, the filters, back and play, the loading curtain.
		static void Deck(bool management)
		{
			GameObject camera = Build("Camera", null, go => { go.tag = "MainCamera"; Add<Camera>(go); });
			Build("Controller", null, Add<Util_Controller>);
			Build("Gui", null, Add<ANIMAL_Gui>);
			GameObject loading = Build("Loading", null, Add<ANIMAL_GameLoading>);
			if (management)
				Build("Alimentation", null, go => { Add<ANIMAL_PlayerTimerToAlimentationMangiare>(go); Add<ANIMAL_PlayerTimerToAlimentationBere>(go); });
			GameObject deck = Build("Deck", null, go => Add<ANIMAL_DeckController>(go, d =>
			{
				GameObject filters = ChildAt(go, "Filters", new Vector3(-6, 0, 0));
				d._deckManagement = management;
				d._offlineCards = Data("_cardsOffline");
				d._camera = camera.GetComponent<Camera>();
				d._loadingClosed = loading;
				loading.GetComponent<ANIMAL_GameLoading>()._finishedEvent.AddListener(d.Handle_LoadingOpened);
				d._scrollableArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
				d._scrollableArea.VisibleAreaLength = 7.9f;	// not a whole number of card strides (1.6, 2.6): the list code divides by ContentLength - VisibleAreaLength
				d._scrollableArea.transform.position = new Vector3(-4, -2, 0);
				Add<BoxCollider>(d._scrollableArea.gameObject);
				d._prefabItem.SetBounds(new Vector3(0, -2, 0), new Vector3(management ? 2.6f : 1.6f, 0, 0));
				CardPrefab<ANIMAL_CardEntity, ANIMAL_CardLoadAsync>(d._prefabAnimalCard);
				CardPrefab<ANIMAL_CardSpecialEntity, ANIMAL_CardSpecialLoadAsync>(d._prefabSpecialCard);
				CardPrefab<ANIMAL_CardBlackEntity, ANIMAL_CardBlackLoadAsync>(d._prefabBlackCard);
				Tutorial(d._prefabTutorial);
				MessageBox(d._prefabsDialogMessageBox, false);
				SellMessageBox(d._prefabsDialogDoubleMessageBox);
				for (int i = 0; i < (management ? 0 : 9); i++)
				{
					bool animal = i < 5;
					int n = animal ? i + 1 : i - 4;
					GameObject slot = ChildAt(go, (animal ? "Animal" : "Special") + n, new Vector3(animal ? -4 + 2 * i : -4 + 2 * (i - 5), animal ? 3 : 1, 0));
					GameObject remove = Child(slot, "remove");
					Button(remove, go, (animal ? "RemoveCardAnimal" : "RemoveCardSpecial") + n);
					remove.SetActive(false);
					var item = new ANIMAL_DeckController.ItemForGame { _tag = (n - 1).ToString(), _locator = slot, _button = remove };
					(animal ? d._locatorAnimals : d._locatorSpecials).Add(item);
				}
				foreach (string f in kFilters)
				{
					var field = typeof(ANIMAL_DeckController).GetField("kTextBy" + (f == "Anfibii" ? "Anfibi" : f)) ?? typeof(ANIMAL_DeckController).GetField("kText" + f);
					tk2dTextMesh label = (tk2dTextMesh)field.GetValue(d);
					label.text = label.name = f;
					label.transform.SetParent(filters.transform, false);
					d._buttons.Add(Button(label.gameObject, go, "FilterBy" + f));
				}
			}));
			Build("Menu", null, go => Add<ANIMAL_MainMenuDeck>(go, m =>
			{
				foreach (ANIMAL_DeckController blank in new[] { m._controller, m._deckController })
				{
					blank.gameObject.SetActive(false);
					UnityEngine.Object.Destroy(blank.gameObject);
				}
				m._controller = m._deckController = deck.GetComponent<ANIMAL_DeckController>();
				m._buttons.Add(Button(ChildAt(go, "Back", new Vector3(-7, 4, 0)), go, "OnPressBackButton"));
				if (!management)
					m._buttons.Add(Button(ChildAt(go, "Play", new Vector3(7, 4, 0)), go, "OnPressToGameButton"));
				Event(m._loadingClosing, 1, go, "OnToMainMenu");
				Event(m._loadingClosingToDungeon, 1, go, "OnToDungeon");
				Event(m._loadingClosingToDungeonMenu, 1, go, "OnToDungeonMenu");
				Event(m._loadingClosingToDungeonArena, 1, go, "OnToDungeonArena");
				Event(m._loadingClosingToGame, 1, go, "OnToGame");
				Event(m._loadingClosingToGameCerbero, 1, go, "OnToGameCerbero");
				MessageBox(m._prefabsMessageBox, false);
				Tutorial(m._prefabsTutorialRight);
				m._prefabsPartitaCreata.tag = "MessageBoxPartitaCreata";
				Add<ANIMAL_MessagePartitaCreata>(m._prefabsPartitaCreata);
				Button(m._prefabsPartitaCreata, "OK", m._prefabsPartitaCreata, "OnPressedOn");
			}));
		}
	}
}
