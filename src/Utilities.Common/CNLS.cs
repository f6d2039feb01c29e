/*
 * Looks up user-visible messages by key in an embedded key=value text resource, which is parsed
 * once, on first use, into a static dictionary. One overload strips a trailing ": %n" detail,
 * while the other substitutes arguments for %n and {n} markers. An unknown key comes back as the
 * key itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace IBM.Data.Tools.Utilities.Common
{
    /// <summary>
    /// The user-visible messages, read from the Strings.txt resource.
    /// </summary>
    public static class CNLS
    {
        private static Dictionary<string, string> m_strings;

        /// <summary>
        /// The message; loaded without arguments, it leaves out the detail that ends it (": %1").
        /// </summary>
        public static string loadString(string key)
        {
            return Regex.Replace(Lookup(key), @":\s*%\d+$", "");
        }

        private static string Lookup(string key)
        {
            if (m_strings == null)
            {
                Dictionary<string, string> strings = new Dictionary<string, string>();
                using (StreamReader reader = new StreamReader(typeof(CNLS).Assembly.GetManifestResourceStream("Strings.txt")))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int eq = line.IndexOf('=');
                        // Lines starting with # are skipped, as are lines with no '=' or a leading
                        // one; the value keeps everything after the first '=', and a repeated key
                        // keeps its last value.
                        if (!line.StartsWith("#") && eq > 0)
                            strings[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
                m_strings = strings;
            }
            string text;
            return m_strings.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// The message with %1, %2 ... (or {0}, {1} ...) replaced by the arguments.
        /// </summary>
        public static string loadString(string key, object[] args)
        {
            string text = Lookup(key);
            // Going from the last argument down keeps "%1" from eating the start of "%10": with
            // ten arguments, "%10" is replaced at i = 9 before i = 0 handles "%1".
            for (int i = args.Length - 1; i >= 0; i--)
            {
                string arg = Convert.ToString(args[i]);
                text = text.Replace("%" + (i + 1), arg).Replace("{" + i + "}", arg);
            }
            return text;
        }
    }
}
