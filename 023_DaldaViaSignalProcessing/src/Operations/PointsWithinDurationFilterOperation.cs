/*
 * Keeps the left-side point signals whose event time falls inside at least one right-side
 * duration, with both bounds included, and preserves the order of the points.
 */
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
	public class PointsWithinDurationFilterOperation : BinaryOperation
	{
		public PointsWithinDurationFilterOperation(Priority priority, CancellationToken cancellationToken)
			: base(priority, cancellationToken)
		{
		}

		public override SignalBase[] Perform()
		{
			var points = LeftSignals.Cast<PointSignal>();
			var durations = RightSignals.Cast<DurationSignal>();

			// Each point scans all durations, so the cost grows with points times durations; with
			// no durations, nothing is kept.
			var ret = points.Where(p => durations.Any(d => p.EventTime >= d.BeginTime && p.EventTime <= d.EndTime)).ToArray();

			return ret;
		}
	}
}
