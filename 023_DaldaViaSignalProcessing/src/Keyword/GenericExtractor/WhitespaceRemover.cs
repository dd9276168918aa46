/*
 * Trims every string and removes those left empty, so "  ab " becomes "ab" and "   " disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class WhitespaceRemover : StringListProcessor
	{
		public static IEnumerable<string> TransformStatic(IEnumerable<string> source)
		{
			return from s in source.Select((string s) => s.Trim())
			where !string.IsNullOrEmpty(s)
			select s;
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			return WhitespaceRemover.TransformStatic(source);
		}
	}
}
