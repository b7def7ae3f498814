// The battle scenes: Game (loaded by FakeGame) and GameCerbero (loaded by FakeGameCerbero), each an ANIMAL_GameArcade
// with its card prefabs, locators, popups and HUD, and the scene events that code does not raise.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterGame()
		{
			Runtime.Scenes["Game"] = () => Game(false);
			Runtime.Scenes["GameCerbero"] = () => Game(true);
		}

		static void Game(bool cerbero)
		{
			Build("Main Camera", null, go => { go.tag = "MainCamera"; Add<Camera>(go); Add<ANIMAL_VibrationCamera>(go); });
			Build("Facebook", null, Add<ANIMAL_Facebook>);
			Build("GameBlackBackground", null, go => { go.tag = "GameBlackBackground"; Add<tk2dSprite>(go); Add<ANIMAL_GameBlackBackground>(go); });
			GameObject coins = null;
			Build("GameUI", null, go =>
			{
				Add<ANIMAL_GameUI>(go);
				coins = Build("Coins", go.transform, c => { Add<ANIMAL_Gui>(c); Add<Util_iTweenMoveY>(c, t => t.enabled = false); });
			});
			ANIMAL_GameArcade arcade = null;
			Build("Game", null, go => arcade = Add<ANIMAL_GameArcade>(go, a =>
			{
				a._testWinSpecialCard = false;
				GameCard<ANIMAL_CardEntity, ANIMAL_CardLoadAsync>(a._defaultGameCard);
				GameCard<ANIMAL_CardSpecialEntity, ANIMAL_CardSpecialLoadAsync>(a._defaultGameSpecialCard);
				GameCard<ANIMAL_CardBlackEntity, ANIMAL_CardBlackLoadAsync>(a._defaultGameBlackCard);
				if (cerbero)
				{
					GameObject c = Runtime.Placeholder("GameCardCerbero", go.transform, typeof(GameObject));
					GameCard<ANIMAL_CardEntity, ANIMAL_CardLoadAsync>(c)._isCerbero = true;
					a._defaultGameCardCerbero.Add(c);
				}
				a._playerLocators = Locators("PlayerLocators", go.transform, -1);
				a._opponentLocators = Locators("OpponentLocators", go.transform, 1);
				a._actionsLocators = new GameObject("ActionsLocators");
				a._actionsLocators.transform.parent = go.transform;
				Locator("LocBeginActionPlayer", a._actionsLocators.transform, 0, -1);
				Locator("LocBeginActionOpponent", a._actionsLocators.transform, 0, 1);
				Runtime.Placeholder("PopupEsperienza", go.transform, typeof(GameObject));
				a._animalsBeat.SetActive(true);
				Add<ANIMAL_BeatManager>(a._animalsBeat, b =>
				{
					foreach (GameObject beat in new[] { b._localAnimal, b._remoteAnimal }) { beat.SetActive(true); Add<SpriteRenderer>(beat); Add<ANIMAL_Beat>(beat); }
					b._lines.SetActive(true);
					Add<SpriteRenderer>(b._lines);
					Add<ANIMAL_BeatFX>(b._lines);
				});
				Add<ANIMAL_GameResult>(a._prefabsResult);
				MessageBox(a._prefabsMessageBox, false);
				Tutorial(a._prefabTutorial);
				WinSpecialCard(a._prefabsWinSpecialCard);
				WinSpecialCard(a._prefabsWinSpecialCardCerbero);
				Event(a._prefabsWinSpecialCardCerbero, 5, go, "Handle_SpecialCardCerberoDone");
				Add<tk2dSprite>(a._prefabsBlackCardSpot);
				Add<ParticleSystem>(a._particleBlackCardNotEffect);
				Add<ANIMAL_AutoDestroyParticle>(a._particleBlackCardNotEffect);
				a._prefabsGuiCoins = coins;
				Add<ANIMAL_AddCoinsPopup>(a._prefabsAddCoinsPopup, p => p._finishedEvent.AddListener(a.CrystalEarned));
				Event(a._loadingToMainMenu, 1, go, "HandleLoadingToMainMenu_Finished");
				a._cardsName = Data("_cardsName");
				GameObject buttons = Child(a._prefabsButtonsShareAndContinue, "Buttons");
				Add<ANIMAL_GameShareAndContinue>(buttons);
				Button(buttons, "Share", go, "CallShare");
				Button(buttons, "Continue", go, "CallContinue");
			}));
			Build("Loading", null, go => Add<ANIMAL_GameLoading>(go, l => l._finishedEvent.AddListener(arcade.EndLoading)));
			Decor();
		}

		// The table's decor: a flickering light, a flame, a glowing sphere, rising bubbles, the floating "+N" popups,
		// the error panel and the player's place.
		static void Decor()
		{
			Build("Decor", null, go =>
			{
				GameObject light = Child(go, "Light");
				light.AddComponent<SpriteRenderer>();
				Add<Util_iTweenAlpha>(light, t => t._nodes.Add(new Util_iTweenAlpha.Node { _start = 0.5f, _end = 1, _timeTo = 2 }));
				Add<ANIMAL_Lighting>(light);
				GameObject flame = Child(go, "Flame");
				flame.AddComponent<SpriteRenderer>();
				Add<ANIMAL_AnimationFlame>(flame);
				GameObject sphere = Child(go, "Sphere");
				sphere.AddComponent<SpriteRenderer>();
				Add<Util_iTweenAlpha>(sphere);
				Add<ANIMAL_BackgroundSphere>(sphere);
				Add<ANIMAL_LittleParticleManager>(Child(go, "Bubbles"), m => Bubble(m._template));
				Add<ANIMAL_LittleParticle>(Child(go, "Particle"));
				Add<FX_PopupManager>(Child(go, "Popups"), m =>
				{
					GameObject text = Child(m._popup, "Text");
					text.AddComponent<tk2dTextMesh>();
					Child(text, "Shadow").AddComponent<tk2dTextMesh>();
					Add<FX_Popup>(m._popup);
				});
				Add<ANIMAL_GameError>(Child(go, "Error"));
				Add<ANIMAL_GamePlayer>(Child(go, "Player"));
			});
		}
		// A bubble that rises, fades and goes.
		static void Bubble(GameObject template)
		{
			Add<SpriteRenderer>(template);
			Add<ANIMAL_LittleParticleSphere>(template);
		}

		// A card of the battle: the card prefab, its skin measured by its renderer.
		static T GameCard<T, TLoad>(GameObject card) where T : ANIMAL_CardEntity where TLoad : MonoBehaviour
		{
			T entity = CardPrefab<T, TLoad>(card);
			card.GetComponent<ANIMAL_CardCreateSkin>()._prefabsSkin.AddComponent<MeshRenderer>();
			return entity;
		}

		// The special card won at the end of a match: the card, an authored special card whose skin already holds its parts (no loader).
		static void WinSpecialCard(GameObject popup)
		{
			Add<ANIMAL_GameWinSpecialCard>(popup, w =>
			{
				Child(w._prefabsTemplateCard, "CardLoading");
				GameObject skin = Child(w._prefabsTemplateCard, "skin");
				skin.AddComponent<tk2dSprite>();
				foreach (string button in new[] { "info", "destroy" })
					Child(Child(skin, button), "icon").AddComponent<MeshRenderer>();
				CardArt(w._prefabsTemplateCard.AddComponent<ANIMAL_CardSpecialEntity>());
			});
		}

		// The card prefab's art, a blank sprite for each animal (field 5) or background (field 6) file named in the card catalogues.
		static Sprite[] CardArt(int field)
		{
			return (Data("_cards").text + "\n" + Data("_cardsOffline").text).Split('\n').Select(l => l.Trim().Split('@')).Where(f => f.Length > field && f[0] == "")
				.Select(f => f[field]).Distinct().Select(n => { Sprite s = Sprite.Create(new Texture2D(), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)); s.name = n; return s; }).ToArray();
		}
		// A card prefab's art: its backgrounds and its animals.
		static void CardArt(ANIMAL_CardEntity card)
		{
			card._backgrounds = CardArt(6);
			card._spritesAnimal = CardArt(5);
		}

		// Nine card places in a row (five fighters, then the special and black cards) on one side of the table.
		static GameObject Locators(string name, Transform parent, float side)
		{
			GameObject locators = new GameObject(name);
			locators.transform.parent = parent;
			for (int i = 1; i <= 9; i++)
				Locator("Loc" + i, locators.transform, i <= 5 ? (i - 3) * 3f : (i - 7.5f) * 3f, side * (i <= 5 ? 3f : 6f));
			return locators;
		}
		static void Locator(string name, Transform parent, float x, float y)
		{
			GameObject loc = new GameObject(name);
			loc.transform.parent = parent;
			loc.transform.position = new Vector3(x, y, 0);
		}
	}
}
