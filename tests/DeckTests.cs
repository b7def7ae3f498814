// The deck screens: the player's cards, the deck's slots, the match, selling and feeding; the card rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

public class DeckTests : GameTest
{
	/// <summary>
	/// The skin of an animal card in the list; a "#n" suffix picks the n-th such object in Cmd's
	/// drag and click paths.
	/// </summary>
	const string kCard = "_prefabAnimalCard(Clone)/skin";

	// The player in the hall, the tutorials seen; his rewards (new cards) given and his deck loaded again; then the screen
	// opens: the hall's deck button (management) or, as a challenge does, the loading to the match's deck screen.
	void OpenDeck(bool management, params System.Action<int>[] rewards)
	{
		ReachHall("mario", "secret1");
		// Each reward asks the server for a new card for the player's id, with a short wait after
		// each. The deck is reloaded next, so the new cards only appear then.
		foreach (var reward in rewards) { reward(Id); Wait(0.2f); }
		ANIMAL_ServerControl.Instance.Deck_Load(Id.ToString());
		Wait(0.5f);
		// Loaded runs after the reload and before the screen opens, so a test can cut down or
		// change the deck the screen will list.
		Loaded?.Invoke(ANIMAL_GameData.Instance.Player.Deck);
		foreach (string key in new[] { "_tutorial3", "_tutorial4", "_deckmessage", "_tutorial4slots", "__tutorialFeeding", "__tutorialBlackCards" })
			PlayerPrefs.SetInt(key, 1);
		// A true argument clicks the hall's deck button for the management screen. A false one
		// sends the message a challenge uses, which goes through the loading screen to the match's
		// deck screen.
		Cmd(management ? "click _buttons/Deck" : "send MainMenu OnLoadDeckGame");
		// The screen is ready once the controller has listed items and the loading object is gone.
		Assert.True(WaitFor(() => Find<ANIMAL_DeckController>() != null && Find<ANIMAL_DeckController>()._currentItems.Count > 0 && Find<ANIMAL_GameLoading>() == null, 10));
	}
	/// <summary>
	/// An optional hook that receives the reloaded deck; a null value is skipped by the ?. call in
	/// OpenDeck.
	/// </summary>
	System.Action<ANIMAL_Deck> Loaded;
	static int Id { get { return ANIMAL_GameData.Instance.Player.GetID(); } }
	static void Special(int id) { ANIMAL_ServerControl.Instance.Game_GetSpecialCard(id.ToString()); }
	static void Black(int id) { ANIMAL_ServerControl.Instance.Game_GetBlackCard(id.ToString()); }
	static void Animal(int id) { ANIMAL_ServerControl.Instance.Game_GetAnimalCard(id.ToString(), DungeonMissionType.kEasy); }
	// The names on the listed cards, left to right.
	static string[] Listed(string part = "name")
	{
		// A listed card is an active object with an ANIMAL_CardEntity whose parent is named
		// contentContainer. Sorting by x gives screen order, and part names the text under skin,
		// such as "name" or "power/Value".
		return Runtime.AllObjects().Where(g => g.activeInHierarchy && g.GetComponents<ANIMAL_CardEntity>().Length > 0 && g.transform.parent != null && g.transform.parent.name == "contentContainer")
			.OrderBy(g => g.transform.position.x).Select(g => g.transform.Find("skin/" + part).GetComponent<tk2dTextMesh>().text).ToArray();
	}
	static string MessageText(string box) { return Active(box).GetComponent<ANIMAL_FormMessageBox>()._text.text; }

