// Stand-in for the game's PHP server: the bazar (catalogue with prices from _bazar.txt, buying a card, a pack of cards by type, a card's price).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		partial void BazarRoutes(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes[kScripts + "bazar_get_cards.php"] = BazarCards;
			routes[kScripts + "bazar_buy_card.php"] = BuyCard;
			routes[kScripts + "deck_bazar.php"] = BuyPack;
			routes[kScripts + "bazar_price.php"] = r => Bazar().Where(b => Field(b[0], 3) == r["id_text"]).Select(b => b[1]).DefaultIfEmpty("-1").First();
		}

		// _bazar.txt: { card string, price, new, legend, discount } a line
		List<string[]> Bazar()
		{
			return Lines("_bazar.txt").Select(l => l.Split(';')).Select(f =>
				new[] { f[0].StartsWith("@") ? f[0] : Catalogue().FirstOrDefault(c => Field(c, 1) == f[0]), f[1], f[2], f[3], f[4] })
				.Where(b => b[0] != null).ToList();
		}

		Reply BazarCards(Request r)
		{
			StringBuilder s = new StringBuilder("<cards>");
			foreach (string[] b in Bazar())
				s.Append("<card data=\"" + Attr(b[0]) + "\" price=\"" + b[1] + "\" new=\"" + b[2] + "\" legend=\"" + b[3] + "\" file=\"" + Attr(Field(b[0], 5))
					+ "\" incompatible=\"false\" discount=\"" + b[4] + "\"/>");
			return Result(s + "</cards>");
		}

		// version, user_id, id_card, exp -> the catalogue's card, with that exp, joins the deck (the coins go by remove_coins.php)
		Reply BuyCard(Request r)
		{
			Account a = AccountById(r["user_id"]);
			string card = Catalogue().FirstOrDefault(c => Field(c, 1) == r["id_card"]);
			if (a == null || card == null)
				return Error(-23);
			GiveCard(a, SetField(card, 9, r["exp"] == "" ? Field(card, 9) : r["exp"]));
			return kOK;
		}

		// type (a card type, else a pack: any card), user_id, count -> that many cards join the deck
		Reply BuyPack(Request r)
		{
			Account a = AccountById(r["user_id"]);
			int count;
			if (a == null || !int.TryParse(r["count"], out count))
				return Error(-23);
			Func<string, bool> kind = c => Field(c, 4) == r["type"];
			if (!Catalogue().Any(kind))
				kind = c => true;
			StringBuilder s = new StringBuilder();
			for (int i = 0; i < count; i++)
				s.Append("<card value=\"" + Attr(GiveCard(a, RandomCard(kind))) + "\"/>");
			return Result(s.ToString());
		}
	}
}
