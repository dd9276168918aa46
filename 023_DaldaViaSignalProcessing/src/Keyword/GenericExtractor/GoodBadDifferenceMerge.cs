/*
 * Gathers the keywords of every field named in Good into one set and those of every field named in
 * Bad into another, then returns the good keywords that are not among the bad.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
    public class GoodBadDifferenceMerge : FieldCombiner
    {
        public GoodBadDifferenceMerge()
        {
            Good = new List<string>();
            Bad = new List<string>();
        }

        public List<string> Good { get; set; }

        public List<string> Bad { get; set; }

        public override IEnumerable<string> Combine(Dictionary<string, IEnumerable<string>> keywordsPerField)
        {
            var goodKeywords = new HashSet<string>();
            // Every listed name must be a key of keywordsPerField. The first missing name, with
            // Good checked before Bad, throws ArgumentOutOfRangeException and no result is
            // returned.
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

            // Removal is exact and case-sensitive: good {"Net","net","api"} minus bad {"net"}
            // leaves {"Net","api"}. The order of the returned set is unspecified.
            goodKeywords.RemoveWhere(s => badKeywords.Contains(s));

            return goodKeywords;
        }
    }
}
