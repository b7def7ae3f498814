// The main menu's lists and forms: More menu, credits, Facebook, challenges, leaderboard, favourites, search, profile, news.
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuListsTests : GameTest
{
	/// <summary>
	/// Waits, with a limit of 5, until the main menu's buttons component exists, and only then
	/// clicks More, so every test here opens the More menu from a loaded main menu.
	/// </summary>
	static void OpenMore()
	{
		Assert.True(WaitFor(() => Find<ANIMAL_MainMenuButtons>() != null, 5));
		Cmd("click _buttons/More");
	}

	[Fact]
	public void MusicAndSoundOffAreKeptAcrossStarts()
	{
		StartProgram();
		OpenMore();
		// Before any change, the music-on label is not on screen, so music starts enabled.
		Assert.DoesNotContain("MusicON/Label", Cmd("screen"));
		// Turning both off swaps each OFF button for its ON counterpart, which the next asserts
		// check through the labels on screen.
		Cmd("click MusicOFF", "click SoundOFF");
		string screen = Cmd("screen");
		Assert.Contains("MusicON/Label", screen);
		Assert.DoesNotContain("MusicOFF/Label", screen);
		Assert.False(Util_AudioManager.IsEnableMusic());
		// Deactivating and reactivating the More prefab makes it show its buttons again, and the
		// ON label must still be there.
		GameObject more = Active("_prefabsMore(Clone)");
		more.SetActive(false);
		more.SetActive(true);
		Assert.Contains("MusicON/Label", Cmd("screen"));

		// Resetting the runtime and starting again checks that both off settings survive a
		// restart, not just a redraw of the menu.
		Runtime.Reset();
		StartProgram();
		OpenMore();
		screen = Cmd("screen");
		Assert.Contains("MusicON/Label", screen);
		Assert.Contains("SoundON/Label", screen);
		Assert.DoesNotContain("SoundOFF/Label", screen);
		// Clicking the ON buttons turns both back on, leaving the audio manager with music and
		// sound enabled.
		Cmd("click MusicON", "click SoundON");
		Assert.True(Util_AudioManager.IsEnableMusic() && Util_AudioManager.IsEnableSfx());
	}

	[Fact]
	public void CreditsRollToTheEndAndATouchEndsThemOnce()
	{
		StartProgram();
		OpenMore();
		// The wait of 1.2 lets the credits open; by then the More prefab is gone and the credits
		// text is on screen.
		Cmd("click Credits", "wait 1.2");
		Assert.Null(Active("_prefabsMore(Clone)"));
		Assert.Contains("ANIMAL ACTION", Cmd("screen"));
		// Without a touch, the credits close by themselves within the limit of 10, and the hall
		// music is the clip set to play again.
		Assert.True(WaitFor(() => Active("_prefabsCredits(Clone)") == null, 10));
		Assert.Contains("Music_Hall", MusicPlaying());

		OpenMore();
		Cmd("click Credits", "wait 1");
		// Log entries are counted here so that only the entries written after the touch are
		// searched for exceptions.
		int before = Log.Count;
		// A touch on the credits text closes them at once, and no exception may be logged from
		// then on.
		Cmd("click _prefabsCredits(Clone)/_anchor/_templateTextCredits(Clone)");
		Assert.Null(Active("_prefabsCredits(Clone)"));
		Assert.DoesNotContain(Log.Skip(before), l => l.StartsWith("Exception"));
	}
	/// <summary>
	/// Reads the name of the clip on the audio manager's AudioSource, that is, the music now set to
	/// play.
	/// </summary>
	static string MusicPlaying() { return GameObject.Find("Util_AudioManager").GetComponent<AudioSource>().clip.name; }

	[Fact]
	public void TheMoreMenuAsksBeforeQuitting()
	{
		StartProgram();
		OpenMore();
		// Quit opens a question with text 20041; its No button leaves the application running.
		Cmd("click Quit");
		Assert.Equal(Util_Texts.getText(20041), Active("_prefabsDialogMessageQuestion(Clone)/_text").GetComponent<tk2dTextMesh>().text);
		Cmd("click _prefabsDialogMessageQuestion(Clone)/_buttonNo");
		Assert.False(Application.Quitting);
		// Both clicks run in one command: Quit reopens the question and its confirm button sets
		// Application.Quitting.
		Cmd("click Quit", "click _prefabsDialogMessageQuestion(Clone)/_button");
		Assert.True(Application.Quitting);
	}

	[Fact]
	public void FacebookConnectsAndDisconnectsFromTheMoreMenu()
	{
		StartProgram();
		OpenMore();
		// Facebook starts logged out, so the off button shows; one click logs in after a short
		// wait and the on button replaces it.
		Assert.NotNull(Active("Facebook/_facebookOff"));
		Cmd("click Facebook/_facebookOff", "wait 0.1");
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Assert.NotNull(Active("Facebook/_facebookOn"));
		// Disconnecting goes through a message box: No keeps the login, while the confirm button
		// logs out and the off button returns.
		Cmd("click Facebook/_facebookOn", "click _prefabsMessageBox(Clone)/_buttonNo");
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Cmd("click Facebook/_facebookOn", "click _prefabsMessageBox(Clone)/_button");
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		Assert.NotNull(Active("Facebook/_facebookOff"));
	}
}

