// The bazar: the catalogue and coins, filters, card info, buying a card or a pack with coins, coin bags, videos, leaving.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BazarTests : GameTest
{
	/// <summary>
	/// The server account id of the test's player, set by OpenShop or read from the game after
	/// ReachHall; ServerCoins and ServerDeck query this account.
	/// </summary>
	int _id;

	// The server's answer to a request of the game's own (form fields as "a=1&b=2").
	string Post(string script, string fields)
	{
		using (var http = new HttpClient())
		{
			// Fields must be key=value pairs with distinct keys and no '&' or '=' inside a value:
			// a pair without '=' makes f[1] throw, and a repeated key makes ToDictionary throw.
			var form = new FormUrlEncodedContent(fields.Split('&').Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]));
			// The script name is appended to /animal/scripts/, which is the path the route table
			// matches. The calls block on .Result, so the reply text is complete before Post
			// returns.
			return http.PostAsync("http://127.0.0.1:" + Server.Port + "/animal/scripts/" + script, form).Result.Content.ReadAsStringAsync().Result;
		}
	}
	/// <summary>
	/// get_coins.php answers with a bare number, hence the int.Parse rather than an XML lookup.
	/// </summary>
	int ServerCoins() { return int.Parse(Post("get_coins.php", "user_id=" + _id)); }
	string ServerDeck() { return Post("deck.php", "user_id=" + _id + "&version=1"); }

	// A registered player with some coins, logged in as login leaves ANIMAL_GameData, reaches the shop through FakeShop.
	void OpenShop(int coins, bool firstVisit = false)
	{
		// Registration comes first so that the login below finds the account; both use the same
		// name and password.
		Post("register.php", "username=Shopper&password=secret1&secret_question=1&secret_answer=dog&version=1");
		string login = Post("login.php", "username=Shopper&password=secret1&version=1");
		// The id comes from the player element of the login XML. If the pattern does not match,
		// Value is empty and int.Parse throws, so a failed login stops the test here.
		_id = int.Parse(System.Text.RegularExpressions.Regex.Match(login, "player id=\"(\\d+)\"").Groups[1].Value);
		Post("add_coins.php", "user_id=" + _id + "&coins=" + coins);
		// The scenes start before the shop is loaded so that texts and game properties can load;
		// the next line waits for both of them.
		Host.Scenes.Start();
		Assert.True(WaitFor(() => Util_Texts.isParsed && ANIMAL_GameProperties.Instance.IsLoaded, 3));
		// The player's identity is set by hand instead of by logging in through the screens, so
		// the shop's requests carry this account's id and name.
		ANIMAL_GameData.Instance.Player.Properties = new ANIMAL_ServerProtocol.PLAYER { _avatar = new ANIMAL_ServerProtocol.AVATAR { _id = _id, _name = "Shopper" } };
		if (!firstVisit)
			foreach (string seen in new[] { "_tutorial4", "_deckmessage", "_tutorial4slots" }) PlayerPrefs.SetInt(seen, 1);
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeShop");
		// The shop counts as ready only once its controller exists and the loading curtain object
		// is no longer active.
		Assert.True(WaitFor(() => Shop != null && Active("_loadingClosed") == null, 10), "the curtain opens when the catalogue is in");
	}
	ANIMAL_BazarController Shop { get { return ANIMAL_BazarController.Instance; } }
	/// <summary>
	/// _currentItems holds indexes into _allItems. The names it yields are text ids such as "1011",
	/// not display names.
	/// </summary>
	IEnumerable<string> Shown() { return Shop._currentItems.Select(i => Shop._allItems[i]._properties._name); }
	// A filter, then the buy button of its first card.
	void Buy(string filter)
	{
		// The filter decides which card comes first, so the buy button acts on that card, for
		// example the shark under Acqua.
		Cmd("click Filters/" + filter, "click ButtonBuy");
	}
	/// <summary>
	/// This accepts the purchase question and then dismisses the message box that follows. Tests
	/// that expect a result box after it wait for that box themselves.
	/// </summary>
	void Confirm() { Cmd("click _prefabsDialogDoubleMessageBox(Clone)/_buttonYes", "click _prefabsMessageBox(Clone)/_button"); }

	// From the hall, as a player goes: the shop button, its loading curtain, FakeShop, the bazar.
	[Fact]
	public void TheHallsShopButtonShowsTheCatalogueTheCoinsAndTheFirstVisitTutorial()
	{
		ReachHall("Shopper");
		_id = ANIMAL_GameData.Instance.Player.GetID();
		// The coins are credited on the server before the shop opens, so the shop's first read
		// shows 250.
		Post("add_coins.php", "user_id=" + _id + "&coins=250");
		Cmd("click _buttons/Shop");
		Assert.True(WaitFor(() => Shop != null && Active("_loadingClosed") == null, 10), "the curtain opens when the catalogue is in");
		Assert.Equal("250", Active("_userMoney").GetComponent<tk2dTextMesh>().text);
		// With the tutorial keys unset, the opening list is these four items in this order.
		Assert.Equal(new[] { "1011", "1012", "1102", "9001" }, Shown());
		Assert.Equal("150", Active("contentContainer/_prefabItem(Clone)/BazarInfo/SkinPrice/Text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("T-Rex", Active("contentContainer/_prefabAnimalCard(Clone)/skin/name").GetComponent<tk2dTextMesh>().text);
		// The first-visit tutorial shows because this test, unlike OpenShop, sets no "seen" keys.
		Assert.NotNull(Active("_prefabTutorial(Clone)"));
		Cmd("click Filters/All");
		Assert.Equal(4, Shown().Count());	// the filters wait for the first visit's tutorial
	}

	[Fact]
	public void FiltersShowTheirKindAndLightTheirLabel()
	{
		OpenShop(0);
		Cmd("click Filters/Specials");
		// The order of the specials is not under test, so the names are sorted before the
		// comparison.
		Assert.Equal(new[] { "2001", "2002", "2003", "2004" }, Shown().OrderBy(n => n));
		Cmd("click Filters/Acqua");
		Assert.Equal(new[] { "1005", "1006" }, Shown());
		// Only the chosen filter's label turns yellow; the label lit before it goes back to white.
		Assert.Equal(Color.yellow, Shop.kTextByAcqua.color);
		Assert.Equal(Color.white, Shop.kTextBySpecials.color);
	}

	[Fact]
	public void CardInfoShowsTheAnimalAndItsHome()
	{
		OpenShop(0);
		Cmd("click Filters/Acqua", "click ButtonInfo");
		string text = Active("_prefabsDialogMessageBox(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text;
		// The info box starts with the card's name, followed by its home as text 30205 in italics.
		Assert.StartsWith("Shark (<i>" + Util_Texts.getText(30205) + "</i>)", text);
		// The shop stays disabled while the box is open and is enabled again once the box is
		// closed.
		Assert.False(Shop.Enabled);
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		Assert.True(Shop.Enabled);
	}

	[Fact]
	public void BuyingACardTakesItsPriceAndPutsItInTheDeckOnTheServer()
	{
		OpenShop(250);
		Buy("Acqua");
		Confirm();
		Assert.True(WaitFor(() => Active("_prefabsDialogMessageBox(Clone)") != null, 5));
		Assert.Equal(Util_Texts.getText(30322), Active("_prefabsDialogMessageBox(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text);
		// 250 - 130 = 120 is the shark's price, and the server and the screen agree on what is
		// left.
		Assert.Equal(130, ServerCoins());
		Assert.Equal("130", Active("_userMoney").GetComponent<tk2dTextMesh>().text);
		// Two sharks: the starter deck, which holds every catalogue animal, already had one, and
		// the purchase adds the second.
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(ServerDeck(), "animal_png=\"shark\"").Count);
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		Assert.True(Shop.Enabled);
	}

	[Fact]
	public void ACardTooDearOffersTheCoinBagsOrClosesTheBox()
	{
		OpenShop(100);
		Buy("Acqua");
		// 100 coins is less than the 120 price, so the no-coins box opens instead of the purchase
		// question.
		Assert.Equal(Util_Texts.getText(30323), Active("_prefabsDialogMessageBoxNoCrystal(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text);
		Cmd("click _prefabsDialogMessageBoxNoCrystal(Clone)/_buttonChiudi");
		Assert.True(Shop.Enabled);
		Assert.Null(Active("_prefabsIAP(Clone)"));
		// The box's other button opens the coin-bag panel. The short wait gives the panel time to
		// appear before its price label is read.
		Cmd("click ButtonBuy", "click _prefabsDialogMessageBoxNoCrystal(Clone)/_button", "wait 0.2");
		Assert.Equal("€0.99", Active("_prefabsIAP(Clone)/BuyBagSmall/Price").GetComponent<tk2dTextMesh>().text);
		// Opening the panel charges nothing: the server still holds the 100 coins.
		Assert.Equal(100, ServerCoins());
		Assert.False(Shop.Enabled);
		Cmd("click _prefabsIAP(Clone)/Close", "wait 0.2");
		Assert.Null(Active("_prefabsIAP(Clone)"));
		Assert.True(Shop.Enabled);
	}

	[Fact]
	public void APackTakesItsPriceAndRevealsTheCardsItGives()
	{
		OpenShop(250);
		// The deck's card count before the purchase, used to check that the pack adds exactly
		// three cards.
		int deck = System.Text.RegularExpressions.Regex.Matches(ServerDeck(), "<card ").Count;
		Buy("Bustine");
		Confirm();
		// The revealed card can be an animal, special or black card prefab, so the wait accepts
		// any of the three.
		Assert.True(WaitFor(() => Active("_prefabsBuyCards(Clone)/Card/_prefabAnimalCard(Clone)") != null || Active("_prefabsBuyCards(Clone)/Card/_prefabSpecialCard(Clone)") != null || Active("_prefabsBuyCards(Clone)/Card/_prefabBlackCard(Clone)") != null, 5));
		Assert.Equal(50, ServerCoins());
		Assert.False(Shop.Enabled);
		// A pack writes its three cards to the server deck before they are revealed on screen.
		Assert.Equal(deck + 3, System.Text.RegularExpressions.Regex.Matches(ServerDeck(), "<card ").Count);
		// The reveal closes on its own, and the shop comes back enabled after it.
		Assert.True(WaitFor(() => Active("_prefabsBuyCards(Clone)") == null, 20));
		Assert.True(Shop.Enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("dungeonCartaPremioVinte"));
	}

	[Fact]
	public void APackWhoseCardsNeverComeIsNotAccepted()
	{
		OpenShop(250);
		Buy("Bustine");
		Confirm();
		Assert.True(WaitFor(() => Active("_prefabsBuyCards(Clone)") != null, 2));
		bool accepted = false;
		// The listener is attached before the server stops, so any acceptance that happens later
		// would be recorded.
		Active("_prefabsBuyCards(Clone)").GetComponent<ANIMAL_BazarBuyCards>()._acceptTransaction.AddListener(() => accepted = true);
		// With the server stopped, the pack's cards can never arrive. The panel must then close
		// without firing _acceptTransaction.
		Server.Stop();
		Assert.True(WaitFor(() => Active("_prefabsBuyCards(Clone)") == null, 5));
		Assert.False(accepted);
	}

	[Fact]
	public void ACoinBagGoesUnpaidUntilPaidThenItsCoinsAreCredited()
	{
		OpenShop(0);
		Cmd("click Filters/Acqua", "click ButtonBuy", "click _prefabsDialogMessageBoxNoCrystal(Clone)/_button", "wait 0.2");
		ANIMAL_Purchaser panel = Active("_prefabsIAP(Clone)").GetComponent<ANIMAL_Purchaser>();
		// The panel offers exactly these four bags, in this order.
		Assert.Equal(new[] { "bag.coins.small", "bag.coins.medium", "bag.coins.big", "bag.coins.heavy" }, panel.Products.Select(p => p._id));
		Cmd("click BuyBagSmall");
		// This purchase is not paid, so the panel shows text 60, leaves the coins at 0 and makes
		// its buttons clickable again.
		Assert.Equal(Util_Texts.getText(60), Active("_prefabsIAP(Clone)/_prefabsMessageBox(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text);
		Cmd("click _prefabsIAP(Clone)/_prefabsMessageBox(Clone)/_button");
		Assert.True(Active("_prefabsIAP(Clone)/BuyBagSmall").GetComponent<BoxCollider>().enabled, "the panel is usable again");
		Assert.Equal(0, ServerCoins());
		// With the next purchase marked as paid, the medium bag credits 400 coins both on the
		// server and on screen.
		StandInStore.PayNextPurchase = true;
		Cmd("click BuyBagMedium", "wait 0.2");
		Assert.Equal(400, ServerCoins());
		Assert.Equal("400", Active("_userMoney").GetComponent<tk2dTextMesh>().text);
		Assert.True(Active("_prefabsIAP(Clone)/BuyBagSmall").GetComponent<BoxCollider>().enabled);
	}

	[Fact]
	public void AWatchedVideoCreditsItsCoinsAndWaitsAnHour()
	{
		OpenShop(0);
		Cmd("click Filters/Acqua", "click ButtonBuy", "click _prefabsDialogMessageBoxNoCrystal(Clone)/_button", "wait 0.2");
		Cmd("click _prefabsIAP(Clone)/_buttonVideoOn/Video", "wait 0.2");
		// Watching a video credits 5 coins and swaps the video button for a countdown.
		Assert.Equal(5, ServerCoins());
		Assert.Null(Active("_buttonVideoOn/Video"));
		// The countdown starts from an hour, so a moment later it reads 00h:59m:5 followed by a
		// digit.
		Assert.StartsWith("00h:59m:5", Active("_buttonVideoOff/Timer").GetComponent<tk2dTextMesh>().text);
		Cmd("click _prefabsIAP(Clone)/Close", "wait 0.2");
		// The remaining wait is kept in PlayerPrefs when the panel closes, between 3590 and 3600,
		// which is just under an hour.
		Assert.InRange(PlayerPrefs.GetFloat("ADs_TimeToEnableVideo"), 3590, 3600);
	}

	[Fact]
	public void BackLeavesTheShopForTheHall()
	{
		OpenShop(0);
		Cmd("click Bazar/Back", "wait 2.5");
		// The scenes loaded after the first three must be the fake hall and then the hall, in that
		// order.
		Assert.Equal(new[] { "FakeMainMenu", "MainMenu" }, ScenesLoaded.Skip(3));
		Assert.True(ANIMAL_GameData.Instance.FromMainMenuDeck);
	}
}
