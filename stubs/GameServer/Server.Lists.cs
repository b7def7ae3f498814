// Stand-in for the game's PHP server: the hall and player lists, favourites, notice, version alert, daily reward, black-card counter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		partial void ListRoutes(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes[kScripts + "hall.php"] = r => Players(r, Others(r).OrderByDescending(a => a.Online));
			routes[kScripts + "avatar_filter.php"] = r => Players(r, Others(r).Where(a => r["filter"] == "0" || a.Online == (r["filter"] == "1")));
			routes[kScripts + "avatar_search.php"] = r => Players(r, _accounts.Values.Where(a => a.Name.IndexOf(r["username"], StringComparison.OrdinalIgnoreCase) >= 0));
			routes[kScripts + "avatar_get_favourite.php"] = r => Players(r, Favourites(r).Select(id => AccountById(id.ToString())).Where(a => a != null));
			routes[kScripts + "avatar_get_favourite_by_id.php"] = r => Result("<players count=\"" + Favourites(r).Count(id => id.ToString() == r["avatar_id"]) + "\"/>");
			routes[kScripts + "avatar_set_favourite.php"] = r => Favourite(r, true);
			routes[kScripts + "avatar_delete_favourite.php"] = r => Favourite(r, false);
			routes[kScripts + "notice.php"] = Notice;
			routes[kScripts + "alert_version_changed.php"] = VersionChanged;
			routes[kScripts + "daily_get.php"] = r => Daily(r, false);
			routes[kScripts + "daily_set.php"] = r => Daily(r, true);
			routes[kScripts + "fidelity_counter_get.php"] = r => Fidelity(r, a => a.Fidelity);
			routes[kScripts + "reward_fidelity.php"] = r => Fidelity(r, a => ++a.Fidelity);
			routes[kScripts + "fidelity_counter_reset.php"] = r => Fidelity(r, a => a.Fidelity = 0);
			routes[kScripts + "blackcard_counter_get.php"] = r => BlackCounter(r, a => a.BlackCounter);
			routes[kScripts + "blackcard_counter_add.php"] = r => BlackCounter(r, a => ++a.BlackCounter);
			routes[kScripts + "blackcard_counter_reset.php"] = r => BlackCounter(r, a => a.BlackCounter = 0);
			routes[kScripts + "blackcard_counter_update.php"] = BlackCardUsed;
		}

		// every player but the user
		IEnumerable<Account> Others(Request r)
		{
			Catalogue();
			return _accounts.Values.Where(a => a.Id.ToString() != r["user_id"]);
		}

		List<int> Favourites(Request r)
		{
			Account a = AccountById(r["user_id"]);
			return a == null ? new List<int>() : a.Favourites;
		}

		// <players> of <player ...> as Parse_CommandAvatars / Parse_CommandFilterAvatar read them; at most `count` when sent
		Reply Players(Request r, IEnumerable<Account> players)
		{
			int count;
			if (int.TryParse(r["count"], out count))
				players = players.Take(count);
			StringBuilder s = new StringBuilder("<players>");
			foreach (Account a in players)
				s.Append("<player player_id=\"" + a.Id + "\" player_name=\"" + Attr(a.Name) + "\" player_sex=\"" + a.Sex.ToLower()
					+ "\" player_exp=\"" + Power(a) + "\" player_avatar_hair=\"" + a.Hair + "\" player_avatar_face=\"" + a.Face
					+ "\" player_avatar_dressup=\"" + a.DressUp + "\" player_avatar_dressdown=\"" + a.DressDown + "\" player_avatar_gadget=\"" + a.Gadget
					+ "\" player_color=\"" + a.Color + "\" player_win=\"" + a.Win + "\" player_draw=\"" + a.Draw + "\" player_lose=\"" + a.Lose
					+ "\" player_game_version=\"" + Attr(a.Version) + "\" player_bot=\"" + (a.Bot ? "true" : "false")
					+ "\" player_online=\"" + (a.Online ? 1 : 0) + "\"/>");
			return Result(s + "</players>");
		}

		// user_id, id_favourite
		Reply Favourite(Request r, bool set)
		{
			Account a = AccountById(r["user_id"]);
			Account favourite = AccountById(r["id_favourite"]);
			if (a == null || favourite == null)
				return Error(-22);
			a.Favourites.Remove(favourite.Id);
			if (set)
				a.Favourites.Add(favourite.Id);
			return kOK;
		}

		// count -> the latest news of news.xml, one <notice> each
		Reply Notice(Request r)
		{
			List<string> news = new List<string>();
			Reply file = Resource("news.xml");
			if (file != null)
				news = XDocument.Parse(Encoding.UTF8.GetString(file.Body)).Root.Elements("new").Select(n => n.Attribute("text").Value).ToList();
			int count;
			if (!int.TryParse(r["count"], out count))
				count = news.Count;
			return Result(string.Concat(news.Take(count).Select(n => "<notice text=\"" + Attr(n) + "\"/>")));
		}

		// true once the game has a newer build than the first (systemMessage.xml <build>)
		Reply VersionChanged(Request r)
		{
			Reply file = Resource("systemMessage.xml");
			int build = file == null ? 1 : int.Parse(XDocument.Parse(Encoding.UTF8.GetString(file.Body)).Root.Element("build").Attribute("value").Value);
			return Result("<changed_version value=\"" + (build > 1 ? "true" : "false") + "\"/>");
		}

		// daily_get: user_id -> "date;counter"; daily_set: user_id, date, counter
		Reply Daily(Request r, bool set)
		{
			Account a = AccountById(r["user_id"]);
			if (a == null)
				return ";-1";
			if (set)
				a.Daily = r["date"] + ";" + r["counter"];
			return a.Daily;
		}

		Reply Fidelity(Request r, Func<Account, int> change)
		{
			Account a = AccountById(r["user_id"]);
			return a == null ? "-1" : change(a).ToString();
		}

		// the black-card counter: games played towards the next black card (full at BLACK_CARD_EVERY)
		Reply BlackCounter(Request r, Func<Account, int> change)
		{
			Account a = AccountById(r["user_id"]);
			return a == null ? "0" : change(a).ToString();
		}

		// ID = a black card's id -> one use less (feed-bread field), the uses left
		Reply BlackCardUsed(Request r)
		{
			Account a = Owner(r["ID"]);
			if (a == null)
				return Error(-23);
			int i = a.Deck.FindIndex(c => Field(c, 1) == r["ID"]);
			int left = Math.Max(0, int.Parse(Field(a.Deck[i], 16)) - 1);
			a.Deck[i] = SetField(a.Deck[i], 16, left.ToString());
			return left.ToString();
		}
	}
}