public class MainMenuListsHallTests : GameTest
{
	// A request to the game server as another client makes it; the reply's text.
	static string Post(string script, params string[] fields)
	{
		WWWForm form = new WWWForm();
		// Fields come in name and value pairs, so ("username", "rob") adds one field, username
		// with the value rob.
		for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
		return new WWW(ANIMAL_Urls.kServerPath + script, form).text;
	}
	// Another player registers (and stays offline); his id.
	static int Player(string name)
	{
		// The registration reply is not used; the id comes from the search reply, from the
		// player_id attribute of the first player element.
		Post("register.php", "username", name, "password", "secret1", "secret_question", "1", "secret_answer", "x", "version", "1.5");
		string found = Post("avatar_search.php", "username", name, "version", "1.5");
		return int.Parse(System.Xml.Linq.XDocument.Parse(found).Descendants("player").First().Attribute("player_id").Value);
	}
	// A new match of the first player against the second, with two cards of the first's deck; its id.
	static string Challenge(int from, int to)
	{
		// The params field is a semicolon list of -1, the challenger, the challenged and the card
		// ids, for example "-1;7;12;@3@5".
		string reply = Post("match.php", "params", "-1;" + from + ";" + to + ";" + TwoCards(from));
		return System.Xml.Linq.XDocument.Parse(reply).Descendants("match").First().Attribute("id").Value;
	}
	static string TwoCards(int player)
	{
		// Reads the player's deck and takes its first two card elements; a shorter deck gives
		// fewer ids.
		var cards = System.Xml.Linq.XDocument.Parse(Post("deck.php", "user_id", player.ToString(), "version", "1.5")).Descendants("card").Take(2);
		// Each id gets an "@" in front and the ids are joined with no separator, so cards 3 and 5
		// give "@3@5".
		return string.Concat(cards.Select(c => "@" + c.Attribute("id").Value));
	}
	/// <summary>
	/// The logged-in player's id, read again on each use.
	/// </summary>
	static int Me { get { return ANIMAL_GameData.Instance.Player.GetID(); } }
	/// <summary>
	/// The text of the tk2dTextMesh on the active object at the given path.
	/// </summary>
	static string Shown(string path) { return Active(path).GetComponent<tk2dTextMesh>().text; }
	/// <summary>
	/// Path prefix of the rows inside the challenge list's container.
	/// </summary>
	const string Rows = "_prefabsChallenge(Clone)/_content/container/";

