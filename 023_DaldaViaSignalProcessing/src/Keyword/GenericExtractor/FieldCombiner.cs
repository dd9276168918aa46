/*
 * Abstract step that merges keyword sequences, keyed by field name, into one sequence.
 */
using System.Collections.Generic;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public abstract class FieldCombiner
	{
		public abstract IEnumerable<string> Combine(Dictionary<string, IEnumerable<string>> keywordsPerField);
	}
}
