/*
 * Combines only the keyword lists of the fields named in Fields, in that list's order, so fields
 * left out are ignored and a name listed twice contributes its keywords twice.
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
	public class MergeCombiner : FieldCombiner
	{
		public List<string> Fields { get; private set; }

		public MergeCombiner()
		{
			Fields = new List<string>();
		}

		public override IEnumerable<string> Combine(Dictionary<string, IEnumerable<string>> keywordsPerField)
		{
			// SelectMany is lazy, so a name in Fields that is missing from the dictionary throws
			// KeyNotFoundException only when the result is enumerated.
			return Fields.SelectMany(f => keywordsPerField[f]);
		}
	}
}
