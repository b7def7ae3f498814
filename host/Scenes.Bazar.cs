// The bazar (card shop, reached through FakeShop): the shop list and its cell, the card prefabs, the pack reveal, the message boxes,
// the coin-bag and video panel, and the scene events that code does not raise (curtains, buttons, the reveal's intro, bought bags).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterBazar()
		{
			Runtime.Scenes["Bazar"] = Bazar;
		}

		static readonly string[] BazarFilters = { "New", "Legend", "Comuni", "PiuForti", "All", "Exp", "Pet", "Adult", "Evoluted", "Blacks", "Bustine", "Specials", "Terrestri", "Anfibii", "Acqua", "Volatili", "Insetti", "Preistorici" };

		static void Bazar()
		{
			Build("Bazar", null, go => Add<ANIMAL_Bazar>(go, b =>
			{
				b._errorJumpToMainMenu = false;
				BazarController(b._deckController, b);
				b._buttons.Add(Button(go.transform, "Back", go, "OnPressBackButton"));
				// the closing curtain's end
				Event(b._loadingClosing, 1, go, "OnToMainMenu");
			}));
		}

		static void BazarController(ANIMAL_BazarController c, ANIMAL_Bazar bazar)
		{
			Transform t = c.transform;
			c._scrollableArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
			c._scrollableArea.VisibleAreaLength = 10;
			c._scrollableArea.gameObject.AddComponent<BoxCollider>();
			c._contents = c._scrollableArea.contentContainer;
			// the opening curtain: the controller hides it when the catalogue is in, and its end starts the tutorials
			Add<ANIMAL_GameLoading>(c._loadingClosed, l => l._finishedEvent.AddListener(c.Handle_LoadingOpened));
			c._loadingClosed.SetActive(true);

			// a cell of the list: price, discount and "new" marks, buy and info buttons
			tk2dUILayout item = c._prefabItem;
			item.SetBounds(new Vector3(0, -3.6f, 0), new Vector3(2.6f, 0, 0));
			item.gameObject.AddComponent<ANIMAL_BazarDeckItemTemplate>();
			Transform info = Runtime.Placeholder("BazarInfo", item.transform, null).transform;
			Child<tk2dSprite>(info, "Discount").gameObject.SetActive(false);
			Child<MeshRenderer>(info, "New").enabled = false;
			Child<tk2dTextMesh>(Runtime.Placeholder("SkinPrice", info, null).transform, "Text");
			Button(info, "ButtonBuy", null, null);
			Button(info, "ButtonInfo", null, null);

			CardPrefab<ANIMAL_CardEntity>(c._prefabAnimalCard);
			CardPrefab<ANIMAL_CardBlackEntity>(c._prefabBlackCard);
			CardPrefab<ANIMAL_CardSpecialEntity>(c._prefabSpecialCard);
			CardPrefab<ANIMAL_CardBustinaEntity>(c._prefabBustineCard);

			MessageBoxPrefab(c._prefabsDialogMessageBox, false);
			MessageBoxPrefab(c._prefabsDialogMessageBoxNoCrystal, true);
			DoubleMessageBoxPrefab(c._prefabsDialogDoubleMessageBox);
			TutorialPrefab(c._prefabTutorial);
			BuyCardsPrefab(c._prefabsBuyCards, c, bazar);
			PurchaserPrefab(c._prefabsIAP);

			// the filter buttons, each with its label
			Transform filters = Runtime.Placeholder("Filters", t, null).transform;
			foreach (string f in BazarFilters)
			{
				string method = f == "Blacks" ? "FilterByBlacks" : "FilterBy" + f;
				tk2dUIItem button = Button(filters, f, c.gameObject, method);
				var label = (tk2dTextMesh)typeof(ANIMAL_BazarController).GetField(f == "All" ? "kTextAll" : f == "Anfibii" ? "kTextByAnfibi" : "kTextBy" + f).GetValue(c);
				label.transform.SetParent(button.transform, false);
				label.text = f;
				c._buttons.Add(button);
			}

			// the balance, and the coins that fly to it when spent
			c._userMoney.gameObject.AddComponent<tk2dTextMesh>();
			c._userMoney._particle.AddComponent<tk2dSprite>();
			c._userMoney._particle.AddComponent<ANIMAL_GuiParticle>();
		}

		// A card prefab: the card script over a skin (its first child) with its cover and the destroy and info buttons' icons.
		static GameObject CardPrefab<T>(GameObject card) where T : ANIMAL_CardEntity
		{
			Transform skin = Runtime.Placeholder("skin", card.transform, typeof(BoxCollider2D)).transform;
			Child<tk2dSprite>(skin, "cover").gameObject.AddComponent<MeshRenderer>();
			foreach (string button in new[] { "destroy", "info" })
				Child<MeshRenderer>(Runtime.Placeholder(button, skin, null).transform, "Icon");
			card.AddComponent<T>();
			return card;
		}

		// A tk2d button: a click sends the method to the target (the scene's message wiring).
		static tk2dUIItem Button(Transform parent, string name, GameObject target, string method)
		{
			tk2dUIItem b = Child<tk2dUIItem>(parent, name);
			b.gameObject.AddComponent<BoxCollider>();
			b.sendMessageTarget = target;
			b.SendMessageOnClickMethodName = method ?? "";
			return b;
		}

		static T Child<T>(Transform parent, string name) where T : Component
		{
			return Runtime.Placeholder(name, parent, typeof(T)).GetComponent<T>();
		}

		// The message box prefab: OK (and NO), with CHIUDI for the box that offers the coin bags.
		static GameObject MessageBoxPrefab(GameObject box, bool chiudi)
		{
			box.AddComponent<ANIMAL_FormMessageBox>();
			Button(box.transform, "OK", box, "OK");
			Button(box.transform, "NO", box, "NO");
			if (chiudi) Button(box.transform, "CHIUDI", box, "CHIUDI");
			return box;
		}

		static void DoubleMessageBoxPrefab(GameObject box)
		{
			Runtime.Placeholder("Background", box.transform, null);
			MessageBoxPrefab(box.AddComponent<ANIMAL_FormDoubleMessageBox>()._prefabsMessageBox, false);
			Button(box.transform, "OK", box, "OK");
			Button(box.transform, "NO", box, "NO");
		}

		static void TutorialPrefab(GameObject tutorial)
		{
			tutorial.tag = "Tutorial";
			Transform skin = Runtime.Placeholder("Skin", tutorial.transform, null).transform;
			Child<tk2dTextMesh>(skin, "Text");
			Child<MeshRenderer>(skin, "Hand");
			tutorial.AddComponent<ANIMAL_Tutorial>();
		}

		// The pack reveal: its intro animation's end asks for the cards; its start and end lock and free the shop.
		static void BuyCardsPrefab(GameObject g, ANIMAL_BazarController c, ANIMAL_Bazar bazar)
		{
			Runtime.Placeholder("Card", g.transform, null);
			Add<ANIMAL_BazarBuyCards>(g, b =>
			{
				b._isDungeon = false;
				// the won card's prefab by kind: 0 special, 1-10 the experience cards, 11 animal, 12 black
				for (int i = 0; i < 11; i++) b._prefabsTemplateCard.Add(c._prefabSpecialCard);
				b._prefabsTemplateCard.Add(c._prefabAnimalCard);
				b._prefabsTemplateCard.Add(c._prefabBlackCard);
				b._startEvent.AddListener(bazar.HandleCardEarnedStart);
				b._finishedEvent.AddListener(bazar.HandleCardEarnedFinished);
			});
			Event(g, 1, g, "OnIntroFinished");
		}

		// The coin bags and the rewarded video. A bought bag or a watched video credits its coins (ANIMAL_Gui, add_coins.php) and frees the panel.
		static void PurchaserPrefab(GameObject panel)
		{
			Transform t = panel.transform;
			ANIMAL_Gui gui = Child<tk2dTextMesh>(t, "Coins").gameObject.AddComponent<ANIMAL_Gui>();
			gui._text = gui.GetComponent<tk2dTextMesh>();
			Add<ANIMAL_Purchaser>(panel, p =>
			{
				MessageBoxPrefab(p._prefabsMessageBox, false);
				string[] bags = { "BuyBagSmall", "BuyBagMedium", "BuyBagBig", "BuyBagHeavy" };
				p._descriptions = new tk2dTextMesh[4];
				p._prices = new tk2dTextMesh[4];
				p._coins = new tk2dTextMesh[4];
				for (int i = 0; i < 4; i++)
				{
					tk2dUIItem bag = Button(t, bags[i], panel, bags[i]);
					p._descriptions[i] = Child<tk2dTextMesh>(bag.transform, "Description");
					p._prices[i] = Child<tk2dTextMesh>(bag.transform, "Price");
					p._coins[i] = Child<tk2dTextMesh>(bag.transform, "Coins");
				}
				Button(t, "Close", panel, "Close");
				Button(t, "Restore", panel, "RestorePurchases");
				Button(p._buttonVideoOn.transform, "Video", panel, "ShowVideo").gameObject.AddComponent<tk2dSprite>();
				Child<tk2dTextMesh>(p._buttonVideoOn.transform, "Coins").gameObject.AddComponent<ANIMAL_PurchaserVideoButton>();
				Child<tk2dTextMesh>(p._buttonVideoOff.transform, "Timer");
				p._buttonVideoOn.SetActive(true);
				p._buttonVideoOff.SetActive(true);
				Credit(p._PurchasedBagSmall, p, () => ANIMAL_GameProperties.Instance._IAP_BAG_1, p.GotReward);
				Credit(p._PurchasedBagMedium, p, () => ANIMAL_GameProperties.Instance._IAP_BAG_2, p.GotReward);
				Credit(p._PurchasedBagBig, p, () => ANIMAL_GameProperties.Instance._IAP_BAG_3, p.GotReward);
				Credit(p._PurchasedBagHeavy, p, () => ANIMAL_GameProperties.Instance._IAP_BAG_4, p.GotReward);
				Credit(p._onVideRewardShowed, p, () => ANIMAL_GameProperties.Instance._IAP_VIDEO, p.GotRewardVideo);
			});
		}
		static void Credit(UnityEvent e, ANIMAL_Purchaser p, Func<int> coins, UnityAction then)
		{
			e.AddListener(() => ANIMAL_Gui.Instance.AddCoins(coins()));
			e.AddListener(then);
		}
	}
}
