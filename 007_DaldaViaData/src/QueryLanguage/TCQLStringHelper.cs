using System;
using System.Collections.Generic;
using System.Text;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// Helper class for converting between TCQL text and TCQL strings.
    /// </summary>
    public class TCQLStringHelper
    {

        /// <summary>
        /// Order matters only in that the first matching key wins; each key appears once.
        /// </summary>
        static readonly List<KeyValuePair<char, String>> Replacements = CreateReplacements();

        static List<KeyValuePair<char, string>> CreateReplacements()
        {
            return new List<KeyValuePair<char, string>>
                       {
                           new KeyValuePair<char, string>('\n', @"\n"),
                           new KeyValuePair<char, string>('\r', @"\r"),
                           new KeyValuePair<char, string>('\t', @"\t"),
                           new KeyValuePair<char, string>('\b', @"\b"),
                           new KeyValuePair<char, string>('\f', @"\f"),
                           new KeyValuePair<char, string>('\"', "\\\""),
                           new KeyValuePair<char, string>('\'', @"\'"),
                           new KeyValuePair<char, string>('/', @"/"),
                           new KeyValuePair<char, string>('\\', @"\\"),
                       };
        }

        /// <summary>
        /// Returns a copy of this string with all reserved characters escaped (and some chars just replaced whith their correct replacement.
        /// </summary>
        /// <param name="original">The string to escape</param>
        /// <returns>A copy of the string with escaped reserved characters, and special chars replaced.</returns>
        public static string EscapeString(string original)
        {
            // A null original throws here; an empty one returns an empty string.
            var escaped = new StringBuilder(original.Length);

            foreach (char c in original)
            {
                string replacement;

                if (TryGetReplacement(c, out replacement))
                {
                    escaped.Append(replacement);
                }
                else
                {
                    if (c > 0xFF)
                    {
                        escaped.Append(@"\u");
                        int i = c;
                        escaped.Append(i.ToString("X4"));
                        continue;
                    }
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }

        static bool TryGetReplacement(char c, out string replacement)
        {
            foreach (var replacementInfo in Replacements)
            {
                if (replacementInfo.Key == c)
                {
                    replacement = replacementInfo.Value;
                    return true;
                }
            }
            replacement = null;
            return false;
        }
    }
}
