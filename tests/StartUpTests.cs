// Start-up: the scenes in order, and what the always-kept objects read from the server.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartUpTests : GameTest
{
	[Fact]
	public void StartUpGoesFromLogosToTheLoadingOfTheMainMenu()
	{
		Host.Scenes.Start();
		Wait(5);
		// ScenesLoaded lists scenes in load order: Logos first, then the loader scene, which
		// reaches the main menu within the five seconds waited.
		Assert.Equal(new[] { "Logos", "FakeMainMenu", "MainMenu" }, ScenesLoaded);
		Assert.NotNull(Find<ANIMAL_GameLoading>());
		Assert.NotNull(Find<ANIMAL_MainMenuController>());
		Assert.True(ANIMAL_ServerControl.Instance != null, "the server control made by the game manager lives on");
		Assert.True(ANIMAL_ServerPingWWW.IsConnect);
	}

	[Fact]
	public void TheConfigIsReadFromTheServer()
	{
		// The config is served with MAX_CARD_LEVEL changed from 99 to 77, so reading 77 shows the
		// value came from the server rather than a local copy.
		Serve("ANIMAL_Config.txt", "MAX_CARD_LEVEL=99", "MAX_CARD_LEVEL=77");
		Host.Scenes.Start();
		Wait(0.5f);
		Assert.True(ANIMAL_GameProperties.Instance.IsLoaded);
		Assert.Equal(77, ANIMAL_GameProperties.Instance._MAX_CARD_LEVEL);
		Assert.Equal(0.15f, ANIMAL_GameProperties.Instance._BAZAR_SELL_ADULT, 3);
	}

	[Fact]
	public void TextsArriveFromTheServer()
	{
		Serve("texts_en.txt", "x@20000;Loading", "x@20000;Caricamento dal server");
		Host.Scenes.Start();
		Wait(0.5f);
		Assert.True(Util_Texts.isParsed);
		Assert.Equal("Caricamento dal server", Util_Texts.getText(20000));
		// An id with no text gives "No text n." followed by the id instead of failing.
		Assert.Equal("No text n.99999", Util_Texts.getText(99999));
	}

	[Fact]
	public void TheAdministratorMessageIsRead()
	{
		Host.Scenes.Start();
		Wait(0.5f);
		Assert.Equal("Welcome to Animal Action!", ANIMAL_AdministratorMessage.getInstance().Message);
		// The flag after "@" in the served message sets BlockGame; the default message ends in
		// false, so the game is not blocked.
		Assert.False(ANIMAL_AdministratorMessage.getInstance().BlockGame);
	}

	[Fact]
	public void AnAdministratorMessageMarkedTrueBlocksTheGame()
	{
		Serve("administratorMessage.txt", "Welcome to Animal Action!@false", "Closed for maintenance@true");
		Host.Scenes.Start();
		Wait(0.5f);
		Assert.Equal("Closed for maintenance", ANIMAL_AdministratorMessage.getInstance().Message);
		Assert.True(ANIMAL_AdministratorMessage.getInstance().BlockGame);
	}

	[Fact]
	public void WithoutTheServerTheTextsComeFromTheLocalFile()
	{
		Server.Stop();
		Host.Scenes.Start();
		Wait(0.5f);
		// With the server down, id 20000 reads the local "Loading"; the ping flag turns false only
		// after the further wait.
		Assert.Equal("Loading", Util_Texts.getText(20000));
		Wait(2.5f);
		Assert.False(ANIMAL_ServerPingWWW.IsConnect);
	}
}

public class StartUpBranchTests : GameTest
{
	[Fact]
	public void InItalianTheIntroVideoPlaysBeforeTheMainMenu()
	{
		Host.Scenes.Start();
		// The flag is set right after start, before Logos moves on, so start-up goes through the
		// Italian intro and the IT loader; the 13-second wait covers the video, which leaves
		// _canskip set to 1.
		Find<ANIMAL_ITALIAN>()._isItalian = true;
		Wait(13);
		Assert.Equal(new[] { "Logos", "Intro.IT", "FakeMainMenu.IT", "MainMenu" }, ScenesLoaded);
		Assert.Equal(1, PlayerPrefs.GetInt("_canskip"));
	}

	[Fact]
	public void TheChartboostLoaderGoesOnWhenTheInterstitialCloses()
	{
		Host.Scenes.Start();
		// Loading this scene directly still ends in MainMenu within half a second, once its
		// interstitial step closes.
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeMainMenuChartboost");
		Wait(0.5f);
		Assert.Equal(new[] { "Logos", "FakeMainMenuChartboost", "MainMenu" }, ScenesLoaded);
	}
}

public class NotificationTests : GameTest
{
	[Fact]
	public void PausingSchedulesTheReminderTextsAndResumingCancelsThem()
	{
		Host.Scenes.Start();
		Wait(0.5f);
		Runtime.ApplicationPause(true);
		var scheduled = UTNotifications.Manager.Instance.Scheduled;
		// Pausing schedules two reminders, one day (86400 s) and three days (259200 s) ahead, with
		// texts 40100 and 40101, and resuming empties the schedule.
		Assert.Equal(new[] { 86400, 259200 }, scheduled.Select(n => n.triggerInSeconds));
		Assert.Equal(new[] { Util_Texts.getText(40100), Util_Texts.getText(40101) }, scheduled.Select(n => n.text));
		Assert.DoesNotContain("No text", scheduled[0].text);
		Runtime.ApplicationPause(false);
		Assert.Empty(UTNotifications.Manager.Instance.Scheduled);
	}
}
