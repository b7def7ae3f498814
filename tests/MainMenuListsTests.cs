// The main menu's lists and forms (issue 7): More menu, credits, Facebook, challenges, leaderboard, favourites, search, profile, news.
using System.Linq;
using UnityEngine;
using Xunit;

public class MainMenuListsTests : GameTest
{
	static void OpenMore()
	{
		Assert.True(WaitFor(() => Find<ANIMAL_MainMenuButtons>() != null, 5));
		Cmd("click _buttons/More");
	}

	[Fact]
	public void MusicAndSoundOffAreKeptAcrossStarts()
	{
		Host.Scenes.Start();
		OpenMore();
		Assert.DoesNotContain("MusicON/Label", Cmd("screen"));
		Cmd("click MusicOFF", "click SoundOFF");
		string screen = Cmd("screen");
		Assert.Contains("MusicON/Label", screen);
		Assert.DoesNotContain("MusicOFF/Label", screen);
		Assert.False(Util_AudioManager.IsEnableMusic());

		Runtime.Reset();
		Host.Scenes.Start();
		OpenMore();
		screen = Cmd("screen");
		Assert.Contains("MusicON/Label", screen);
		Assert.Contains("SoundON/Label", screen);
		Assert.DoesNotContain("SoundOFF/Label", screen);
		Cmd("click MusicON", "click SoundON");
		Assert.True(Util_AudioManager.IsEnableMusic() && Util_AudioManager.IsEnableSfx());
	}

	[Fact]
	public void CreditsRollToTheEndAndATouchEndsThemOnce()
	{
		Host.Scenes.Start();
		OpenMore();
		Cmd("click Credits", "wait 1.2");
		Assert.Null(Active("_prefabsMore(Clone)"));
		Assert.Contains("ANIMAL ACTION", Cmd("screen"));
		Assert.True(WaitFor(() => Active("_prefabsCredits(Clone)") == null, 10));
		Assert.Contains("Music_Hall", Util_AudioManagerClip());

		OpenMore();
		Cmd("click Credits", "wait 1");
		int before = Log.Count;
		Cmd("click _prefabsCredits(Clone)/_anchor/_templateTextCredits(Clone)");
		Assert.Null(Active("_prefabsCredits(Clone)"));
		Assert.DoesNotContain(Log.Skip(before), l => l.StartsWith("Exception"));
	}
	static string Util_AudioManagerClip() { return GameObject.Find("Util_AudioManager").GetComponent<AudioSource>().clip.name; }

	[Fact]
	public void TheMoreMenuAsksBeforeQuitting()
	{
		Host.Scenes.Start();
		OpenMore();
		Cmd("click Quit");
		Assert.Equal(Util_Texts.getText(20041), Active("_prefabsDialogMessageQuestion(Clone)/_text").GetComponent<tk2dTextMesh>().text);
		Cmd("click _prefabsDialogMessageQuestion(Clone)/_buttonNo");
		Assert.False(Application.Quitting);
		Cmd("click Quit", "click _prefabsDialogMessageQuestion(Clone)/_button");
		Assert.True(Application.Quitting);
	}

	[Fact]
	public void FacebookConnectsAndDisconnectsFromTheMoreMenu()
	{
		Host.Scenes.Start();
		OpenMore();
		Assert.NotNull(Active("Facebook/_facebookOff"));
		Cmd("click Facebook/_facebookOff", "wait 0.1");
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Assert.NotNull(Active("Facebook/_facebookOn"));
		Cmd("click Facebook/_facebookOn", "click _prefabsMessageBox(Clone)/_buttonNo");
		Assert.True(Facebook.Unity.FB.IsLoggedIn);
		Cmd("click Facebook/_facebookOn", "click _prefabsMessageBox(Clone)/_button");
		Assert.False(Facebook.Unity.FB.IsLoggedIn);
		Assert.NotNull(Active("Facebook/_facebookOff"));
	}
}
