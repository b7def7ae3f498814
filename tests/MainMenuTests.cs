// The main menu's start dialog, account forms and hall.
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	[Fact]
	public void StartUpShowsTheAdministratorMessageThenTheFirstTutorialThenTheStartDialog()
	{
		StartProgram();
		// The first thing shown at start is a message box; its text is checked through the form's
		// _text field.
		Assert.True(WaitFor(() => Active("_prefabsDialogMessageBox(Clone)") != null, 10));
		Assert.Equal("Welcome to Animal Action!", Active("_prefabsDialogMessageBox(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text);
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		ANIMAL_Tutorial tutorial = Active("_prefabsTutorialRight(Clone)").GetComponent<ANIMAL_Tutorial>();
		// The first tap on Skin shows tutorial text 3000.
		Cmd("click Skin", "wait 0.2");
		Assert.Equal(Util_Texts.getText(3000), tutorial.transform.Find("Skin/Text").GetComponent<tk2dTextMesh>().text);
		// The predicate taps Skin on every poll, moving the tutorial one step per try, until the
		// component compares equal to null once its object is destroyed.
		Assert.True(WaitFor(() => { Cmd("click Skin", "wait 0.1"); return tutorial == null; }, 5));
		// The _tutorial1 preference holds 1 once the first tutorial is done, and the start
		// dialog's Login button is then shown.
		Assert.Equal(1, PlayerPrefs.GetInt("_tutorial1"));
		Assert.NotNull(Active("_prefabsMainMenu(Clone)/Login"));
	}
}

public class HallTests : GameTest
{
	[Fact]
	public void ANewUserRegistersLogsInAndSeesTheHallFilledFromTheServer()
	{
		ReachHall("newuser");
		// After registration and login, the log must hold no line starting with Exception.
		Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
		Assert.True(ANIMAL_ServerControl.Instance.IsDeckLoaded);
		Assert.Equal("newuser", ANIMAL_GameData.Instance.Player.GetName());
		// The own avatar's version equals the game's version.
		Assert.Equal(ANIMAL_GameVersion.Version, ANIMAL_GameData.Instance.Player.Properties._avatar._version);	// own avatar, from get_avatar
		ANIMAL_Avatar[] hall = Active("_avatarsLocators").GetComponentsInChildren<ANIMAL_Avatar>();
		Assert.Contains(hall, a => a.Data._name == "Luigi");
		// The new player's deck holds 12 cards, and the black-card counter starts at 0/100.
		Assert.Equal(12, ANIMAL_GameData.Instance.Player.Deck.Count);
		Assert.Equal("0/100", Active("_prefabsBlackCardsCounter/Label").GetComponent<tk2dTextMesh>().text);
		// The daily form is found among all objects of the runtime; the first rock's Reward child
		// must be active.
		GameObject daily = Runtime.AllObjects().First(g => g.name == "_prefabsDaily(Clone)");
		Assert.True(daily.GetComponent<ANIMAL_RewardFidelity>()._rocks[0].transform.Find("Reward").gameObject.activeSelf, "the first day's reward");
		Assert.Equal(1, PlayerPrefs.GetInt("_facebookLogoutDisable"));	// the Facebook question that follows "no new challenge"
		Assert.True(Find<ANIMAL_MainMenuButtons>().Enable);
	}

	[Fact]
	public void RememberMeLogsInAtTheNextStart()
	{
		ReachHall("keeper", rememberMe: true);
		Runtime.ApplicationQuit();
		Runtime.Reset();
		// StartAgainToTheHall performs no login, so reaching the hall with the name keeper and no
		// login form shows the remembered login was used.
		StartAgainToTheHall();
		Assert.Equal("keeper", ANIMAL_GameData.Instance.Player.GetName());
		Assert.Null(Active("_prefabsDialogLogin(Clone)"));
	}
	/// <summary>
	/// Restarts, dismisses the first message box and waits for the hall to fill. It reaches the
	/// hall only when the login is remembered.
	/// </summary>
	void StartAgainToTheHall()
	{
		StartProgram();
		Assert.True(Through(() => Active("_prefabsDialogMessageBox(Clone)") != null, 10));
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		HallFilled();
	}

	[Fact]
	public void LogOutThenLogInWithAnEmptyThenAWrongThenTheRightPassword()
	{
		ReachHall("walker");
		Cmd("click _buttons/_buttonLogout");
		// Logout shows message 20027, clears the _user preference and removes every avatar from
		// the hall.
		Assert.Equal(Util_Texts.getText(20027), Box());
		Assert.Equal("", PlayerPrefs.GetString("_user"));
		Assert.Empty(Active("_avatarsLocators").GetComponentsInChildren<ANIMAL_Avatar>());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "click _prefabsMainMenu(Clone)/Login", "wait 0.5");
		Cmd("type _prefabsDialogLogin(Clone)/_username walker", "click ButtonLogin");
		// A username without a password gives message 11.
		Assert.Equal(Util_Texts.getText(11), Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "type _prefabsDialogLogin(Clone)/_password wrong", "click ButtonLogin", "wait 0.5");
		// A wrong password needs the server, hence the 0.5 wait, and gives message 51.
		Assert.Equal(Util_Texts.getText(51), Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button");
		LogIn("walker", "secret1");
		Assert.Equal("walker", ANIMAL_GameData.Instance.Player.GetName());
	}
	/// <summary>
	/// Text of the open message box. It throws if no message box is active.
	/// </summary>
	static string Box() { return Active("_prefabsDialogMessageBox(Clone)").GetComponent<ANIMAL_FormMessageBox>()._text.text; }

	[Fact]
	public void RegisteringRefusesAnEmptyFieldABadWordAndATakenName()
	{
		StartDialog();
		Cmd("click _prefabsMainMenu(Clone)/Register", "click _buttonRegiter");
		// Empty fields are refused with no wait, and so is the username with a barred word.
		Assert.Equal("Completare tutti i campi!", Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "type _prefabsDialogRegister/_username supidiot", "type _prefabsDialogRegister/_password secret1",
			"type _prefabsDialogRegister/_rispostaSegreta rex", "click _buttonRegiter");
		Assert.Equal("Parole non consentite dentro username!", Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "type _prefabsDialogRegister/_username Luigi", "click _buttonRegiter", "wait 0.5");
		// A taken name is refused only after the server replies, hence the 0.5 wait, with text 48.
		Assert.Equal(Util_Texts.getText(48), Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "type _prefabsDialogRegister/_username Mario", "click _buttonRegiter");
		// A free name leads on to the login form within 10.
		Assert.True(Through(() => Active("_prefabsDialogLogin(Clone)/ButtonLogin") != null, 10));
	}

	[Fact]
	public void ARecoveredPasswordIsShownOnlyForTheRightSecretAnswer()
	{
		StartDialog();
		Register("forgetful", "secret1");
		Cmd("type _prefabsDialogLogin(Clone)/_username forgetful", "click ButtonRecoverPassword", "wait 0.5");
		// The recovery form shows the first entry of the secret question list for this account.
		Assert.Equal(ANIMAL_FormRegister._sercretQuestion[0], Active("_prefabsRecoverPassword(Clone)/_domanda").GetComponent<tk2dTextMesh>().text);
		Cmd("type _prefabsRecoverPassword(Clone)/_risposta wrong", "click _prefabsRecoverPassword(Clone)/ButtonOK");
		// A wrong answer gives message 20020 and no password.
		Assert.Equal(Util_Texts.getText(20020), Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "click ButtonRecoverPassword", "wait 0.5", "type _prefabsRecoverPassword(Clone)/_risposta ANSWER", "click _prefabsRecoverPassword(Clone)/ButtonOK");
		// The right answer shows the password itself in the message box.
		Assert.Equal("secret1", Box());
	}

	[Fact]
	public void ChallengingAHallAvatarChecksItsVersionThenLoadsTheDeckScene()
	{
		StartDialog();
		Register("older", "secret1");
		Cmd("click ButtonRegister");
		// The version is raised after "older" has registered and before "newer" registers, so the
		// two accounts carry different versions.
		Find<ANIMAL_GameVersion>()._version = 2.0f;	// this player's game is newer than the one "older" registered with
		Register("newer", "secret1");
		LogIn("newer", "secret1");
		TapAvatar("older");
		Assert.Equal("older", Active("_prefabsInfoCharacter(Clone)/_name").GetComponent<tk2dTextMesh>().text);
		Cmd("click _prefabsInfoCharacter(Clone)/Challenge");
		// Challenging a player whose version differs is refused with message 20016.
		Assert.Equal(Util_Texts.getText(20016), Box());
		Cmd("click _prefabsDialogMessageBox(Clone)/_button", "click _prefabsInfoCharacter(Clone)/Exit", "wait 1");
		TapAvatar("Luigi");	// a bot: any version
		Cmd("click _prefabsInfoCharacter(Clone)/Challenge");
		Assert.True(WaitFor(() => ScenesLoaded.Contains("FakeMainMenuDeck"), 5));
		// Challenging the bot loads the deck scene with match id -1, a new match, and remote
		// player 1.
		Assert.Equal(-1, ANIMAL_GameData.Instance.MatchId);
		Assert.Equal(1, ANIMAL_GameData.Instance.IdPlayerRemote);
	}
	// A tap on a hall avatar: the first touch marks it, the second presses it; its profile loads.
	static void TapAvatar(string name)
	{
		// Takes the first hall avatar with that name; First throws if none is shown.
		ANIMAL_Avatar avatar = Active("_avatarsLocators").GetComponentsInChildren<ANIMAL_Avatar>().First(a => a.Data._name == name);
		string path = Host.Shell.Path(avatar.gameObject);
		Cmd("click " + path, "click " + path, "wait 0.5");
	}

	[Fact]
	public void AFullBlackCardBarGivesABlackCardWhenTheHallLoads()
	{
		ReachHall("rosa", rememberMe: true);
		string id = ANIMAL_GameData.Instance.Player.GetID().ToString();
		// A hundred posts to the add URL of the black-card counter.
		for (int i = 0; i < 100; i++) Post(ANIMAL_Urls.kBlackCardCounterAdd, "user_id", id);	// a hundred matches' ends
		Runtime.ApplicationQuit();
		Runtime.Reset();
		// The log is cleared before the restart, so the exception check covers only the restart
		// and the hall's loading.
		Log.Clear();
		StartAgainToTheHall();
		// Within 30, the deck gains a card whose type value is above 41, the black-card popup
		// closes and the menu is enabled.
		Assert.True(Through(() => ANIMAL_GameData.Instance.Player.Deck.Cards().Any(c => (int)c._type > 41) && Active("_blackCardsWin") == null
			&& Find<ANIMAL_MainMenuButtons>().Enable, 30), "the black card in the deck, the popup closed, the hall enabled");
		// Granting the card resets the server's counter to "0".
		Assert.Equal("0", Post(ANIMAL_Urls.kBlackCardCounterGet, "user_id", id));
		Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void WhenTheServerIsLostTheHallGoesBackToTheStartAndWhenFoundTheUserLogsInAgain()
	{
		ReachHall("roamer");
		Server.Stop();
		// Within 10 of the server stopping, the wifi indicator turns off and the start dialog is
		// back.
		Assert.True(Through(() => Active("Wifi/_off") != null && Active("_prefabsMainMenu(Clone)/Login") != null, 10), "offline: the start dialog");
		// Restarting on the same port keeps the game's server address valid.
		Server.Start(Server.Port);
		Assert.True(WaitFor(() => Active("Wifi/_on") != null, 5), "online again");
		// The user is not logged in again by itself; login goes through the start dialog's form.
		Cmd("click _prefabsMainMenu(Clone)/Login", "wait 0.5");
		LogIn("roamer", "secret1");
		Assert.Equal("roamer", ANIMAL_GameData.Instance.Player.GetName());
	}
}
