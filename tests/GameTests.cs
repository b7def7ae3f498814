// The arcade battle: a match from its loading to the way back to the main menu, and the rules of its rounds.
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : GameTest
{
	// As the deck screen does for a practice match: the chosen offline cards, the match made, then FakeGame.
	void Practice(string cards)
	{
		Host.Scenes.Start();
		Wait(0.5f);
		ANIMAL_GameData.OFFLINE = true;
		ANIMAL_GameData.Instance.MatchCardsId = cards;
		ANIMAL_ServerControl.Instance.Game_CreateMatch("-1", "-1", "-2", cards);
		Wait(0.1f);
		ANIMAL_GameData.Instance.MatchId = -1;
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeGame");
		Wait(0.5f);
	}

	static bool Tutorial { get { return Runtime.AllObjects().Any(g => g.activeInHierarchy && g.GetComponents<ANIMAL_Tutorial>().Length > 0); } }

	// Taps through the tutorial's texts: one tap shows a whole text, the next goes on.
	void TapThroughTutorial()
	{
		var shell = new Host.Shell(System.IO.TextWriter.Null);
		for (int i = 0; i < 300 && !Tutorial; i++) Wait(0.2f);
		for (int i = 0; i < 10 && Tutorial; i++)
		{
			shell.Run("click Main Camera");
			Wait(0.2f);
		}
	}

	// The result screen of the match, once it shows.
	ANIMAL_GameResult Result()
	{
		for (int i = 0; i < 600 && Find<ANIMAL_GameResult>()?.gameObject.activeInHierarchy != true; i++) Wait(0.2f);
		return Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<ANIMAL_GameResult>()).First();
	}

	[Fact]
	public void APracticeMatchPlaysFiveRoundsAndGoesBackToTheMainMenu()
	{
		Practice("0@1@2@3@4");
		Assert.Equal("Game", Runtime.ActiveScene);
		TapThroughTutorial();
		ANIMAL_GameResult result = Result();
		int local = ANIMAL_GameData.Instance.PointsLocal, remote = ANIMAL_GameData.Instance.PointsRemote;
		Assert.InRange(local + remote, 5, 10);
		Assert.Equal(local + " - " + remote, result._textPoints.text);
		Assert.Equal(local.ToString(), Find<ANIMAL_GameUI>()._pointsLocal.text);
		TapThroughTutorial();
		Wait(10);
		Assert.Equal(new[] { "Game", "FakeMainMenuChartboost", "MainMenu" }, ScenesLoaded.Skip(2));
	}
}
