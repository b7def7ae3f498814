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

	// What the server answers to a form (the game's own address of the endpoint).
	static string Post(string url, params string[] fields)
	{
		WWWForm form = new WWWForm();
		for (int i = 0; i < fields.Length; i += 2) form.AddField(fields[i], fields[i + 1]);
		return new WWW(url, form).text;
	}

	// A card's experience in the player's deck on the server.
	static float Exp(int user, int card)
	{
		string deck = Post(ANIMAL_Urls.kDeck, "user_id", user.ToString(), "version", "1.5");
		return float.Parse(System.Xml.Linq.XDocument.Parse(deck).Descendants("card").First(c => (string)c.Attribute("id") == card.ToString()).Attribute("exp").Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void AnOnlineMatchPlaysToItsEndIsSavedAndClosedOnTheServerAndGoesBackToTheHall()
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
		int[] fighters = data.Player.Deck.Cards().Where(c => (int)c._type < 7).Take(5).Select(c => c.ID).ToArray();
		var exp = fighters.ToDictionary(id => id, id => Exp(me, id));
		data.MatchCardsId = string.Concat(fighters.Select(id => "@" + id));
		string match = null;
		ANIMAL_ServerCallback.DelegateCreateMatchInviteSent sent = id => match = id;
		ANIMAL_ServerCallback.OnCreateMatchInviteSent += sent;
		Cmd("click Menu/Play", "wait 0.5");
		ANIMAL_ServerCallback.OnCreateMatchInviteSent -= sent;
		Assert.NotNull(match);
		// the challenges list's fight button: the match against Luigi's cards
		data.MatchId = int.Parse(match);
		UnityEngine.SceneManagement.SceneManager.LoadScene("FakeGame");
		int coins = ANIMAL_BazarUserMonay._coins;
		Assert.True(Through(() => Active("_prefabsResult(Clone)") != null, 90), "the result screen");
		int local = data.PointsLocal, remote = data.PointsRemote;
		Assert.Equal(local + " - " + remote, Active("_prefabsResult(Clone)").GetComponent<ANIMAL_GameResult>()._textPoints.text);
		Assert.Equal("Luigi", data.PlayerRemoteName);
		Assert.True(Through(() => Active("_avatarsLocators") != null, 90), "back to the hall");
		string closed = Post(ANIMAL_Urls.kMatchFilter, "user_id", me.ToString(), "filter", "-2", "count", "10");
		Assert.Contains("match_id=\"" + match + "\"", closed);
		Assert.Contains("player1_score=\"" + local + "\" ", closed);
		Assert.Contains("player2_score=\"" + remote + "\"", closed);
		Assert.True(ANIMAL_BazarUserMonay._coins > coins, "coins credited");
		Assert.Equal(ANIMAL_BazarUserMonay._coins.ToString(), Post(ANIMAL_Urls.kCoinsGet, "user_id", me.ToString()).Trim());
		Assert.All(fighters, id => Assert.True(Exp(me, id) > exp[id], "experience saved for card " + id));
	}
}
