/*
 * Base contract: a transform from one string sequence to another.
 */
using System.Collections.Generic;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public abstract class StringListProcessor
	{
		public abstract IEnumerable<string> Transform(IEnumerable<string> source);
	}
}
