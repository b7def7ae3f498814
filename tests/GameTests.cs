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

	[Fact]
	public void APracticeMatchPlaysFiveRoundsAndGoesBackToTheMainMenu()
	{
		Practice("0@1@2@3@4");
		Assert.Equal("Game", Runtime.ActiveScene);
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 60), "the result screen");
		ANIMAL_GameResult result = Active("_prefabsResult(Clone)").GetComponent<ANIMAL_GameResult>();
		int local = ANIMAL_GameData.Instance.PointsLocal, remote = ANIMAL_GameData.Instance.PointsRemote;
		Assert.InRange(local + remote, 5, 10);
		Assert.Equal(local + " - " + remote, result._textPoints.text);
		Assert.Equal(local.ToString(), Find<ANIMAL_GameUI>()._pointsLocal.text);
		Assert.True(Through(() => Runtime.ActiveScene == "MainMenu", 30), "back to the main menu");
		Assert.Equal(new[] { "Game", "FakeMainMenuChartboost", "MainMenu" }, ScenesLoaded.Skip(2));
	}
}