	[Fact]
	public void TheDeckScreenListsThePlayersAnimalsNewFirstThenByPowerAndFilters()
	{
		OpenDeck(false, Animal);
		string newest = ANIMAL_GameData.Instance.Player.Deck.Cards().Last()._name;
		// The newest card is the last one in the deck, yet the list shows it first. Its name is a
		// text id, turned here into the display text.
		Assert.Equal(Util_Texts.getText(int.Parse(newest)), Listed()[0]);
		Assert.True(Active(kCard + "/New") != null);
		// The first card is skipped because, as the new card, it is placed first whatever its
		// power; the rest must run from strongest to weakest.
		int[] powers = Listed("power/Value").Skip(1).Select(int.Parse).ToArray();
		Assert.Equal(powers.OrderByDescending(p => p), powers);
		Cmd("click Insetti", "wait 1.5");
		Assert.Equal(new[] { "Bee", "Beetle" }, Listed().Distinct().OrderBy(n => n));
		Cmd("click Exp", "wait 1.5");
		Assert.Equal(6, Listed().Length);
		string[] first = Listed();
		// Dragging the sixth card onto the first scrolls the list. Afterwards the area sits past
		// half way, and the name that was second is no longer among the active listed cards.
		Cmd("drag " + kCard + "#6 " + kCard + "#1", "wait 1.5");
		Assert.True(Find<tk2dUIScrollableArea>().Value > 0.5f);
		Assert.Equal(6, Listed().Length);	// the filter before left no stale places in the list
		Assert.DoesNotContain(first[1], Listed());
	}

	[Fact]
	public void FiveAnimalsDraggedIntoTheSlotsCreateTheMatchFewerAreRefusedAndASpecialLeavesWithItsSlot()
	{
		Loaded = deck => deck.CardsAnimals().Skip(5).ToList().ForEach(c => deck.RemoveCardFromDeck(c.ID));	// the fewest animals a player keeps: they fill the list
		OpenDeck(false, Special);
		for (int i = 1; i <= 4; i++)
			Cmd("drag " + kCard + "#" + i + " Animal" + i);
		Cmd("click Specials", "wait 1.5", "drag _prefabSpecialCard(Clone)/skin Special1", "wait 0.5");
		string special = Active("_prefabSpecialCard(Clone)").GetComponent<ANIMAL_CardSpecialEntity>().Properties.ID.ToString();
		// MatchCardsId is a string of "@id" entries, so the special dropped in its slot shows up
		// as the last entry.
		Assert.EndsWith("@" + special, ANIMAL_GameData.Instance.MatchCardsId);
		Cmd("click Special1/remove");
		Assert.DoesNotContain(special, ANIMAL_GameData.Instance.MatchCardsId);
		Cmd("click Play");
		// With only four animals placed, Play is refused with this message and no match is
		// created.
		Assert.Equal("Disponi almeno 5 carte animali per giocare!", MessageText("_prefabsMessageBox(Clone)"));
		Cmd("click _prefabsMessageBox(Clone)/_button", "click Exp", "wait 1.5", "drag " + kCard + "#5 Animal5");
		// The string starts with '@', so splitting five ids gives six parts; subtracting 1 counts
		// the ids.
		Assert.Equal(5, ANIMAL_GameData.Instance.MatchCardsId.Split('@').Length - 1);
		// a bot's challenge, accepted from the hall: the match exists on the server and waits for the player's cards
		string[] bot = System.Text.RegularExpressions.Regex.Matches(Post(ANIMAL_Urls.kDeck, "user_id", "1", "version", "1.5"), "id=\"(\\d+)\" grender=\"[mf]\"").Select(m => m.Groups[1].Value).Take(5).ToArray();
		// The match is created on the server from those five cards; its id is taken from the reply
		// and given to the game as the match to play.
		string match = System.Text.RegularExpressions.Regex.Match(Post(ANIMAL_Urls.kMatch, "params", "-1;1;" + Id + ";@" + string.Join("@", bot)), "match id=\"(\\d+)\"").Groups[1].Value;
		ANIMAL_GameData.Instance.MatchId = int.Parse(match);
		Cmd("click Play", "wait 3");
		Assert.Contains("FakeGame", ScenesLoaded);
		// The player's match list on the server now includes this match, so Play went through.
		Assert.Contains("match_id=\"" + match + "\"", Post(ANIMAL_Urls.kMatchFilter, "user_id", Id.ToString(), "filter", "-1", "count", "50", "version", "1.5"));
	}

