/*
 * Unions point signals from all sources by grouping them by event time. At each time, a signal is
 * dropped if SignalsEqual reports it equal to one already kept. Signals at distinct times all pass
 * through, and the output follows the order in which each time first appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
	public class PointSignalUnionOperation<T> : UnionOperation where T : PointSignal
	{
		public PointSignalUnionOperation(Priority priority, CancellationToken cancellationToken, int sourcesCount, Func<T,T,bool> signalsEqual)
			: base(priority, cancellationToken, sourcesCount)
		{
			SignalsEqual = signalsEqual;
		}

		Func<T, T, bool> SignalsEqual { get; set; }

		public override SignalBase[] Perform()
		{
			var ret = new List<T>();

			var signals = SourcesSignals.SelectMany(s => s.Cast<T>())
				.GroupBy(s => s.EventTime); //split signals of all sources by event time

			foreach (var so in signals)
			{
				// A lone signal at its time needs no comparison.
				if (so.Count() == 1)
				{
					ret.Add(so.Single());
				}
				else
				{
					//combineable list in case not all in split have same data
					List<T> combineableList = new List<T>();
					foreach (var signal in so)
					{
						// For example, signals A, B and A' at one time, with A' equal to A, keep A
						// and B.
						if (!combineableList.Any(s => SignalsEqual(s, signal)))
						{
							combineableList.Add(signal);
						}
					}
					ret.AddRange(combineableList);
				}
			}
			return ret.ToArray();
		}
	}
}
