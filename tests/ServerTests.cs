// The game's server path (ANIMAL_ServerControl -> ANIMAL_ServerCommands -> ANIMAL_ServerCallback) against the server stand-in.
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ServerTests : GameTest
{
	// what the callbacks raised, in order (subscribed once: the game's statics live on)
	static readonly List<string> Heard = new List<string>();
	/// <summary>
	/// Subscribing in the static constructor happens once for the whole run, so handlers are never
	/// added twice; each test clears Heard instead.
	/// </summary>
	static ServerTests()
	{
		ANIMAL_ServerCallback.OnRegisterDone += () => Heard.Add("registered");
		ANIMAL_ServerCallback.OnRegisterError += e => Heard.Add("register error: " + e);
		ANIMAL_ServerCallback.OnLogon += id => Heard.Add("logon " + id);
		ANIMAL_ServerCallback.OnLoginError += e => Heard.Add("login error: " + e);
		ANIMAL_ServerCallback.OnLoadedDeck += id => Heard.Add("deck " + id);
		ANIMAL_ServerCallback.OnSavedDeck += () => Heard.Add("saved");
		ANIMAL_ServerCallback.OnCreateMatchInviteSent += id => Heard.Add("invite " + id);
		ANIMAL_ServerCallback.OnCreateMatchStartGame += id => Heard.Add("start " + id);
		ANIMAL_ServerCallback.OnCreateMatchError += e => Heard.Add("match error: " + e);
		ANIMAL_ServerCallback.OnGameGetInfoBattle += (id1, name1, id2, name2) => Heard.Add("info " + name1 + " " + name2);
		ANIMAL_ServerCallback.OnGameGetInfoBattleError += e => Heard.Add("info error: " + e);
		// Card strings are counted by lines after trimming, so five cards, one per line, record
		// "my cards 5".
		ANIMAL_ServerCallback.OnGameBattleDownloadedPlayerCards += c => Heard.Add("my cards " + c.Trim().Split('\n').Length);
		ANIMAL_ServerCallback.OnGameBattleDownloadedPlayerCardsError += e => Heard.Add("my cards error: " + e);
		ANIMAL_ServerCallback.OnGameBattleDownloadedOpponentCards += c => Heard.Add("his cards " + c.Trim().Split('\n').Length);
		ANIMAL_ServerCallback.OnGameBattleSaveResultMatch += () => Heard.Add("result saved");
		ANIMAL_ServerCallback.OnGameCloseMatch += () => Heard.Add("closed");
		ANIMAL_ServerCallback.OnGameCloseMatchError += e => Heard.Add("close error: " + e);
	}

	static ANIMAL_ServerControl Control { get { return ANIMAL_ServerControl.Instance; } }
	static ANIMAL_GameData Data { get { return ANIMAL_GameData.Instance; } }

	/// <summary>
	/// Each test starts the game and waits half a second for the start-up requests, then clears
	/// Heard so that start-up events stay out of the assertions.
	/// </summary>
	public ServerTests()
	{
		Host.Scenes.Start();
		Wait(0.5f);
		Heard.Clear();
	}

	// Registers and logs in as the game does; the player's id
	static int Join(string name)
	{
		// A repeated name makes registration fail, but the login that follows still succeeds with
		// the same password, so calling Join again switches the logged-in player, as the match
		// test does for peach.
		Control.User_Register(name, "pw1", 0, "dog");
		Wait(0.2f);
		Control.User_Login(name, "pw1");
		Wait(0.3f);
		return Data.Player.GetID();
	}

	// "@id@id..." of the first five cards of the player's deck, loaded from the server
	static string FiveCards()
	{
		Control.Deck_Load(Data.Player.GetID().ToString());
		Wait(0.3f);
		// For example, cards with ids 7 to 11 give "@7@8@9@10@11", which is the card list format
		// the match calls take.
		return string.Concat(Enumerable.Range(0, 5).Select(i => "@" + Data.Player.Deck[i].ID));
	}

	[Fact]
	public void RegisterThenLogIn()
	{
		int id = Join("mario");
		Assert.Equal(new[] { "registered", "logon " + id }, Heard);
		Assert.True(id > 0);
		Assert.Equal("mario", Data.Player.GetName());
	}

	[Fact]
	public void AWrongPasswordGivesTheLoginErrorText()
	{
		Join("mario");
		Control.User_Login("mario", "wrong");
		Wait(0.3f);
		Assert.Equal("login error: Wrong user name or password.", Heard.Last());
	}

	[Fact]
	public void TheDeckLoadsAndASavedCardComesBackChanged()
	{
		Join("mario");
		FiveCards();
		Assert.Equal(12, Data.Player.Deck.Count);	// the catalogue's animal cards
		ANIMAL_CardProperties card = Data.Player.Deck[0];
		int exp = card.Exp;
		// Adding 30 experience changes Exp locally; the card's ToString form is what gets sent to
		// be saved.
		card.AddExperience(30, true);
		Assert.NotEqual(exp, card.Exp);
		Control.Deck_SaveCard(card.ToString());
		Wait(0.3f);
		Control.Deck_Load(Data.Player.GetID().ToString());
		Wait(0.3f);
		Assert.Contains("saved", Heard);
		Assert.True(Control.IsDeckLoaded);
		// Reloading replaces the deck objects, so the fresh card is a different instance that
		// still carries the new Exp, which shows that the save reached the server.
		Assert.NotSame(card, Data.Player.Deck.GetCardByID(card.ID));
		Assert.Equal(card.Exp, Data.Player.Deck.GetCardByID(card.ID).Exp);
	}

	[Fact]
	public void AMatchIsCreatedAcceptedPlayedAndClosed()
	{
		int peach = Join("peach");
		int mario = Join("mario");
		// The id "-1" asks for a new match with mario as challenger; the invite callback carries
		// the new id, which is read back from the last entry in Heard.
		Control.Game_CreateMatch("-1", mario.ToString(), peach.ToString(), FiveCards());
		Wait(0.3f);
		string match = Heard.Last().Substring("invite ".Length);
		Join("peach");
		Data.MatchId = int.Parse(match);	// peach accepts the challenge
		string cards = FiveCards();
		// Sending the existing id with empty player ids is peach's acceptance; it raises "start
		// <id>", which is where SkipWhile makes the expected list begin.
		Control.Game_CreateMatch(match, "", "", cards);
		Control.Game_GetInfoBattle(match);
		Control.Game_GetCardsForBattlePlayer(match, peach.ToString());
		Control.Game_GetCardsForBattleOpponent(match, mario.ToString());
		Wait(0.3f);
		// This is refused with "This match already exists." because the first match has no saved
		// result yet.
		Control.Game_CreateMatch("-1", peach.ToString(), mario.ToString(), cards);	// a second match while the first has no result
		Wait(0.3f);
		Control.Game_SaveResultMatch(match, peach.ToString(), mario.ToString(), "30", "10");
		Control.Game_CloseMatch(match, peach.ToString());
		Wait(0.3f);
		// Once the result is saved and the match closed, the same pair can start again and gets
		// the next id, n+1.
		Control.Game_CreateMatch("-1", peach.ToString(), mario.ToString(), cards);	// and once it has one
		Control.Game_GetSpecialCard(peach.ToString());
		Wait(0.3f);
		// Player id 1 is the bot, so this challenge starts at once as n+2; index 12 is a
		// thirteenth card beyond the twelve catalogue cards, added by GetSpecialCard and reloaded
		// as "deck <peach>".
		Control.Game_CreateMatch("-1", peach.ToString(), "1", FiveCards() + "@" + Data.Player.Deck[12].ID);	// the bot Luigi challenged with a special card
		Wait(0.3f);
		Control.Game_GetCardsForBattleOpponent(Heard.Last().Substring("start ".Length), "1");
		Wait(0.3f);
		int n = int.Parse(match);
		// Expected order: start n, the match info, five cards for each side, the refused
		// duplicate, result saved, closed, start n+1, the deck reload, start n+2, and the bot's
		// five cards.
		Assert.Equal(new[] { "start " + match, "info mario peach", "my cards 5", "his cards 5", "match error: This match already exists.", "result saved", "closed",
			"start " + (n + 1), "deck " + peach, "start " + (n + 2), "his cards 5" }, Heard.SkipWhile(h => !h.StartsWith("start")));
	}

	[Fact]
	public void ServerErrorIdsBecomeTheirTexts()
	{
		int mario = Join("mario");
		// "Mario" is refused as taken although it differs from "mario" only in case; "p w" is an
		// invalid password, a match against oneself cannot be created, and id 99 names no match.
		Control.User_Register("Mario", "pw1", 0, "dog");
		Control.User_Register("peach", "p w", 0, "dog");
		Control.Game_CreateMatch("-1", mario.ToString(), mario.ToString(), "@1");
		Control.Game_GetInfoBattle("99");
		Control.Game_GetCardsForBattlePlayer("99", mario.ToString());
		Control.Game_CloseMatch("99", mario.ToString());
		Wait(0.3f);
		// Skip(2) drops the "registered" and "logon" entries left by Join.
		Assert.Equal(new[] { "register error: This user name is taken.", "register error: Invalid password.", "match error: Could not create the match.",
			"info error: Could not load the match.", "my cards error: Could not load the match cards.", "close error: Match not found." },
			Heard.Skip(2));
	}

	[Fact]
	public void WithoutTheServerEachCallRaisesTheErrorItsCallerListensFor()
	{
		int mario = Join("mario");
		// With the server stopped, each call still raises the error event its caller listens for;
		// only the part before the colon is compared.
		Server.Stop();
		Control.Game_GetInfoBattle("1");
		Control.Game_CreateMatch("-1", mario.ToString(), "2", "@1");
		Wait(0.3f);
		Assert.Equal(new[] { "info error", "match error" }, Heard.Skip(2).Select(h => h.Split(':')[0]));
	}

	[Fact]
	public void ACardSaveThatFailedIsResentForThePlayerItWasFor()
	{
		Join("mario");
		Server.Stop();
		// This overload saves for the given player, 1, not for the logged-in one; with the server
		// down, the save is kept to be sent again later.
		Control.Deck_SaveCard(1, "@100001@m@1001@l@lion@savana@10@8@9@1.0@1.0@1.0@5@5@0@0@0");	// the bot Luigi's card, as a battle saves it
		Wait(0.3f);
		Server.Start(Server.Port);
		// Restore resends the kept save, which goes to player 1, so mario's reloaded deck has no
		// card 100001 even though "saved" was raised.
		ANIMAL_SafeSaveCards.Restore();	// back on line
		Wait(0.3f);
		FiveCards();
		Assert.Contains("saved", Heard);
		Assert.Null(Data.Player.Deck.GetCardByID(100001));
	}
}