	[Fact]
	public void SellingACardKeepsItUntilConfirmedThenPaysAndDestroysItAndIsRefusedWithFiveAnimals()
	{
		OpenDeck(true);
		ANIMAL_CardProperties sold = Active(kCard).GetComponentInParent<ANIMAL_CardEntity>().Properties;
		// Answering No leaves the card in the deck, which the next line checks.
		Cmd("click " + kCard + "/destroy", "wait 0.2", "click _prefabsDialogDoubleMessageBox(Clone)/_buttonNo", "wait 0.1");
		Assert.NotNull(ANIMAL_GameData.Instance.Player.Deck.GetCardByID(sold.ID));
		Cmd("click " + kCard + "/destroy", "wait 0.2", "click _prefabsDialogDoubleMessageBox(Clone)/_buttonYes");
		Cmd("click _prefabsMessageBox(Clone)/_button", "wait 0.5");
		Assert.Null(ANIMAL_GameData.Instance.Player.Deck.GetCardByID(sold.ID));
		// After Yes the card is gone from the local deck and from the server deck, and the server
		// has paid the player some coins.
		Assert.DoesNotContain("id=\"" + sold.ID + "\"", Post(ANIMAL_Urls.kDeck, "user_id", Id.ToString(), "version", "1.5"));
		Assert.True(int.Parse(Post(ANIMAL_Urls.kCoinsGet, "user_id", Id.ToString())) > 0);
		Assert.DoesNotContain(sold.ID, Find<ANIMAL_DeckController>()._allItems.Select(i => i._properties.ID));

		// Cutting the deck down to five animals puts it at the fewest a player may keep, so the
		// next sale is refused with text 26 instead of the Yes/No question.
		foreach (var card in ANIMAL_GameData.Instance.Player.Deck.CardsAnimals().Skip(5).ToList())
			ANIMAL_GameData.Instance.Player.Deck.RemoveCardFromDeck(card.ID);
		Cmd("wait 1.5", "click " + kCard + "/destroy", "wait 0.2");
		Assert.Equal(Util_Texts.getText(26), MessageText("_prefabsDialogMessageBox(Clone)"));
		Assert.Null(Active("_prefabsDialogDoubleMessageBox(Clone)"));
	}

	[Fact]
	public void ACardWhosePriceIsNotHadIsNotOfferedForSale()
	{
		OpenDeck(true);
		ANIMAL_CardProperties card = Active(kCard).GetComponentInParent<ANIMAL_CardEntity>().Properties;
		// With the server stopped, the price request for the sale fails. The server is restarted
		// on the same port right after the click, so later calls can reach it again.
		Server.Stop();
		Cmd("click " + kCard + "/destroy", "frames 2");
		Server.Start(Server.Port);
		Assert.Null(Active("_prefabsDialogDoubleMessageBox(Clone)"));
		// No price, so no sale question is asked: the connection error is shown and the card stays
		// in the deck.
		Assert.Equal("Cannot connect to destination host", MessageText("_prefabsMessageBox(Clone)"));
		Assert.NotNull(ANIMAL_GameData.Instance.Player.Deck.GetCardByID(card.ID));
	}

