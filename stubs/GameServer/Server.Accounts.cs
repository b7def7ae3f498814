// Stand-in for the game's PHP server: accounts, avatars, rank, ping and coins.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GameServer
{
	public partial class Server
	{
		partial void AccountRoutes(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes[kScripts + "register.php"] = Register;
			routes[kScripts + "login.php"] = Login;
			routes[kScripts + "recover_password.php"] = RecoverPassword;
			routes[kScripts + "user_postdelete.php"] = DeleteAccount;
			routes[kScripts + "get_avatar.php"] = r => AvatarInfo(r, false);
			routes[kScripts + "get_user_info.php"] = r => AvatarInfo(r, true);
			routes[kScripts + "avatar_update.php"] = AvatarUpdate;
			routes[kScripts + "rank.php"] = Rank;
			routes[kScripts + "rank_update.php"] = r => kOK;
			routes[kScripts + "avatar_ping.php"] = Ping;
			routes[kScripts + "get_coins.php"] = r => Coins(r, 0);
			routes[kScripts + "add_coins.php"] = r => Coins(r, 1);
			routes[kScripts + "remove_coins.php"] = r => Coins(r, -1);
		}

		// username, password, secret_question, secret_answer, version -> -4 name taken, -5 bad password, -6 bad word
		Reply Register(Request r)
		{
			if (r["username"] == "" || AccountByName(r["username"]) != null)
				return Error(-4);
			if (!Regex.IsMatch(r["password"], "^[a-zA-Z0-9{}_|]+$"))	// what ANIMAL_FormRegister lets through
				return Error(-5);
			if (Lines("badwords.txt").Any(w => string.Equals(w, r["username"], StringComparison.OrdinalIgnoreCase)))
				return Error(-6);
			Account a = NewAccount(r["username"], r["password"], "M");
			a.SecretQuestion = r["secret_question"];
			a.SecretAnswer = r["secret_answer"];
			a.Version = r["version"];
			return kOK;
		}

		// username, password, version -> the player and his avatar; -1 unknown name or wrong password
		Reply Login(Request r)
		{
			Account a = AccountByName(r["username"]);
			if (a == null || a.Bot || a.Password != r["password"])
				return Error(-1);
			a.Version = r["version"];
			a.Ping = DateTime.UtcNow;
			return Result("<login><player id=\"" + a.Id + "\" name=\"" + Attr(a.Name) + "\"><avatar><face value=\"" + a.Face
				+ "\"/><body value=\"" + a.DressUp + "\"/><legs value=\"" + a.DressDown + "\"/><gadget value=\"" + a.Gadget
				+ "\"/></avatar></player></login>");
		}

		Reply RecoverPassword(Request r)
		{
			Account a = AccountByName(r["username"]);
			if (a == null || a.Bot)
				return Error(-12);
			return Result("<recover password=\"" + Attr(a.Password) + "\" secret_question=\"" + Attr(a.SecretQuestion)
				+ "\" secret_answer=\"" + Attr(a.SecretAnswer) + "\"/>");
		}

		Reply DeleteAccount(Request r)
		{
			Account a = AccountById(r["user_id"]);
			if (a == null)
				return Error(-22);
			_accounts.Remove(a.Id);
			_matches.RemoveAll(m => m.User1 == a.Id || m.User2 == a.Id);
			foreach (Account other in _accounts.Values)
				other.Favourites.Remove(a.Id);
			return kOK;
		}

		// get_avatar.php / get_user_info.php (+ the deck's power)
		Reply AvatarInfo(Request r, bool power)
		{
			Account a = AccountById(r["user_id"]);
			if (a == null)
				return Error(power ? -22 : -20);
			return Result("<avatar avatar_hair=\"" + a.Hair + "\" avatar_face=\"" + a.Face + "\" avatar_dressup=\"" + a.DressUp
				+ "\" avatar_dressdown=\"" + a.DressDown + "\" avatar_gadget=\"" + a.Gadget + "\" avatar_sex=\"" + a.Sex
				+ "\" avatar_win=\"" + a.Win + "\" avatar_lose=\"" + a.Lose + "\" avatar_draw=\"" + a.Draw + "\" avatar_color=\"" + a.Color
				+ (power ? "\" avatar_power=\"" + Power(a) : "") + "\" avatar_bot=\"" + (a.Bot ? "true" : "false")
				+ "\" avatar_version=\"" + Attr(a.Version) + "\"/>");
		}

		// params = "id;@hair@face@body@legs@gadget@M|F@color"
		Reply AvatarUpdate(Request r)
		{
			string[] p = r["params"].Split(';');
			Account a = AccountById(p[0]);
			string[] f = p.Length > 1 ? p[1].Split('@') : new string[0];
			if (a == null || f.Length != 8)
				return Error(-21);
			int[] n = f.Where((v, i) => i != 0 && i != 6).Select(int.Parse).ToArray();
			a.Hair = n[0]; a.Face = n[1]; a.DressUp = n[2]; a.DressDown = n[3]; a.Gadget = n[4]; a.Color = n[5];
			a.Sex = f[6] == "F" ? "F" : "M";
			return kOK;
		}

		// user_id, version, count -> the players with most wins, and the user's own place
		Reply Rank(Request r)
		{
			Account me = AccountById(r["user_id"]);
			int count;
			if (me == null || !int.TryParse(r["count"], out count))
				return Error(-200);
			List<Account> ranked = _accounts.Values.OrderByDescending(a => a.Win).ThenBy(a => a.Id).ToList();
			StringBuilder s = new StringBuilder("<players player_rank=\"" + (ranked.IndexOf(me) + 1) + "\" player_wins=\"" + me.Win + "\">");
			for (int i = 0; i < ranked.Count && i < count; i++)
				s.Append("<player player_name=\"" + Attr(ranked[i].Name) + "\" player_wins=\"" + ranked[i].Win + "\" player_rank=\"" + (i + 1)
					+ "\" player_user_id=\"" + ranked[i].Id + "\" player_version=\"" + Attr(ranked[i].Version) + "\"/>");
			return Result(s + "</players>");
		}

		Reply Ping(Request r)
		{
			Account a = AccountById(r["user_id"]);
			if (a == null)
				return Error(-20);
			a.Ping = DateTime.UtcNow;
			a.Version = r["version"];
			return kOK;
		}

		// get_coins / add_coins / remove_coins (user_id, coins) -> the balance, plain text
		Reply Coins(Request r, int sign)
		{
			Account a = AccountById(r["user_id"]);
			int coins = 0;
			if (a == null || (sign != 0 && !int.TryParse(r["coins"], out coins)))
				return new Reply { Status = 400, Body = Encoding.UTF8.GetBytes("no such user") };
			a.Coins += sign * coins;
			return a.Coins.ToString();
		}
	}
}
