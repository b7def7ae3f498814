// Stand-in for the game's PHP server: its database, in memory.
// Seeded from the data files of src/Assets/Resources: the card catalogue (_cards.txt), the hall's bot players (_bots.txt),
// the bazar's prices (_bazar.txt). Card strings are the game's own ("@id@g@nameTextId@type@...", see ANIMAL_CardProperties).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace GameServer
{
	public class Account
	{
		public int Id;
		public string Name, Password, SecretQuestion = "1", SecretAnswer = "", Version = "1";
		public string Sex = "M";	// M | F
		public int Hair, Face, DressUp, DressDown, Gadget, Color;
		public int Win, Draw, Lose, Coins, BlackCounter, Fidelity;
		public bool Bot;
		public DateTime Ping = DateTime.MinValue;
		public string Daily = ";-1";	// "date;counter" of the daily reward; counter < 0: start over
		public List<string> Deck = new List<string>();
		public List<int> Favourites = new List<int>();
		public List<int> NewCards = new List<int>();

		public bool Online { get { return Bot || (DateTime.UtcNow - Ping).TotalSeconds < 30; } }
	}

	public class Match
	{
		public int Id, User1, User2;
		public string Cards1 = "", Cards2 = "";	// "@id@id..." of each player's deck; Cards2 empty until accepted
		public string Score1 = "", Score2 = "";
		public bool Closed1, Closed2;
		public string Date = DateTime.UtcNow.ToString("yyyy-MM-dd");
	}

	public partial class Server
	{
		readonly Dictionary<int, Account> _accounts = new Dictionary<int, Account>();
		readonly List<Match> _matches = new List<Match>();
		List<string> _catalogue;	// the card catalogue, one card string a line
		int _nextAccount = 1, _nextMatch = 1, _nextCard = 100001;
		readonly Random _random = new Random(1);	// seeded, so runs repeat

		const string kOK = "<result><error id=\"0\"/></result>";
		static string Error(int id) { return "<result><error id=\"" + id + "\"/></result>"; }
		static string Result(string body) { return "<result><error id=\"0\"/>" + body + "</result>"; }
		static string Attr(object v) { return SecurityElement.Escape(v.ToString()); }

		// Lines of a data file, less blanks and '#' comments
		List<string> Lines(string name)
		{
			string path = Path.Combine(ResourcesPath, name);
			if (!File.Exists(path))
				return new List<string>();
			return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#').ToList();
		}

		List<string> Catalogue()
		{
			if (_catalogue == null)
			{
				_catalogue = Lines("_cards.txt");
				// bot players: name;sex(M|F);hair;face;dressup;dressdown;gadget;color;win;draw;lose
				foreach (string line in Lines("_bots.txt"))
				{
					string[] f = line.Split(';');
					Account bot = NewAccount(f[0], "", f[1]);
					bot.Bot = true;
					int[] n = f.Skip(2).Select(int.Parse).ToArray();
					bot.Hair = n[0]; bot.Face = n[1]; bot.DressUp = n[2]; bot.DressDown = n[3]; bot.Gadget = n[4]; bot.Color = n[5];
					bot.Win = n[6]; bot.Draw = n[7]; bot.Lose = n[8];
				}
			}
			return _catalogue;
		}

		// A new account: its starter deck is the catalogue's animal cards (male and female)
		Account NewAccount(string name, string password, string sex)
		{
			Account a = new Account { Id = _nextAccount++, Name = name, Password = password, Sex = sex };
			_accounts[a.Id] = a;
			foreach (string card in Catalogue().Where(c => Field(c, 2) == "m" || Field(c, 2) == "f"))
				GiveCard(a, card);
			a.NewCards.Clear();
			return a;
		}

		Account AccountById(string id)
		{
			Catalogue();
			int n;
			Account a;
			return int.TryParse(id, out n) && _accounts.TryGetValue(n, out a) ? a : null;
		}

		Account AccountByName(string name)
		{
			Catalogue();
			return _accounts.Values.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		// Field i of a card string ("@f1@f2...": 1 = id, 2 = g, 3 = name text, 4 = type, 9 = exp, 16 = feed bread/uses)
		static string Field(string card, int i)
		{
			string[] f = card.Split('@');
			return i < f.Length ? f[i] : "";
		}

		static string SetField(string card, int i, string value)
		{
			string[] f = card.Split('@');
			f[i] = value;
			return string.Join("@", f);
		}

		// A copy of a catalogue card, with a card id of its own, added to the account's deck
		string GiveCard(Account a, string card)
		{
			string mine = SetField(card, 1, (_nextCard++).ToString());
			a.Deck.Add(mine);
			a.NewCards.Add(_nextCard - 1);
			return mine;
		}

		// The deck's strength as the game reckons it (ANIMAL_Deck.ExpFromCardsPower): the mean exp of the 5 best animal cards
		static int Power(Account a)
		{
			return a.Deck.Where(c => Field(c, 2) == "m" || Field(c, 2) == "f").Select(c => int.Parse(Field(c, 9)))
				.OrderByDescending(e => e).Take(5).Sum() / 5;
		}

		string RandomCard(Func<string, bool> which)
		{
			List<string> cards = Catalogue().Where(which).ToList();
			return cards.Count == 0 ? null : cards[_random.Next(cards.Count)];
		}

		// The account whose deck holds the card
		Account Owner(string cardId)
		{
			Catalogue();
			return _accounts.Values.FirstOrDefault(a => a.Deck.Any(c => Field(c, 1) == cardId));
		}
	}
}
