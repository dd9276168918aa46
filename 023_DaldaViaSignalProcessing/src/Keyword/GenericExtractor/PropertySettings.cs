/*
 * Chains string-list processors so that each one's output feeds the next and the last output is
 * returned; with an empty Processors array the source comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
	public class PropertySettings : StringListProcessor
	{
		public String Name { get; set; }

		public StringListProcessor[] Processors { get; set; }

		public override IEnumerable<string> Transform(IEnumerable<string> source)
		{
			var currentSource = source;

			// Order matters: for example, splitting before stop-word removal filters single words
			// instead of whole strings.
			foreach (var slp in Processors)
			{
				currentSource = slp.Transform(currentSource);
			}

			return currentSource;
		}
	}
}