	[Fact]
	public void TheChallengesListShowsEachFilter()
	{
		ReachHall();
		// Sets up one match of each kind: one waiting for the local player, one waiting on another
		// player, one in progress and one closed.
		int rob = Player("rob"), cleo = Player("cleo");
		Challenge(rob, Me);
		Challenge(Me, cleo);
		Challenge(Me, 1);	// Luigi, a bot: he accepts at once
		string closed = Challenge(Me, 3);
		// The closed match gets a result of 30 to 20 for the local player and is then closed, so
		// it lands under the completed filter with text 20008 in yellow.
		Post("match_result.php", "match_id", closed, "user_id1", Me.ToString(), "points1", "30", "points2", "20");
		Post("match_close.php", "match_id", closed, "user_id", Me.ToString());

		// Each filter button reloads the list, and the half-second waits let the replies arrive
		// before the rows are read.
		Cmd("click _buttons/VS", "click _buttonFilterInAttesa", "wait 0.5");
		Assert.Equal("rob", Shown(Rows + "_prefabsChallengeRecordPartiteAccetta(Clone)/Skin/User1"));
		Assert.Equal("cleo", Shown("_prefabsChallengeRecordPartiteInAttesa(Clone)/Skin/User2"));
		Cmd("click _buttonFilterInCorso", "wait 0.5");
		Assert.Equal("Luigi", Shown(Rows + "_prefabsChallengeRecordPartiteInCorso(Clone)/Skin/User2"));
		// Switching filters removes the previous filter's rows, so the accept row is gone under
		// the in-progress filter.
		Assert.Null(Active("_prefabsChallengeRecordPartiteAccetta(Clone)"));
		Cmd("click _buttonFilterCompletate", "wait 0.5");
		Assert.Equal("Marco", Shown("_prefabsChallengeRecordPartiteChiuso(Clone)/Skin/User2"));
		Assert.Equal(Util_Texts.getText(20008), Shown("_prefabsChallengeRecordPartiteChiuso(Clone)/Skin/Result"));
		Assert.Equal(new Color(1, 1, 0), Active("_prefabsChallengeRecordPartiteChiuso(Clone)/Skin/Result").GetComponent<tk2dTextMesh>().color);

		// The avatar filters are checked by row count: 4 online, 6 with all players, and under
		// offline only the two players just registered, compared sorted by name.
		Cmd("click _buttonFilterAvatars", "wait 0.5");
		Assert.Equal(4, Active("_prefabsChallenge(Clone)/_content/container").GetComponentsInChildren<ANIMAL_FilterButtonChallengeAvatar>().Length);	// the bots, online
		Cmd("click _buttonFilterAvatarsAll", "wait 0.5");
		Assert.Equal(6, Active("_prefabsChallenge(Clone)/_content/container").GetComponentsInChildren<ANIMAL_FilterButtonChallengeAvatar>().Length);
		Cmd("click _buttonFilterAvatarsOffline", "wait 0.5");
		Assert.Equal(new[] { "cleo", "rob" }, Active("_prefabsChallenge(Clone)/_content/container").GetComponentsInChildren<ANIMAL_FilterButtonChallengeAvatar>()
			.Select(r => r.transform.Find("Skin/Name").GetComponent<tk2dTextMesh>().text).OrderBy(n => n));
	}

	[Fact]
	public void AWaitingMatchIsRemovedAfterTheQuestion()
	{
		ReachHall();
		int rob = Player("rob");
		Challenge(rob, Me);
		// The remove button of the waiting row asks a question whose text joins text 20033 with
		// "challenger VS local player?".
		Cmd("click _buttons/VS", "click _buttonFilterInAttesa", "wait 0.5", "click _prefabsChallengeRecordPartiteAccetta(Clone)/Skin/Remove");
		Assert.Equal(Util_Texts.getText(20033) + "\nrob VS tester?", Shown("_prefabsDialogMessageQuestion(Clone)/_text"));
		// Confirming deletes the match on the server as well: the list is empty with text 20004,
		// the waiting filter stays on, and the challenger's filter 0 reply holds no matches.
		Cmd("click _prefabsDialogMessageQuestion(Clone)/_button", "wait 0.5");
		Assert.Null(Active("_prefabsChallengeRecordPartiteAccetta(Clone)"));
		Assert.Equal(Util_Texts.getText(20004), Shown("_prefabsChallenge(Clone)/_info"));
		Assert.True(Active("_buttonFilterInAttesa").GetComponent<tk2dUIToggleButton>().IsOn);
		Assert.Contains("<matches></matches>", Post("match_filter.php", "user_id", rob.ToString(), "filter", "0", "count", "50"));
	}