	[Fact]
	public void FeedingSpendsBreadAndWaterAndGivesExperience()
	{
		OpenDeck(true);
		ANIMAL_CardProperties card = Active(kCard).GetComponentInParent<ANIMAL_CardEntity>().Properties;
		Cmd("click " + kCard + "/Feeding");
		// The first feeding spends no bread; only the second one, after the wait, counts one
		// bread.
		Assert.Equal(0, card._feeding_count_bread);
		Cmd("wait 10", "click " + kCard + "/Feeding");
		Assert.Equal(1, card._feeding_count_bread);
		Assert.True(ANIMAL_PlayerTimerToAlimentationMangiare._rapTimerToAlimentation < 1 && ANIMAL_PlayerTimerToAlimentationBere._rapTimerToAlimentation < 1);
		Assert.True(card.ExpProgress > 0);
		Assert.True(ANIMAL_Feeding.Instance.GetBread(card.ID) > 0);
		Cmd("wait 0.2");
		// The feeding is saved on the server: the card's entry carries exp_progress 10 and one
		// bread.
		Assert.Matches("id=\"" + card.ID + "\"[^>]* exp_progress=\"10\" feeding_count_bread=\"1\"", Post(ANIMAL_Urls.kDeck, "user_id", Id.ToString(), "version", "1.5"));
	}

