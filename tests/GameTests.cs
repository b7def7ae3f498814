// The arcade battle: a match from its loading to the way back to the main menu, and the rules of its rounds.
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : GameTest, System.IDisposable
{
	// A practice match leaves the game offline, a Cerbero match in the dungeon; the next test starts online, as the program does.
	void System.IDisposable.Dispose()
	{
		ANIMAL_GameData.OFFLINE = ANIMAL_GameData.DUNGEONMODE = false;
		ANIMAL_DungeonMenu.CurrentMission = null;
		Dispose();
	}

	// As the deck screen does for a practice match: the chosen offline cards, the match made, then FakeGame.
	// A test may give the offline cards to choose from, and the one offline card the opponent's five are drawn from.
	void Practice(string cards, string[] offline = null, string opponent = null)
	{
		Host.Scenes.Start();
		Wait(0.5f);
		ANIMAL_GameData.OFFLINE = true;
		ANIMAL_ServerCommands commands = ANIMAL_ServerControl.Instance.GetComponent<ANIMAL_ServerCommands>();
		// The match is created from this list. The 0.1 s wait lets that happen before the list is
		// replaced by the opponent's single card.
		if (offline != null) commands._cardsOffline = new TextAsset(string.Join("\n", offline));
		ANIMAL_GameData.Instance.MatchCardsId = cards;
		ANIMAL_ServerControl.Instance.Game_CreateMatch("-1", "-1", "-2", cards);
		Wait(0.1f);
		if (opponent != null) commands._cardsOffline = new TextAsset(opponent);
		ANIMAL_GameData.Instance.MatchId = -1;
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeGame");
		Wait(0.5f);
	}

	// A card string: id, type code, attack and defence (its power), no experience.
	static string Card(int id, string type, int power, string gender = "m")
	{
		// Power is used for both attack and defence; Card(3, "w", 30) gives
		// "@3@m@1001@w@lion@savana@30@30@0@…".
		return "@" + id + "@" + gender + "@1001@" + type + "@lion@savana@" + power + "@" + power + "@0@1.0@1.0@1.0@0@0@0@0@0@1";
	}
	// Each fighter's round, win or draw (kSuccessed) or loss (kFailed), once the match is over.
	ANIMAL_CardEntity.Result[] Rounds()
	{
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 90), "the result screen");
		// The first five children under PLAYER are the fighters; any later children are other
		// cards such as specials.
		return Find<ANIMAL_GameArcade>().transform.Find("CARDS/PLAYER").Cast<Transform>().Take(5).Select(t => t.GetComponent<ANIMAL_CardEntity>().result).ToArray();
	}
	const ANIMAL_CardEntity.Result W = ANIMAL_CardEntity.Result.kSuccessed, L = ANIMAL_CardEntity.Result.kFailed;

	// Five fighters of distinct types (no helpers of their own) against five of the same type (power 10), whose
	// neighbours help: the next one always, the previous one if it won, each taking 5 from the local card.
	[Fact]
	public void RoundsGoToTheStrongerCardAfterTheHelpersAndTheMostPointsWin()
	{
		Practice("0@1@2@3@4", new[] { Card(1, "l", 30), Card(2, "a", 15), Card(3, "w", 30), Card(4, "f", 1), Card(5, "i", 16) }, Card(9, "p", 10));
		// Opponent power 10. Round 1: 30 − 5 (next helper) = 25 wins. Round 2: 15 − 5 = 10 draws.
		// Round 3: 30 − 5 = 25 wins, since the previous opponent only drew. Round 4: 1 loses.
		// Round 5: 16 − 5 (previous opponent won) = 11 wins.
		Assert.Equal(new[] { W, W, W, L, W }, Rounds());
		Assert.Equal(4, ANIMAL_GameData.Instance.PointsLocal);	// three rounds won, one drawn (15 - 5 = 10): a point each
		Assert.Equal(2, ANIMAL_GameData.Instance.PointsRemote);
		Assert.Equal("4 - 2", Active("_prefabsResult(Clone)").GetComponent<ANIMAL_GameResult>()._textPoints.text);
	}

	// Forza gives the strongest card the black card's power; the catalogue's "Water power +2" gives the water card 2,
	// enough to draw its round (13 + 2 - 5 = 10), and its label reads the amount of its name.
	[Fact]
	public void ABlackForzaAndASpecialCardTurnLostRoundsIntoWins()
	{
		string special = Host.Scenes.Data("_cards").text.Split('\n').First(l => l.StartsWith("@2002@")).Trim();
		Practice("0@1@2@3@4@5@6", new[] { Card(1, "l", 14), Card(2, "a", 1), Card(3, "i", 8), Card(4, "f", 1), Card(5, "w", 13),
			special, Card(7, "bkfz", 20, "b") }, Card(9, "p", 10));
		Assert.Equal(new[] { W, L, L, L, W }, Rounds());
		Assert.Equal(2, ANIMAL_GameData.Instance.PointsLocal);
		Assert.Equal(4, ANIMAL_GameData.Instance.PointsRemote);
		Assert.EndsWith(" " + Find<ANIMAL_GameArcade>().transform.Find("CARDS/PLAYER").GetChild(5).Find("skin/power/Value").GetComponent<tk2dTextMesh>().text, Util_Texts.getText(2002));
	}

	// Every fifth match, a win by four points or more is offered for sharing when the player is signed in to Facebook.
	[Fact]
	public void AWideWinIsSharedOnFacebookThenTheGameGoesBackToTheMainMenu()
	{
		Practice("0@1@2@3@4", new[] { Card(1, "l", 50), Card(2, "a", 50), Card(3, "w", 50), Card(4, "f", 50), Card(5, "i", 50) }, Card(9, "p", 10));
		// A count of 5 makes this the match that offers sharing; sharing resets it to 0.
		PlayerPrefs.SetInt("__facebook_count", 5);
		Facebook.Unity.FB.LogInWithPublishPermissions();
		try
		{
			Assert.True(Through(() => Active("Buttons/Share") != null, 120), "the share and continue buttons");
			Assert.Equal(5, ANIMAL_GameData.Instance.PointsLocal);
			Cmd("click Buttons/Share");
			// The share button is disabled once clicked, so it cannot share twice.
			Assert.False(Active("Buttons/Share").GetComponent<tk2dUIItem>().enabled);
			Assert.True(WaitFor(() => Runtime.ActiveScene == "MainMenu", 10), "back to the main menu once shared");
			Assert.Equal(0, PlayerPrefs.GetInt("__facebook_count"));
		}
		finally { Facebook.Unity.FB.LogOut(); }
	}

	[Fact]
	public void APracticeMatchPlaysFiveRoundsAndGoesBackToTheMainMenu()
	{
		Practice("0@1@2@3@4");
		Assert.Equal("Game", Runtime.ActiveScene);
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 60), "the result screen");
		ANIMAL_GameResult result = Active("_prefabsResult(Clone)").GetComponent<ANIMAL_GameResult>();
		int local = ANIMAL_GameData.Instance.PointsLocal, remote = ANIMAL_GameData.Instance.PointsRemote;
		// Each round gives one point to the winner or one to each side on a draw, so five rounds
		// total between 5 and 10.
		Assert.InRange(local + remote, 5, 10);
		Assert.Equal(local + " - " + remote, result._textPoints.text);
		Assert.Equal(local.ToString(), Find<ANIMAL_GameUI>()._pointsLocal.text);
		Assert.True(Through(() => Runtime.ActiveScene == "MainMenu", 30), "back to the main menu");
		// Skips the two scenes the program loads at its start.
		Assert.Equal(new[] { "Game", "FakeMainMenuChartboost", "MainMenu" }, ScenesLoaded.Skip(2));
	}

	// A card's experience in the player's deck on the server.
	static float Exp(int user, int card)
	{
		string deck = Post(ANIMAL_Urls.kDeck, "user_id", user.ToString(), "version", "1.5");
		// The invariant culture reads the server's "." decimals whatever the machine's locale is.
		return float.Parse(System.Xml.Linq.XDocument.Parse(deck).Descendants("card").First(c => (string)c.Attribute("id") == card.ToString()).Attribute("exp").Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void AnOnlineMatchWonIsSavedAndClosedOnTheServerPaysCoinsExperienceAndASpecialCardAndGoesBackToTheHall()
	{
		ReachHall("alice");
		ANIMAL_GameData data = ANIMAL_GameData.Instance;
		int me = data.Player.GetID();
		int luigi = Active("_avatarsLocators").GetComponentsInChildren<ANIMAL_Avatar>().First(a => a.Data._name == "Luigi").Data._id;
		// the hall's challenge to Luigi (a bot, who accepts at once): the deck screen, five animals, play
		data.MatchId = -1;
		data.IdPlayerLocal = me;
		data.IdPlayerRemote = luigi;
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeMainMenuDeck");
		Assert.True(Through(() => Active("Menu/Play") != null, 10), "the deck screen");
		ANIMAL_CardProperties[] chosen = data.Player.Deck.Cards().Where(c => (int)c._type < 7).Take(5).ToArray();
		foreach (ANIMAL_CardProperties c in chosen)	// trained far beyond Luigi's cards: a sure win
		{
			// The raised powers are saved to the server so that the match uses them.
			c._attack = c._defence = 90;
			ANIMAL_ServerControl.Instance.Deck_SaveCard(c.ToString());
		}
		Wait(0.5f);
		int[] fighters = chosen.Select(c => c.ID).ToArray();
		int deckSize = data.Player.Deck.Count;
		PlayerPrefs.SetInt("_special", 10);	// the eleventh match won brings a special card
		var exp = fighters.ToDictionary(id => id, id => Exp(me, id));
		data.MatchCardsId = string.Concat(fighters.Select(id => "@" + id));
		string match = null;
		// Captures the new match's id from the invite callback and unsubscribes straight after.
		ANIMAL_ServerCallback.DelegateCreateMatchInviteSent sent = id => match = id;
		ANIMAL_ServerCallback.OnCreateMatchInviteSent += sent;
		Cmd("click Menu/Play", "wait 0.5");
		ANIMAL_ServerCallback.OnCreateMatchInviteSent -= sent;
		Assert.NotNull(match);
		// the challenges list's fight button: the match against Luigi's cards
		data.MatchId = int.Parse(match);
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeGame");
		// Coins are read before the match so that the +20 is measured from this point.
		int coins = ANIMAL_BazarUserMonay._coins, coinsOnServer = int.Parse(Post(ANIMAL_Urls.kCoinsGet, "user_id", me.ToString()));
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 90), "the result screen");
		int local = data.PointsLocal, remote = data.PointsRemote;
		Assert.Equal("5 - 0", Active("_prefabsResult(Clone)").GetComponent<ANIMAL_GameResult>()._textPoints.text);
		Assert.Equal("Luigi", data.PlayerRemoteName);
		Assert.True(Through(() => Active("_prefabsWinSpecialCard(Clone)") != null, 60), "the special card won");
		Assert.True(WaitFor(() => data.Player.Deck.Count == deckSize + 1, 5), "the special card joins the deck");
		Assert.True(Through(() => Active("_avatarsLocators") != null, 90), "back to the hall");
		Assert.Equal(new System.Collections.Generic.KeyValuePair<string, long>("LEADERBOARD_ID_PLACEHOLDER", 1), Social.ReportedScores.Last());	// the first win, on Game Center
		string closed = Post(ANIMAL_Urls.kMatchFilter, "user_id", me.ToString(), "filter", "-2", "count", "10");
		Assert.Contains("match_id=\"" + match + "\"", closed);
		Assert.Contains("player1_score=\"" + local + "\" ", closed);
		Assert.Contains("player2_score=\"" + remote + "\"", closed);
		Assert.Equal(coins + 20, ANIMAL_BazarUserMonay._coins);	// COINS_WIN_VS_PLAYER
		Assert.Equal(0, PlayerPrefs.GetInt("_special"));
		Assert.Equal(coinsOnServer + 20, int.Parse(Post(ANIMAL_Urls.kCoinsGet, "user_id", me.ToString())));
		Assert.All(fighters, id => Assert.True(Exp(me, id) > exp[id], "experience saved for card " + id));
	}

	// Rob challenges the player with five cards of his deck, as his own game would; the match's id.
	static string ChallengeFromRob(int me)
	{
		Post(ANIMAL_Urls.kServerPath + "register.php", "username", "rob", "password", "secret1", "secret_question", "1", "secret_answer", "x", "version", "1.5");
		string rob = System.Xml.Linq.XDocument.Parse(Post(ANIMAL_Urls.kServerPath + "avatar_search.php", "username", "rob", "version", "1.5")).Descendants("player").First().Attribute("player_id").Value;
		// Only cards whose grender is exactly "m" or "f"; the length check excludes "" and "mf",
		// which Contains would accept.
		var cards = System.Xml.Linq.XDocument.Parse(Post(ANIMAL_Urls.kDeck, "user_id", rob, "version", "1.5")).Descendants("card").Where(c => c.Attribute("grender").Value.Length == 1 && "mf".Contains(c.Attribute("grender").Value)).Take(5);
		string reply = Post(ANIMAL_Urls.kServerPath + "match.php", "params", "-1;" + rob + ";" + me + ";" + string.Concat(cards.Select(c => "@" + c.Attribute("id").Value)));
		return System.Xml.Linq.XDocument.Parse(reply).Descendants("match").First().Attribute("id").Value;
	}

	[Fact]
	public void AChallengeIsAnsweredFromTheChallengesListWithFiveCardsOfTheDeckScreenAndPlayedToItsEnd()
	{
		ReachHall("bob");
		int me = ANIMAL_GameData.Instance.Player.GetID();
		string match = ChallengeFromRob(me);
		Cmd("click _buttons/VS", "click _buttonFilterInAttesa", "wait 0.5", "click _prefabsChallengeRecordPartiteAccetta(Clone)/Skin/Button");
		Assert.True(Through(() => Active("_prefabTutorial(Clone)") != null, 20), "the deck screen's tutorial");
		Assert.True(Through(() => Active("_prefabTutorial(Clone)") == null, 10), "the tutorial read");
		for (int i = 1; i <= 5; i++)
			Cmd("drag _prefabAnimalCard(Clone)/skin#" + i + " Deck/Animal" + i, "wait 0.5");
		Cmd("click Menu/Play");
		Assert.True(Through(() => Runtime.ActiveScene == "Game", 10), "the match starts");
		Assert.Equal(int.Parse(match), ANIMAL_GameData.Instance.MatchId);
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 90), "the result screen");
		Assert.Equal("rob", ANIMAL_GameData.Instance.PlayerRemoteName);
		int local = ANIMAL_GameData.Instance.PointsLocal, remote = ANIMAL_GameData.Instance.PointsRemote;
		Assert.True(Through(() => Active("_avatarsLocators") != null, 90), "back to the hall");
		string closed = Post(ANIMAL_Urls.kMatchFilter, "user_id", me.ToString(), "filter", "-2", "count", "10");
		Assert.Contains("match_id=\"" + match + "\"", closed);
		Assert.Contains("player1_score=\"" + remote + "\" ", closed);	// rob's points, he made the match
		Assert.Contains("player2_score=\"" + local + "\"", closed);
	}

	// The Cerbero mission's battle, from its node of the dungeon menu straight to the deck screen (no rooms) and Play:
	// the guardian's cards are Cerbero cards with the dungeon's Cerbero powers; at the end, back to the dungeon menu.
	[Fact]
	public void ACerberoMatchIsFoughtAgainstTheGuardiansCardsAndGoesBackToTheDungeonMenu()
	{
		DungeonTests.ToDungeonMenu();
		Cmd("click Cerbero", "wait 3");
		Assert.Equal(DungeonMissionType.kCerbero, ANIMAL_DungeonMenu.CurrentMission._type);
		DungeonTests.Play();
		Assert.True(WaitFor(() => Runtime.ActiveScene == "GameCerbero", 10), "the Cerbero battle");
		ANIMAL_GameData data = ANIMAL_GameData.Instance;
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 120), "the result screen");
		Assert.Equal("Serpente", data.PlayerRemoteName);	// the last word of the mission's name, "Tempio del Serpente" (the node's dungeon, 4 % 3)
		ANIMAL_CardEntity[] guardian = Find<ANIMAL_GameArcade>().transform.Find("CARDS/OPPONENT").Cast<Transform>().Select(t => t.GetComponent<ANIMAL_CardEntity>()).ToArray();
		Assert.Equal(5, guardian.Length);
		Assert.All(guardian, c => Assert.True(c._isCerbero));
		Assert.All(guardian, c => Assert.InRange(c.Properties._attack, 8, 14));	// minCerberoPower, maxCerberoPower
		Assert.True(Through(() => Runtime.ActiveScene == "DungeonMenu", 90), "back to the dungeon menu");
		// The Cerbero defeat flag is stored per player, under a key prefixed with the player's ID.
		Assert.Equal(data.PointsLocal > data.PointsRemote ? 1 : 0, PlayerPrefs.GetInt(data.Player.GetID() + "__dungeonCerberoDefeat"));
	}
}
