/*
 * Collects keywords from the Good fields and from the Bad fields, then deletes every occurrence of
 * each bad string inside each good keyword and returns the distinct non-empty remainders.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
    public class GoodBadStringRemove : FieldCombiner
    {
        public GoodBadStringRemove()
        {
            Good = new List<string>();
            Bad = new List<string>();
        }

        public List<string> Good { get; set; }

        public List<string> Bad { get; set; }

        public override IEnumerable<string> Combine(Dictionary<string, IEnumerable<string>> keywordsPerField)
        {
            var goodKeywords = new HashSet<string>();
            // A field name missing from keywordsPerField throws ArgumentOutOfRangeException before
            // any result is built.
            foreach (var fieldName in Good)
            {
                if (keywordsPerField.ContainsKey(fieldName))
                {
                    keywordsPerField[fieldName].ToList().ForEach(kw => goodKeywords.Add(kw));
                }
                else
                {
                    throw new ArgumentOutOfRangeException("field " + fieldName + " not known extractor");
                }
            }

            var badKeywords = new HashSet<string>();
            foreach (var fieldName in Bad)
            {
                if (keywordsPerField.ContainsKey(fieldName))
                {
                    keywordsPerField[fieldName].ToList().ForEach(kw => badKeywords.Add(kw));
                }
                else
                {
                    throw new ArgumentOutOfRangeException("field " + fieldName + " not known extractor");
                }
            }

            var result = new HashSet<string>();

            // Every bad string is removed from each good keyword in turn. With good "foobar" and bad
            // {"foo","bar"}, nothing is left; with no bad keywords, the good ones are returned.
            foreach (var item in goodKeywords.Where(s => !string.IsNullOrEmpty(s)))
            {
                var stripped = item;
                // Empty bad strings are skipped because string.Replace throws on an empty
                // oldValue. Removal follows the set's enumeration order, and that order can change
                // the outcome: with "b" removed first, "abc" becomes "ac", which "ac" then
                // removes; with "ac" first, the result stays "ac".
                foreach (var remove in badKeywords.Where(s => !string.IsNullOrEmpty(s)))
                {
                    stripped = stripped.Replace(remove, string.Empty);
                }
                // The set merges keywords that strip to the same text, such as "xfoo" and "foox"
                // with bad "x".
                result.Add(stripped);
            }

            // Drops keywords that the removals consumed entirely.
            return result.Where(s => !string.IsNullOrEmpty(s));
        }
    }
}
