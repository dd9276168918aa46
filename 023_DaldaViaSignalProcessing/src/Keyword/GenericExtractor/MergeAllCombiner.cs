/*
 * Concatenates every field's keyword list into one list, in the dictionary's enumeration order,
 * keeping duplicates; an empty dictionary yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class MergeAllCombiner : FieldCombiner
	{
		public override IEnumerable<string> Combine(Dictionary<string, IEnumerable<string>> keywordsPerField)
		{
			var ret = new List<string>();
			keywordsPerField.Values.ToList().ForEach(kwl => ret.AddRange(kwl));
			return ret;
		}
	}
}