	[Fact]
	public void InfoOnABlackCardShowsItsTextAndBackGoesToTheHall()
	{
		OpenDeck(true, Black);
		Cmd("click Blacks", "wait 1.5");
		Assert.Equal(new[] { "0/3" }, Listed("counter"));	// listed with the catalogue's uses: none used of three
		Cmd("click _prefabBlackCard(Clone)/skin/info");
		// The info text depends on the black card's type: text 2137 for kBlack_Double, 2135 for
		// any other type.
		Assert.Equal(Util_Texts.getText(Active("_prefabBlackCard(Clone)").GetComponent<ANIMAL_CardBlackEntity>().Properties.Type == ANIMAL_CardProperties.AAcard_Type.kBlack_Double ? 2137 : 2135), MessageText("_prefabsDialogMessageBox(Clone)"));
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "click Back");
		// The hall has loaded a second time, once at the start and once after Back.
		Assert.True(WaitFor(() => ScenesLoaded.Count(n => n == "MainMenu") == 2, 10));
		Assert.True(ANIMAL_GameData.Instance.FromMainMenuDeck);
	}

	// An animal card as a battle shows it (its wrapper updates it each frame), made from a card string.
	ANIMAL_CardEntity Card(string card)
	{
		Host.Scenes.Start();
		Wait(0.5f);
		GameObject go = Host.Scenes.Build("Card", null, c => Host.Scenes.CardPrefab<ANIMAL_CardEntity, ANIMAL_CardLoadAsync>(c));
		ANIMAL_CardProperties p = new ANIMAL_CardProperties();
		p.InitFromString(card);
		go.GetComponent<ANIMAL_CardWrapperEntity>().Create(p);
		// The wait lets the wrapper update the card, so labels and the bar show the new properties
		// before they are read.
		Wait(1.5f);
		return go.GetComponent<ANIMAL_CardEntity>();
	}
	static string Label(ANIMAL_CardEntity card, string path) { return card.transform.Find("skin/" + path).GetComponent<tk2dTextMesh>().text; }

	[Fact]
	public void ACardShowsThePowerOfItsLevelAndOfItsAdditionalValues()
	{
		ANIMAL_CardEntity card = Card("@1011@m@1011@p@trex@volcano@12@8@34@1.0@1.0@1.0@5@5@4@0@0@1");
		Assert.Equal(ANIMAL_CardProperties.AAcard_Evolution.kAdult, card.Properties.Evolution);
		// The string has attack 12, defence 8 and exp 34, and the card shows 13 and 9. The power
		// label is the mean of the two: (13 + 9) / 2 = 11.
		Assert.Equal(new[] { "T-Rex", "13", "9", "11" }, new[] { "name", "attack", "defence", "power/Value" }.Select(l => Label(card, l)));
		// Field 15 of the string is 4, and the bar reads 0.4.
		Assert.Equal(0.4f, card.transform.Find("skin/exp").GetComponent<tk2dUIProgressBar>().Value, 3);
		card.AdditionalAttack = 3;
		card.AdditionalDefence = 1;
		Wait(0.1f);
		// The additions count in the labels and in power: 13 + 3 = 16, 9 + 1 = 10, and (16 + 10) /
		// 2 = 13.
		Assert.Equal(new[] { "16", "10", "13" }, new[] { "attack", "defence", "power/Value" }.Select(l => Label(card, l)));
		Assert.Equal(13, card.Power);
	}

	[Fact]
	public void ExperienceFillsTheBarLevelsUpEvolvesAndIsSavedAtTheMaximumLevel()
	{
		ANIMAL_CardEntity card = Card("@1011@m@1011@p@trex@volcano@12@8@33@1.0@1.0@1.0@5@5@8@0@0@1");
		int levels = 0;
		card.Properties.OnNextLevel += () => levels++;
		// Starting from exp 33 with progress 8, two more fill the bar to 1.0 but do not yet level
		// up the card, which is still a pet.
		card.AddExperience(2);
		Wait(0.5f);
		Assert.Equal(1.0f, card.transform.Find("skin/exp").GetComponent<tk2dUIProgressBar>().Value, 3);
		Assert.Equal(ANIMAL_CardProperties.AAcard_Evolution.kPet, card.Properties.Evolution);
		// One more point moves the card to exp 34 and adult, raising one level event, and attack
		// then shows 13.
		card.AddExperience(1);
		Wait(0.5f);
		Assert.Equal(new[] { 1, 34 }, new[] { levels, card.Properties.Exp });
		Assert.Equal(ANIMAL_CardProperties.AAcard_Evolution.kAdult, card.Properties.Evolution);
		Assert.Equal("13", Label(card, "attack"));
		card.Properties.Experience = 98;
		// From Experience 98, adding 12 stops at exp 99. The card then accepts no more experience
		// and logs a save of its own string.
		card.AddExperience(12);
		Wait(1.5f);
		Assert.Equal(99, card.Properties.Exp);
		Assert.False(card.IsAddExperience());
		Assert.Contains("Log: Save card:" + card.Properties, Log);
	}

	[Fact]
	public void ACardStringRoundTripsAndTheLevelFiltersSplitTheDeck()
	{
		ANIMAL_CardProperties p = new ANIMAL_CardProperties();
		p.InitFromString("@7@f@1002@l@elephant@savana@8@10@40@1.5@1@1@5@5@3.5@2@1@1");
		ANIMAL_CardProperties q = new ANIMAL_CardProperties();
		q.InitFromString(p.ToString());
		// Reading back the string a card writes gives the same string again.
		Assert.Equal(p.ToString(), q.ToString());
		// Fields 1, 3, 2, 9, 15, 16 and 17 of the string map to id 7, name "1002", female, exp 40,
		// progress 3.5, two breads and one water.
		Assert.Equal(new object[] { 7, "1002", ANIMAL_CardProperties.AAcard_Grender.kFemale, 40, 3.5f, 2, 1 }, new object[] { q.ID, q._name, q.Grender, q.Exp, q.ExpProgress, q._feeding_count_bread, q._feeding_count_water });

		Loaded = deck => { deck.Cards()[1].Experience = 40; deck.Cards()[2].Experience = 80; };	// the starter deck's elephant and frog
		OpenDeck(true, Animal);
		int[] powers = Listed("power/Value").Skip(1).Select(int.Parse).ToArray();
		Assert.Equal(powers.OrderByDescending(n => n), powers);
		Cmd("click Adult", "wait 1.5");
		// With the elephant at 40 and the frog at 80, the Adult filter lists only the elephant,
		// Evoluted only the frog, and Pet the other five.
		Assert.Equal(new[] { "Elephant" }, Listed());
		Cmd("click Evoluted", "wait 1.5");
		Assert.Equal(new[] { "Frog" }, Listed());
		Cmd("click Pet", "wait 1.5");
		Assert.Equal(5, Listed().Length);
	}
}
