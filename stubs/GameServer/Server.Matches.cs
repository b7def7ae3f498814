// Stand-in for the game's PHP server: challenges between two players.
// A match is created by player 1 with his cards, accepted by player 2 with his (a bot accepts at once with cards of its deck);
// each then plays it against the other's cards, saves his result and closes his side.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		partial void MatchRoutes(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes[kScripts + "match.php"] = CreateMatch;
			routes[kScripts + "get_match_info.php"] = MatchInfo;
			routes[kScripts + "get_match_cards.php"] = MatchCards;
			routes[kScripts + "match_result.php"] = MatchResult;
			routes[kScripts + "match_close.php"] = MatchClose;
			routes[kScripts + "match_filter.php"] = MatchFilter;
			routes[kScripts + "match_delete.php"] = r => _matches.RemoveAll(m => m.Id.ToString() == r["match_id"]) > 0 ? kOK : Error(-131);
			routes[kScripts + "check_bot.php"] = CheckBot;
		}

		Match MatchById(string id)
		{
			return _matches.FirstOrDefault(m => m.Id.ToString() == id);
		}

		// "@id@id..." -> true when every card is in the player's deck
		static bool InDeck(Account a, string cards)
		{
			string[] ids = cards.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
			return ids.Length > 0 && ids.All(id => a.Deck.Any(c => Field(c, 1) == id));
		}

		// params = "-1;localId;remoteId;@id@id..." (new) or "matchId;@id@id..." (accept) -> <match id/>; -8 already open, -9 error
		Reply CreateMatch(Request r)
		{
			string[] p = r["params"].Split(';');
			if (p[0] != "-1")
			{
				Match accepted = p.Length == 2 ? MatchById(p[0]) : null;
				if (accepted == null || accepted.Cards2 != "" || !InDeck(_accounts[accepted.User2], p[1]))
					return Error(-9);
				accepted.Cards2 = p[1];
				return Result("<match id=\"" + accepted.Id + "\"/>");
			}
			Account local = p.Length == 4 ? AccountById(p[1]) : null;
			Account remote = p.Length == 4 ? AccountById(p[2]) : null;
			if (local == null || remote == null || local == remote || !InDeck(local, p[3]))
				return Error(-9);
			if (_matches.Any(m => m.Score1 == "" && (m.User1 == local.Id && m.User2 == remote.Id || m.User1 == remote.Id && m.User2 == local.Id)))
				return Error(-8);
			Match match = new Match { Id = _nextMatch++, User1 = local.Id, User2 = remote.Id, Cards1 = p[3] };
			if (remote.Bot)	// five animal cards of its deck, then as many of its special or black cards as the challenger has past five: the arcade reads them so
			{
				ILookup<bool, string> deck = remote.Deck.OrderBy(c => _random.Next()).ToLookup(c => Field(c, 2) == "m" || Field(c, 2) == "f");
				match.Cards2 = string.Concat(deck[true].Take(5).Concat(deck[false].Take(match.Cards1.Split('@').Length - 6)).Select(c => "@" + Field(c, 1)));
			}
			_matches.Add(match);
			return Result("<match id=\"" + match.Id + "\"/>");
		}

		// match_id -> the two players
		Reply MatchInfo(Request r)
		{
			Match m = MatchById(r["match_id"]);
			if (m == null)
				return Error(-103);
			return Result("<info user_id1=\"" + m.User1 + "\" user1=\"" + Attr(_accounts[m.User1].Name) + "\" user_id2=\"" + m.User2 + "\" user2=\"" + Attr(_accounts[m.User2].Name) + "\"/>");
		}

		// match_id, user_id -> that player's cards in the match, as they are now in his deck
		Reply MatchCards(Request r)
		{
			Match m = MatchById(r["match_id"]);
			if (m == null || (m.User1.ToString() != r["user_id"] && m.User2.ToString() != r["user_id"]))
				return Error(-100);
			return Result("<cards value=\"" + Attr(string.Join(";", MatchDeckCards(m, r["user_id"] == m.User1.ToString()))) + "\"/>");
		}

		IEnumerable<string> MatchDeckCards(Match m, bool first)
		{
			Account a = _accounts[first ? m.User1 : m.User2];	// deleting an account deletes its matches
			return (first ? m.Cards1 : m.Cards2).Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(id => a.Deck.FirstOrDefault(c => Field(c, 1) == id)).Where(c => c != null);
		}

		// match_id, user_id1 (who played), user_id2, points1, points2 -> the scores, and the player's win/draw/lose
		Reply MatchResult(Request r)
		{
			Match m = MatchById(r["match_id"]);
			Account player = AccountById(r["user_id1"]);
			int points1, points2;
			if (m == null || player == null || !int.TryParse(r["points1"], out points1) || !int.TryParse(r["points2"], out points2))
				return Error(-110);
			bool first = m.User1 == player.Id;
			m.Score1 = (first ? points1 : points2).ToString();
			m.Score2 = (first ? points2 : points1).ToString();
			if (points1 > points2)
				player.Win++;
			else if (points1 < points2)
				player.Lose++;
			else
				player.Draw++;
			return kOK;
		}

		// match_id, user_id -> that player's side is closed
		Reply MatchClose(Request r)
		{
			Match m = MatchById(r["match_id"]);
			if (m == null)
				return Error(-131);
			if (m.User1.ToString() == r["user_id"])
				m.Closed1 = true;
			else if (m.User2.ToString() == r["user_id"])
				m.Closed2 = true;
			else
				return Error(-130);
			return kOK;
		}

		// user_id, filter (0 waiting for player 2, -1 to play, -2 closed), count -> <matches>
		Reply MatchFilter(Request r)
		{
			int count;
			if (!int.TryParse(r["count"], out count))
				count = int.MaxValue;
			StringBuilder s = new StringBuilder("<matches>");
			foreach (Match m in _matches.Where(m => m.User1.ToString() == r["user_id"] || m.User2.ToString() == r["user_id"]))
			{
				bool closed = m.User1.ToString() == r["user_id"] ? m.Closed1 : m.Closed2;
				if (r["filter"] == "0" ? m.Cards2 != "" : r["filter"] == "-1" ? m.Cards2 == "" || closed : !closed)
					continue;
				if (count-- <= 0)
					break;
				s.Append("<match match_id=\"" + m.Id + "\" player1_id=\"" + m.User1 + "\" player1_name=\"" + Attr(_accounts[m.User1].Name)
					+ "\" player1_score=\"" + m.Score1 + "\" player2_id=\"" + m.User2 + "\" player2_name=\"" + Attr(_accounts[m.User2].Name)
					+ "\" player2_score=\"" + m.Score2 + "\" player1_version=\"" + Attr(_accounts[m.User1].Version) + "\" player2_version=\"" + Attr(_accounts[m.User2].Version)
					+ "\" date=\"" + m.Date + "\"/>");
			}
			return Result(s + "</matches>");
		}

		// user_id (the opponent), match_id -> whether he is a bot, and then his cards in the match
		Reply CheckBot(Request r)
		{
			Account a = AccountById(r["user_id"]);
			if (a == null)
				return Error(-130);
			Match m = MatchById(r["match_id"]);
			string cards = a.Bot && m != null ? "<cards value=\"" + Attr(string.Join(";", MatchDeckCards(m, m.User1 == a.Id))) + "\"/>" : "";
			return Result("<bot value=\"" + (a.Bot ? "true" : "false") + "\"/>" + cards);
		}
	}
}
