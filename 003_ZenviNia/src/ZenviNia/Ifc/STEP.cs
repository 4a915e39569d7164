/*
 * Formats values for, and reads them back from, the text of an entity's attribute list in ISO
 * 10303-21 form. The *ToString and Encode methods produce one field each. StripField walks the
 * list with a pos cursor, and every Strip* call moves that cursor on, so fields must be read in
 * the order they appear. The Parse* helpers turn the text of one field into a value, and SplitList
 * runs StripField again over the inside of a nested list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZenviNia.STEP
{
	// Ordered and unordered aggregates of ISO 10303-21 attributes.
	[Serializable]
	public class LIST<T> : List<T>
	{
		public LIST() { }
		public LIST(IEnumerable<T> items) : base(items) { }
	}
	[Serializable]
	public class SET<T> : List<T>
	{
		public SET() { }
		public SET(IEnumerable<T> items) : base(items) { }
	}

	// Reads and writes the fields of one entity's attribute list "(a,b,(c,d),...)".
	// pos is the index of the next field; len is the end of the text.
	public static class ParserSTEP
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// A REAL needs a decimal point, so one is added before any exponent: 2 gives "2." and
		/// 1E-05 gives "1.E-05".
		/// </summary>
		public static string DoubleToString(double d)
		{
			string s = d.ToString("R", inv);
			if (s.Contains("E"))
			{
				int e = s.IndexOf('E');
				string m = s.Substring(0, e);
				return (m.Contains(".") ? m : m + ".") + s.Substring(e);
			}
			return s.Contains(".") ? s : s + ".";
		}
		public static string DoubleOptionalToString(double d) { return double.IsNaN(d) ? "$" : DoubleToString(d); }
		public static string BoolToString(bool b) { return b ? ".T." : ".F."; }
		public static string LinkToString(int id) { return id > 0 ? "#" + id.ToString() : "$"; }

		// Quotes a string: quote and backslash doubled, characters beyond ASCII as \X2\hhhh\X0\.
		public static string Encode(string s)
		{
			if (s == null) return "$";
			StringBuilder sb = new StringBuilder("'");
			foreach (char c in s)
			{
				// A character is encoded as its 4-digit UTF-16 code, so 'é' gives \X2\00E9\X0\ and
				// each half of a surrogate pair is encoded separately.
				if (c == '\'') sb.Append("''");
				else if (c == '\\') sb.Append("\\\\");
				else if (c < 32 || c > 126) sb.Append("\\X2\\").Append(((int)c).ToString("X4")).Append("\\X0\\");
				else sb.Append(c);
			}
			return sb.Append('\'').ToString();
		}
		public static string Decode(string field)
		{
			// The first and last characters are taken to be the enclosing quotes and are dropped
			// unchecked.
			if (field == "$" || field == "*" || field.Length < 2) return null;
			string s = field.Substring(1, field.Length - 2);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\'' && i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i++; }
				else if (c == '\\' && i + 1 < s.Length && s[i + 1] == '\\') { sb.Append('\\'); i++; }
				else if (c == '\\' && string.CompareOrdinal(s, i, "\\X2\\", 0, 4) == 0)
				{
					i += 4;
					// Reads 4-digit hex codes until \X0\; the added 3 and the loop's increment
					// then step past that 4-character terminator.
					while (i + 4 <= s.Length && string.CompareOrdinal(s, i, "\\X0\\", 0, 4) != 0)
					{
						sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16));
						i += 4;
					}
					i += 3;
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}

		// Returns the next field as text (a nested list keeps its parentheses) and moves pos past it
		// and its comma.
		public static string StripField(string s, ref int pos, int len)
		{
			while (pos < len && (s[pos] == ' ' || s[pos] == ',' || s[pos] == '\r' || s[pos] == '\n' || s[pos] == '\t')) pos++;
			// Leading spaces, commas and line breaks were skipped above, so start points at the
			// field itself.
			int start = pos, depth = 0;
			bool quoted = false;
			for (; pos < len; pos++)
			{
				char c = s[pos];
				if (quoted)
				{
					if (c == '\'')
					{
						// A doubled quote inside a string is an escaped quote, so the string stays
						// open.
						if (pos + 1 < len && s[pos + 1] == '\'') pos++;
						else quoted = false;
					}
				}
				else if (c == '\'') quoted = true;
				else if (c == '(') depth++;
				else if (c == ')') { if (depth == 0) break; depth--; }
				else if (c == ',' && depth == 0) break;
			}
			string field = s.Substring(start, pos - start).Trim();
			if (pos < len && s[pos] == ',') pos++;
			return field;
		}
		public static int ParseLink(string field)
		{
			field = field.Trim();
			// "$" and "*" give 0, the same value LinkToString writes as "$"; text after '#' that
			// is not an integer throws.
			return field.StartsWith("#") ? int.Parse(field.Substring(1), inv) : 0;
		}
		public static int StripLink(string s, ref int pos, int len) { return ParseLink(StripField(s, ref pos, len)); }
		public static double ParseDouble(string field)
		{
			field = field.Trim();
			int p = field.IndexOf('(');
			// A typed value such as IFCLENGTHMEASURE(2.5) is cut down to 2.5 by dropping
			// everything up to '(' and the final character.
			if (p > 0) field = field.Substring(p + 1, field.Length - p - 2);
			// Unset values give NaN, which DoubleOptionalToString writes back as "$".
			if (field == "$" || field == "*" || field.Length == 0) return double.NaN;
			return double.Parse(field, NumberStyles.Float, inv);
		}
		public static double StripDouble(string s, ref int pos, int len) { return ParseDouble(StripField(s, ref pos, len)); }
		/// <summary>
		/// Only .T. counts as true; .F., .U. and "$" all give false.
		/// </summary>
		public static bool ParseBool(string field) { return field.Contains(".T."); }
		public static bool StripBool(string s, ref int pos, int len) { return ParseBool(StripField(s, ref pos, len)); }
		// Splits "(a,b,c)" into its fields; "$" gives an empty list.
		public static List<string> SplitList(string field)
		{
			List<string> result = new List<string>();
			field = field.Trim();
			if (!field.StartsWith("(")) return result;
			string inner = field.Substring(1, field.Length - 2);
			int pos = 0;
			while (pos < inner.Length)
			{
				string f = StripField(inner, ref pos, inner.Length);
				// Empty fields are dropped, so "()" gives an empty list.
				if (f.Length > 0) result.Add(f);
			}
			return result;
		}
		public static List<int> StripListLink(string s, ref int pos, int len) { return SplitList(StripField(s, ref pos, len)).ConvertAll(ParseLink); }
		public static List<double> StripListDouble(string s, ref int pos, int len) { return SplitList(StripField(s, ref pos, len)).ConvertAll(ParseDouble); }
	}
}
