// Stands in for the "Arabic Support for Unity" plugin (ArabicSupport.ArabicFixer): shapes Arabic letters into presentation forms and orders the line for left-to-right display.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public static class ArabicFixer
	{
		// letter -> isolated, final, initial, medial (0: the letter has no such form)
		static readonly Dictionary<char, char[]> Forms = new Dictionary<char, char[]>();
		// alef kind -> lam-alef ligature isolated, final
		static readonly Dictionary<char, char[]> LamAlef = new Dictionary<char, char[]> {
			{ '\u0622', new[] { '\uFEF5', '\uFEF6' } }, { '\u0623', new[] { '\uFEF7', '\uFEF8' } },
			{ '\u0625', new[] { '\uFEF9', '\uFEFA' } }, { '\u0627', new[] { '\uFEFB', '\uFEFC' } },
		};
		const char Lam = '\u0644', Tatweel = '\u0640';

		static ArabicFixer()
		{
			// Arabic Presentation Forms-B, in Unicode order: letter and how many forms it has.
			string letters = "\u0621\u0622\u0623\u0624\u0625\u0626\u0627\u0628\u0629\u062A\u062B\u062C\u062D\u062E\u062F\u0630\u0631\u0632\u0633\u0634\u0635\u0636\u0637\u0638\u0639\u063A\u0641\u0642\u0643\u0644\u0645\u0646\u0647\u0648\u0649\u064A";
			string counts = "122224242444442222444444444444444224";
			char form = '\uFE80';
			for (int i = 0; i < letters.Length; i++) {
				int n = counts[i] - '0';
				char[] f = new char[4];
				for (int k = 0; k < n; k++) f[k] = form++;
				Forms[letters[i]] = f;
			}
			// Persian letters, Presentation Forms-A
			Forms['\u067E'] = new[] { '\uFB56', '\uFB57', '\uFB58', '\uFB59' };
			Forms['\u0686'] = new[] { '\uFB7A', '\uFB7B', '\uFB7C', '\uFB7D' };
			Forms['\u0698'] = new[] { '\uFB8A', '\uFB8B', '\0', '\0' };
			Forms['\u06A9'] = new[] { '\uFB8E', '\uFB8F', '\uFB90', '\uFB91' };
			Forms['\u06AF'] = new[] { '\uFB92', '\uFB93', '\uFB94', '\uFB95' };
			Forms['\u06CC'] = new[] { '\uFBFC', '\uFBFD', '\uFBFE', '\uFBFF' };
		}

		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(str)) return str;
			string[] lines = str.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				if (HasArabic(lines[i])) {
					bool cr = lines[i].EndsWith("\r");
					lines[i] = Reorder(Shape(cr ? lines[i].Substring(0, lines[i].Length - 1) : lines[i], showTashkeel, useHinduNumbers)) + (cr ? "\r" : "");
				}
			return string.Join("\n", lines);
		}

		static bool HasArabic(string s)
		{
			foreach (char c in s) if (c >= '\u0600' && c <= '\u06FF') return true;
			return false;
		}

		static bool IsTashkeel(char c) { return (c >= '\u064B' && c <= '\u065F') || c == '\u0670'; }

		static bool JoinsBefore(char c) { return c == Tatweel || (Forms.ContainsKey(c) && Forms[c][1] != 0); }

		static bool JoinsAfter(char c) { return c == Tatweel || (Forms.ContainsKey(c) && Forms[c][2] != 0); }

		static string Shape(string s, bool showTashkeel, bool useHinduNumbers)
		{
			List<char> chars = new List<char>();
			foreach (char c in s)
				if (showTashkeel || !IsTashkeel(c))
					chars.Add(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < chars.Count; i++) {
				char c = chars[i];
				if (!Forms.ContainsKey(c)) { sb.Append(c); continue; }
				int p = i - 1, n = i + 1;
				while (p >= 0 && IsTashkeel(chars[p])) p--;
				while (n < chars.Count && IsTashkeel(chars[n])) n++;
				bool before = p >= 0 && JoinsAfter(chars[p]) && Forms[c][1] != 0;
				if (c == Lam && n < chars.Count && LamAlef.ContainsKey(chars[n])) {
					sb.Append(LamAlef[chars[n]][before ? 1 : 0]);
					for (int k = i + 1; k < n; k++) sb.Append(chars[k]);
					i = n;
					continue;
				}
				bool after = n < chars.Count && JoinsBefore(chars[n]) && Forms[c][2] != 0;
				int form = before && after ? 3 : after ? 2 : before ? 1 : 0;
				sb.Append(Forms[c][form]);
			}
			return sb.ToString();
		}

		static bool IsArabicLetter(char c) { return (c >= '\u0600' && c <= '\u06FF' && !IsDigit(c)) || (c >= '\uFB50' && c <= '\uFEFF'); }

		static bool IsDigit(char c) { return (c >= '0' && c <= '9') || (c >= '\u0660' && c <= '\u0669'); }

		static bool IsLatin(char c) { return char.IsLetter(c) && !IsArabicLetter(c); }

		// Right-to-left line into display order: reversed (a letter keeps its marks after it), but a run of Latin words, or a number, keeps its own order
		// (digits after Latin text belong to it, as in the Unicode bidi rules).
		static string Reorder(string s)
		{
			List<string> units = new List<string>();
			bool afterLatin = false;
			int i = 0;
			while (i < s.Length) {
				char c = s[i];
				int j = i;
				if (IsLatin(c) || (IsDigit(c) && afterLatin)) {
					for (int k = i + 1; k < s.Length && !IsArabicLetter(s[k]); k++)
						if (IsLatin(s[k]) || IsDigit(s[k])) j = k;
					afterLatin = true;
				}
				else if (IsDigit(c)) {
					while (j + 1 < s.Length && (IsDigit(s[j + 1]) || (j + 2 < s.Length && ".,:/\u066B\u066C".IndexOf(s[j + 1]) >= 0 && IsDigit(s[j + 2]))))
						j++;
				}
				else {
					if (IsArabicLetter(c)) afterLatin = false;
					while (j + 1 < s.Length && IsTashkeel(s[j + 1])) j++;
					units.Add(Mirror(c) + s.Substring(i + 1, j - i));
					i = j + 1;
					continue;
				}
				units.Add(s.Substring(i, j - i + 1));
				i = j + 1;
			}
			units.Reverse();
			return string.Concat(units);
		}

		static char Mirror(char c)
		{
			switch (c) {
				case '(': return ')'; case ')': return '(';
				case '[': return ']'; case ']': return '[';
				case '{': return '}'; case '}': return '{';
				case '<': return '>'; case '>': return '<';
				default: return c;
			}
		}
	}
}