	// Play a match in progress, accept a challenge, ask for a rematch: each row's button loads its scene with the match.
	[Theory]
	[InlineData("_buttonFilterInCorso", "_prefabsChallengeRecordPartiteInCorso(Clone)", "FakeGame", false)]
	[InlineData("_buttonFilterInAttesa", "_prefabsChallengeRecordPartiteAccetta(Clone)", "FakeMainMenuDeck", false)]
	[InlineData("_buttonFilterCompletate", "_prefabsChallengeRecordPartiteChiuso(Clone)", "FakeMainMenuDeck", true)]
	public void ARowsButtonLoadsItsScene(string filter, string row, string scene, bool rematch)
	{
		ReachHall();
		int rob = Player("rob");
		string match = Challenge(rob, Me);
		// For the in-progress and completed cases the local player first accepts with two of his
		// own cards; the completed case is then closed as well.
		if (filter != "_buttonFilterInAttesa") Post("match.php", "params", match + ";" + TwoCards(Me));	// accepted
		if (rematch) Post("match_close.php", "match_id", match, "user_id", Me.ToString());
		// One command opens the challenges, picks the filter, waits for the rows and clicks the
		// row's button.
		Cmd("click _buttons/VS", "click " + filter, "wait 0.5", "click " + row + "/Skin/Button");
		// The scene load is awaited with a limit of 5, and the remote id must be the challenger's;
		// a rematch starts a new match with MatchId -1, the others carry the match's id.
		Assert.True(WaitFor(() => ScenesLoaded.Contains(scene), 5));
		Assert.Equal(rob, ANIMAL_GameData.Instance.IdPlayerRemote);
		Assert.Equal(rematch ? -1 : int.Parse(match), ANIMAL_GameData.Instance.MatchId);
	}

