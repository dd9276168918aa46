/*
 * Filters out words that appear in StopWords or are shorter than MinimumLength, which defaults to
 * 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class StopWorder : StringListProcessor
	{
		public IEnumerable<String> StopWords { get; set; }

		public int MinimumLength { get; set; }

		public StopWorder()
		{
			StopWords = new List<string>();
			MinimumLength = 3;
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			// The set is rebuilt on every call, so changes to StopWords apply from the next
			// Transform on. Matching uses the default string comparer, so it is exact and
			// case-sensitive.
			var stopSet = new HashSet<string>();
			StopWords.ToList().ForEach(s => stopSet.Add(s));
			// With the defaults, "to" (length 2) is removed, while "the" is kept unless it is
			// listed.
			return source.Where(s => !stopSet.Contains(s) && !(s.Length < MinimumLength));
		}
	}
}
