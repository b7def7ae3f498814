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
				BazarController(b._deckController, b);
				b._buttons.Add(Button(go, "Back", go, "OnPressBackButton").GetComponent<tk2dUIItem>());
				// the closing curtain's end
				Event(b._loadingClosing, 1, go, "OnToMainMenu");
			}));
		}

		static void BazarController(ANIMAL_BazarController c, ANIMAL_Bazar bazar)
		{
			GameObject go = c.gameObject;
			c._scrollableArea.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
			c._scrollableArea.VisibleAreaLength = 10;
			c._scrollableArea.GetComponent<BoxCollider>();
			c._contents = c._scrollableArea.contentContainer;
			// the opening curtain: the controller hides it when the catalogue is in, and its end starts the tutorials
			Add<ANIMAL_GameLoading>(c._loadingClosed, l => l._finishedEvent.AddListener(c.Handle_LoadingOpened));
			c._loadingClosed.SetActive(true);

			// a cell of the list: price, discount and "new" marks, buy and info buttons
			c._prefabItem.SetBounds(new Vector3(0, -3.6f, 0), new Vector3(2.6f, 0, 0));
			Add<ANIMAL_BazarDeckItemTemplate>(c._prefabItem.gameObject);
			GameObject info = Child(c._prefabItem.gameObject, "BazarInfo");
			Child(info, "Discount").AddComponent<tk2dSprite>().gameObject.SetActive(false);
			Child(info, "New").AddComponent<MeshRenderer>().enabled = false;
			Child(Child(info, "SkinPrice"), "Text").AddComponent<tk2dTextMesh>();
			Button(info, "ButtonBuy", null, "");
			Button(info, "ButtonInfo", null, "");

			CardPrefab<ANIMAL_CardEntity>(c._prefabAnimalCard);
			CardPrefab<ANIMAL_CardBlackEntity>(c._prefabBlackCard);
			CardPrefab<ANIMAL_CardSpecialEntity>(c._prefabSpecialCard);
			CardPrefab<ANIMAL_CardBustinaEntity>(c._prefabBustineCard);

			MessageBox(c._prefabsDialogMessageBox, false);
			MessageBox(c._prefabsDialogMessageBoxNoCrystal, false);
			c._prefabsDialogMessageBoxNoCrystal.GetComponent<ANIMAL_FormMessageBox>()._buttonChiudi.SetActive(true);
			Add<ANIMAL_FormDoubleMessageBox>(c._prefabsDialogDoubleMessageBox, b =>
			{
				Child(c._prefabsDialogDoubleMessageBox, "Background");
				MessageBox(b._prefabsMessageBox, true);
				Wire(b._buttonYes.gameObject, c._prefabsDialogDoubleMessageBox, "OK");
				Wire(b._buttonNo.gameObject, c._prefabsDialogDoubleMessageBox, "NO");
			});
			c._prefabTutorial.tag = "Tutorial";
			GameObject skin = Child(c._prefabTutorial, "Skin");
			Child(skin, "Text").AddComponent<tk2dTextMesh>();
			Child(skin, "Hand").AddComponent<MeshRenderer>();
			Add<ANIMAL_Tutorial>(c._prefabTutorial);
			BuyCardsPrefab(c._prefabsBuyCards, c, bazar);
			PurchaserPrefab(c._prefabsIAP);

			// the filter buttons, each with its label
			GameObject filters = Child(go, "Filters");
			foreach (string f in BazarFilters)
			{
				GameObject button = Button(filters, f, go, "FilterBy" + f);
				var label = (tk2dTextMesh)typeof(ANIMAL_BazarController).GetField(f == "All" ? "kTextAll" : f == "Anfibii" ? "kTextByAnfibi" : "kTextBy" + f).GetValue(c);
				label.transform.SetParent(button.transform, false);
				label.text = f;
				c._buttons.Add(button.GetComponent<tk2dUIItem>());
			}

			// the balance, and the coins that fly to it when spent
			c._userMoney.GetComponent<tk2dTextMesh>();
			c._userMoney._particle.AddComponent<tk2dSprite>();
			c._userMoney._particle.AddComponent<ANIMAL_GuiParticle>();
		}

		// A card prefab: the card script over a skin (its first child) with its cover and the destroy and info buttons' icons.
		static void CardPrefab<T>(GameObject card) where T : ANIMAL_CardEntity
		{
			GameObject skin = Child(card, "skin");
			skin.AddComponent<BoxCollider2D>();
			Child(skin, "cover").AddComponent<tk2dSprite>().gameObject.AddComponent<MeshRenderer>();
			foreach (string button in new[] { "destroy", "info" })
				Child(Child(skin, button), "Icon").AddComponent<MeshRenderer>();
			CardArt(card.AddComponent<T>());
		}

		// The pack reveal: its intro animation's end asks for the cards; its start and end lock and free the shop.
		static void BuyCardsPrefab(GameObject g, ANIMAL_BazarController c, ANIMAL_Bazar bazar)
		{
			Child(g, "Card");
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
			Add<ANIMAL_Gui>(panel);
			Add<ANIMAL_Purchaser>(panel, p =>
			{
				MessageBox(p._prefabsMessageBox, false);
				string[] bags = { "BuyBagSmall", "BuyBagMedium", "BuyBagBig", "BuyBagHeavy" };
				p._descriptions = new tk2dTextMesh[4];
				p._prices = new tk2dTextMesh[4];
				p._coins = new tk2dTextMesh[4];
				for (int i = 0; i < 4; i++)
				{
					GameObject bag = Button(panel, bags[i], panel, bags[i]);
					p._descriptions[i] = Child(bag, "Description").AddComponent<tk2dTextMesh>();
					p._prices[i] = Child(bag, "Price").AddComponent<tk2dTextMesh>();
					p._coins[i] = Child(bag, "Coins").AddComponent<tk2dTextMesh>();
				}
				Button(panel, "Close", panel, "Close");
				Button(panel, "Restore", panel, "RestorePurchases");
				Button(p._buttonVideoOn, "Video", panel, "ShowVideo").AddComponent<tk2dSprite>();
				Child(p._buttonVideoOn, "Coins").AddComponent<tk2dTextMesh>().gameObject.AddComponent<ANIMAL_PurchaserVideoButton>();
				Child(p._buttonVideoOff, "Timer").AddComponent<tk2dTextMesh>();
				p._buttonVideoOn.SetActive(true);
				p._buttonVideoOff.SetActive(true);
				Credit(p._PurchasedBagSmall, () => ANIMAL_GameProperties.Instance._IAP_BAG_1, p.GotReward);
				Credit(p._PurchasedBagMedium, () => ANIMAL_GameProperties.Instance._IAP_BAG_2, p.GotReward);
				Credit(p._PurchasedBagBig, () => ANIMAL_GameProperties.Instance._IAP_BAG_3, p.GotReward);
				Credit(p._PurchasedBagHeavy, () => ANIMAL_GameProperties.Instance._IAP_BAG_4, p.GotReward);
				Credit(p._onVideRewardShowed, () => ANIMAL_GameProperties.Instance._IAP_VIDEO, p.GotRewardVideo);
			});
		}
		static void Credit(UnityEvent e, Func<int> coins, UnityAction then)
		{
			e.AddListener(() => ANIMAL_Gui.Instance.AddCoins(coins()));
			e.AddListener(then);
		}
	}
}
