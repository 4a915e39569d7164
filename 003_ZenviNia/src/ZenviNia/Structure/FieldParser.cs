using System;
using System.Collections.Generic;

namespace ZenviNia.Structure
{
    /// <summary>
    /// Reads the first field of a text record. Its first word is the keyword, optionally followed
    /// by a version after a dot and a tag after a colon, e.g. "LOAD_GRAVITY.3:{wind}"; words after
    /// the first are options, either flags ("NOCAP") or KEY=VALUE pairs ("IP=CENTROID").
    /// </summary>
    internal static class FieldParser
    {
        /// <summary>
        /// The first white-space separated word of the field.
        /// </summary>
        internal static string firstWord(string field)
        {
            if (field == null)
                return "";
            string[] words = field.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 0 ? words[0] : "";
        }

        internal static string GetKeyword(string field)
        {
            int version = 0;
            return GetKeyword(field, ref version);
        }

        /// <summary>
        /// The keyword without version and tag; version receives the number after the dot, or 0.
        /// </summary>
        internal static string GetKeyword(string field, ref int version)
        {
            string word = firstWord(field);
            int colon = word.IndexOf(':');
            if (colon >= 0)
                word = word.Substring(0, colon);
            int dot = word.IndexOf('.');
            version = 0;
            if (dot >= 0)
            {
                int.TryParse(word.Substring(dot + 1), out version);
                word = word.Substring(0, dot);
            }
            return word;
        }

        /// <summary>
        /// The tag after the colon of the keyword, without braces; empty when there is none.
        /// </summary>
        internal static string GetTag(string field)
        {
            string word = firstWord(field);
            int colon = word.IndexOf(':');
            if (colon < 0)
                return "";
            return word.Substring(colon + 1).Trim('{', '}');
        }

        /// <summary>
        /// The number of the object a record is linked to, given as its tag; 0 when the tag is not
        /// a number.
        /// </summary>
        internal static int getLinkedID(string field)
        {
            int id;
            return int.TryParse(GetTag(field), out id) ? id : 0;
        }

        /// <summary>
        /// The options of the field: everything after its first word.
        /// </summary>
        internal static string GetOptions(string field)
        {
            if (field == null)
                return "";
            string[] words = field.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 1 ? words[1].Trim() : "";
        }

        /// <summary>
        /// The value of option key (case ignored): the text after "=", "" for a flag, null when the
        /// option is absent.
        /// </summary>
        internal static string GetOptionValue(string options, string key)
        {
            if (string.IsNullOrEmpty(options))
                return null;
            foreach (string word in options.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = word.IndexOf('=');
                string name = eq >= 0 ? word.Substring(0, eq) : word;
                if (string.Compare(name, key, true) == 0)
                    return eq >= 0 ? word.Substring(eq + 1) : "";
            }
            return null;
        }

        /// <summary>
        /// The options with option key set to value, replacing an earlier value of key.
        /// </summary>
        internal static string SetOptionValue(string options, string key, string value)
        {
            List<string> words = new List<string>();
            if (!string.IsNullOrEmpty(options))
                foreach (string word in options.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = word.IndexOf('=');
                    if (string.Compare(eq >= 0 ? word.Substring(0, eq) : word, key, true) != 0)
                        words.Add(word);
                }
            words.Add(key + "=" + value);
            return string.Join(" ", words);
        }

        /// <summary>
        /// Reads an integer; on failure value keeps what it held and false is returned.
        /// </summary>
        internal static bool parseIntOld(string text, ref int value)
        {
            int result;
            if (!int.TryParse(text == null ? null : text.Trim(), out result))
                return false;
            value = result;
            return true;
        }
    }
}