	[Fact]
	public void TheLeaderboardShowsTheTopHundredAndTheOwnRowWhenRankedPastThem()
	{
		// A hundred extra players registered before the login push the local player past the top
		// hundred, so the list holds 101 rows: the top hundred, then the own row last.
		for (int i = 0; i < 100; i++) Post("register.php", "username", "p" + i, "password", "secret1", "secret_question", "1", "secret_answer", "x", "version", "1.5");
		ReachHall();
		Cmd("click _buttons/Leaderboard", "wait 0.5");
		ANIMAL_FilterButtonClassificaAvatar[] rows = Active("_prefabsClassifica(Clone)/_content/container").GetComponentsInChildren<ANIMAL_FilterButtonClassificaAvatar>();
		Assert.Equal(101, rows.Length);
		Assert.Equal("Giulia", rows[0].Data._name);	// the most wins
		Assert.Equal("1. ", rows[0].transform.Find("Skin/Position").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("tester", rows[100].Data._name);
		// The own row has a yellow name and a hidden button, and the rank label shows text 20132
		// followed by the rank 105.
		Assert.Equal(Color.yellow, rows[100].transform.Find("Skin/Name").GetComponent<tk2dTextMesh>().color);
		Assert.False(rows[100].transform.Find("Skin/Button").gameObject.activeSelf);
		Assert.Equal(Util_Texts.getText(20132) + " 105", Shown("_prefabsClassifica(Clone)/_rank"));
		// Exit closes the leaderboard and turns the main menu buttons back on.
		Cmd("click _prefabsClassifica(Clone)/_buttonExit");
		Assert.Null(Active("_prefabsClassifica(Clone)"));
		Assert.True(Find<ANIMAL_MainMenuButtons>().Enable);
	}

	[Fact]
	public void AFavouriteIsAddedWithTheStarAndRemovedAfterTheQuestion()
	{
		ReachHall();
		// The first row under the online avatars filter is starred, and the form is left with a
		// wait of 1 before Favorites opens.
		Cmd("click _buttons/VS", "click _buttonFilterAvatars", "wait 0.5");
		Assert.Equal("Giulia", Shown("_prefabsChallengeAvatars(Clone)/Skin/Name"));
		Cmd("click _prefabsChallengeAvatars(Clone)/favourite/_starOff", "wait 0.5", "click _prefabsChallenge(Clone)/_buttonExit", "wait 1");
		Cmd("click _buttons/Favorites");
		Assert.True(Through(() => Active("_buttonFilterPreferiti") != null, 5));
		Cmd("click _buttonFilterPreferiti", "wait 0.5");
		Assert.Equal("Giulia", Shown("_prefabsFavoriteForm(Clone)/_content/container/_prefabsChallengeAvatars(Clone)/Skin/Name"));
		// In the favourites list the row shows only the filled star.
		Assert.Null(Active("_prefabsChallengeAvatars(Clone)/favourite/_starOff"));
		// Clicking the filled star asks a question; confirming removes the favourite, and the
		// empty star comes back at once.
		Cmd("click _prefabsChallengeAvatars(Clone)/favourite/_starOn", "click _prefabsDialogMessageQuestion(Clone)/_button", "wait 0.5");
		Assert.NotNull(Active("_prefabsChallengeAvatars(Clone)/favourite/_starOff"));
		// Switching to search and back reloads the favourites, which are now empty, so text 20004
		// shows.
		Cmd("click _buttonFilterCerca", "click _buttonFilterPreferiti", "wait 0.5");
		Assert.Equal(Util_Texts.getText(20004), Shown("_prefabsFavoriteForm(Clone)/_info"));
	}

	[Fact]
	public void APlayerIsSearchedByName()
	{
		ReachHall();
		// The search form opens from the avatar search filter; the lower-case "anna" finds exactly
		// one row, named with a capital.
		Cmd("click _buttons/VS", "click _buttonFilterAvatars", "wait 0.5", "click _buttonFilterAvatarSearch");
		Cmd("type _prefabsSearch(Clone)/_text anna", "click _prefabsSearch(Clone)/Search", "wait 0.5");
		Assert.Single(Active("_prefabsChallenge(Clone)/_content/container").GetComponentsInChildren<ANIMAL_FilterButtonChallengeAvatar>());
		Assert.Equal("Anna", Shown("_prefabsChallengeAvatars(Clone)/Skin/Name"));
		// A name with no match leaves the list without rows and shows text 20004.
		Cmd("click _buttonFilterAvatarSearch", "type _prefabsSearch(Clone)/_text nobody", "click _prefabsSearch(Clone)/Search", "wait 0.5");
		Assert.Null(Active("_prefabsChallengeAvatars(Clone)"));
		Assert.Equal(Util_Texts.getText(20004), Shown("_prefabsChallenge(Clone)/_info"));
	}

	// Log out from the hall, to the start dialog's login form.
	static void LogOut()
	{
		// The logout message is confirmed, and then Login on the start dialog opens the login
		// form.
		Cmd("click _buttons/_buttonLogout", "click _prefabsDialogMessageBox(Clone)/_button", "click _prefabsMainMenu(Clone)/Login", "wait 0.5");
	}

	[Fact]
	public void TheAvatarEditorSavesToTheServerAndTheChangeIsSeenAfterANewLogin()
	{
		ReachHall();
		ANIMAL_Deck deck = ANIMAL_GameData.Instance.Player.Deck;
		// All animal cards after the first three are removed, so the profile's experience is the
		// truncated average of three animals: experience of 10, 20 and 25 gives 55 / 3, shown as
		// 18.
		foreach (ANIMAL_CardProperties card in deck.CardsAnimals().Skip(3).ToList()) deck.RemoveCardFromDeck(card.ID);	// the experience of a deck of three animals
		Cmd("click _buttons/Profile");
		Assert.Equal(((int)deck.CardsAnimals().Average(c => c.Exp)).ToString(), Shown("_prefabsAvatarProfile(Clone)/_expGiocatore"));
		Assert.Equal("tester", Shown("_prefabsAvatarProfile(Clone)/_name"));
		Assert.Equal(Me.ToString(), Shown("_prefabsAvatarProfile(Clone)/ID"));
		// Each part button is clicked once, in order, then Female and Save; after a new login the
		// gender value is 2 and every part shows its second sprite from the female collection.
		foreach (string b in new[] { "Capelli", "Volto", "Corpo", "Gambe", "Extra", "Colore", "Femmina", "Save" })
			Cmd("click _prefabsAvatarProfile(Clone)/" + b);
		// The wait of 1 after Exit lets the profile close before its absence is checked.
		Cmd("wait 0.5", "click _prefabsAvatarProfile(Clone)/Exit", "wait 1");
		Assert.Null(Active("_prefabsAvatarProfile(Clone)"));

		LogOut();
		LogIn("tester", "secret1");
		Assert.Equal(2, ANIMAL_GameData.Instance.Player.Properties._avatar._grender);
		Cmd("click _buttons/Profile", "wait 0.2");
		ANIMAL_AvatarCharacterSetup avatar = Active("_prefabsAvatarProfile(Clone)").GetComponent<ANIMAL_AvatarProfile>()._avatar;
		Assert.Equal(new[] { "capelli2", "volto2", "corpo2", "gambe2", "extra2", "character2", "braccio2" },
			new[] { avatar._capelli, avatar._volto, avatar._corpo, avatar._gambe, avatar._extra, avatar._character, avatar._braccio }.Select(x => x.SpriteName));
		Assert.Same(avatar.collectionFemale, avatar._capelli.Collection);
	}

	[Fact]
	public void TheAccountIsDeletedAfterTwoConfirmationsAndLoggingInAgainFails()
	{
		ReachHall();
		string id = Me.ToString();
		// The tag is set to the player's id so the file is written among that player's files, and
		// the tag is cleared again after closing it.
		Util_File.UseTag(id);	// a file the dungeon keeps for the player
		Util_File file = Util_File.OpenWrite("_dungeonarena.bin");
		file.Write(1);
		file.Close(true);
		Util_File.UseTag("");
		// Erase asks twice, with texts 20025 and 20023; after both confirmations text 20027 shows,
		// the name search finds nobody and the tagged file is gone.
		Cmd("click _buttons/Profile", "click _prefabsAvatarProfile(Clone)/Erase");
		Assert.Equal(Util_Texts.getText(20025), Shown("_prefabsDialogMessageQuestion(Clone)/_text"));
		Cmd("click _prefabsDialogMessageQuestion(Clone)/_button");
		Assert.Equal(Util_Texts.getText(20023), Shown("_prefabsDialogMessageQuestion(Clone)/_text"));
		Cmd("click _prefabsDialogMessageQuestion(Clone)/_button", "wait 0.5");
		Assert.Equal(Util_Texts.getText(20027), Shown("_prefabsDialogMessageBox(Clone)/_text"));
		Assert.Null(AccountId("tester"));
		Util_File.UseTag(id);
		Assert.False(Util_File.Exists("_dungeonarena.bin", true), "the deleted player's files are wiped");
		Util_File.UseTag("");

		LogOut();
		// Logging in again with the same name fails: no player properties are loaded and the
		// message box caption is text 20017.
		Cmd("type _prefabsDialogLogin(Clone)/_username tester", "type _prefabsDialogLogin(Clone)/_password secret1", "click ButtonLogin", "wait 1");
		Assert.Null(ANIMAL_GameData.Instance.Player.Properties);
		Assert.Equal(Util_Texts.getText(20017), Shown("_prefabsDialogMessageBox(Clone)/_caption"));
	}
	static string AccountId(string name)
	{
		// Returns the first player_id from a name search, or null when the reply has no player
		// element.
		return System.Xml.Linq.XDocument.Parse(Post("avatar_search.php", "username", name, "version", "1.5")).Descendants("player").FirstOrDefault()?.Attribute("player_id").Value;
	}

	[Fact]
	public void TheNewsNoticeOpensTheNewsAndStaysOffOnceRead()
	{
		// With rememberMe the later restart reaches the hall after one message box, without typing
		// a name and password.
		ReachHall(rememberMe: true);
		Assert.NotNull(Active("MainMenu/_buttonNotice"));
		// Opening the news shows its text and hides the notice button at once.
		Cmd("click MainMenu/_buttonNotice", "wait 0.2");
		Assert.StartsWith("Welcome to Animal Action!\nNew cards", Shown("_prefabsNews(Clone)/_text"));
		Assert.Null(Active("MainMenu/_buttonNotice"));
		Cmd("click _prefabsNews(Clone)/Exit", "wait 1");
		Assert.Null(Active("_prefabsNews(Clone)"));
		Assert.True(Find<ANIMAL_MainMenuButtons>().Enable);

		// After a quit and a restart, the hall fills and the news object is there, but the notice
		// stays off because the news was read.
		Runtime.ApplicationQuit();
		Runtime.Reset();
		StartProgram();
		Assert.True(Through(() => Active("_prefabsDialogMessageBox(Clone)") != null, 10));
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		HallFilled();
		Assert.NotNull(Active("MainMenu/_newsObject"));
		Assert.Null(Active("MainMenu/_buttonNotice"));
	}

	[Fact]
	public void FacebookConnectsAndDisconnectsFromTheHallButtons()
	{
		ReachHall();
		// Each login state shows only one of the two hall buttons, and both login and logout pass
		// through a confirmation box.
		Assert.Null(Active("MainMenu/_buttonFacebookLogout"));
		Cmd("click MainMenu/_buttonFacebookLogin", "click _prefabsDialogMessageBoxFacebookLogin(Clone)/_button", "wait 0.2");
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Assert.Null(Active("MainMenu/_buttonFacebookLogin"));
		Cmd("click MainMenu/_buttonFacebookLogout", "click _prefabsDialogMessageBoxFacebookLogout(Clone)/_button", "wait 0.2");
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		Assert.NotNull(Active("MainMenu/_buttonFacebookLogin"));
	}

	[Fact]
	public void TheBackKeyAsksBeforeQuitting()
	{
		ReachHall();
		// The back key opens the exit box with text 20041; No closes it and turns the menu buttons
		// back on, while the confirm button sets Application.Quitting.
		Cmd("key Escape", "wait 0.1");
		Assert.Equal(Util_Texts.getText(20041), Shown("_prefabsDialogMessageBoxExit(Clone)/_text"));
		Cmd("click _prefabsDialogMessageBoxExit(Clone)/_buttonNo", "wait 1");
		Assert.False(Application.Quitting);
		Assert.True(Find<ANIMAL_MainMenuButtons>().Enable);
		Cmd("key Escape", "click _prefabsDialogMessageBoxExit(Clone)/_button");
		Assert.True(Application.Quitting);
	}

	// The bots keep version 1 while the game is 1.5: a bot is challenged anyway, from its row as from the hall.
	[Fact]
	public void ABotOfAnotherVersionIsChallengedFromItsRow()
	{
		ReachHall();
		Cmd("click _buttons/VS", "click _buttonFilterAvatars", "wait 0.5");
		// The first online avatar's button starts a challenge directly: no message box opens, the
		// deck scene loads with remote id 4 and MatchId -1 for a new match.
		Cmd("click _prefabsChallengeAvatars(Clone)/Skin/Button");
		Assert.Null(Active("_prefabsDialogMessageBox(Clone)"));
		Assert.True(WaitFor(() => ScenesLoaded.Contains("FakeMainMenuDeck"), 5));
		Assert.Equal(4, ANIMAL_GameData.Instance.IdPlayerRemote);	// Giulia, the first: the most wins
		Assert.Equal(-1, ANIMAL_GameData.Instance.MatchId);
	}

	[Fact]
	public void AnAvatarThatCannotBeSavedSaysSo()
	{
		ReachHall();
		Cmd("click _buttons/Profile", "click _prefabsAvatarProfile(Clone)/Capelli");
		// The server is stopped after one change so Save fails; the error text shows, and the Save
		// collider is off while the box is open and on again once it is closed.
		Server.Stop();
		Cmd("click _prefabsAvatarProfile(Clone)/Save", "wait 0.1");
		Assert.Equal("Cannot connect to destination host", Shown("_prefabsDialogMessageBox(Clone)/_text"));
		Assert.False(Active("_prefabsAvatarProfile(Clone)/Save").GetComponent<BoxCollider>().enabled);
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		Assert.True(Active("_prefabsAvatarProfile(Clone)/Save").GetComponent<BoxCollider>().enabled);
	}
}
