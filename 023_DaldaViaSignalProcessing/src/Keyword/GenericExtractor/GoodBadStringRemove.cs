using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
    /// <summary>
    /// Strips every bad keyword out of every good keyword as a substring and returns the distinct
    /// non-empty results.
    /// </summary>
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
            // Any field name that is not in the dictionary throws instead of being skipped.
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

            // One result is added per good/bad pair, and each removes only one bad string. With
            // good "foobar" and bad {"foo","bar"}, the result is {"bar","foo"}, not "". If the bad
            // set is empty, nothing at all is returned.
            foreach (var item in goodKeywords.Where(s => !string.IsNullOrEmpty(s)))
            {
                foreach (var remove in badKeywords.Where(s => !string.IsNullOrEmpty(s)))
                {
                    result.Add(item.Replace(remove, string.Empty));
                }
            }

            return result.Where(s => !string.IsNullOrEmpty(s));
        }
    }
}
