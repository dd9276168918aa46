/*
 * Splits every input string on Separator and flattens the pieces into one sequence. Empty pieces
 * are kept: "a,,b" with ',' yields "a", "" and "b".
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
	public class StringSplitter : StringListProcessor
	{
		/// <summary>
		/// An unset Separator is '\0'.
		/// </summary>
		public char Separator { get; set; }

		public static IEnumerable<string> TransformStatic(IEnumerable<string> source, char seperator)
		{
			return source.SelectMany(s => s.Split(seperator));
		}

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			return TransformStatic(source, Separator);
		}
	}
}
