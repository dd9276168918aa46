using System.Linq;
using System.Reactive.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
	/// <summary>
	/// Flattens duration signals.
	/// It aggregates multiple duration signals to a single duration signal list.
	/// </summary>
	public class DurationFlattenOperation : UnaryOperation
	{
		public DurationFlattenOperation(Priority priority, System.Threading.CancellationToken cancellationToken)
			: base(priority, cancellationToken)
		{

		}

		/// <summary>
		/// Perform Flatten Operation for signals
		/// </summary>
		/// <returns>SignalBase[]</returns>
		public override SignalBase[] Perform()
		{
			// Every source signal must be a DurationSignal, otherwise the cast throws.
			var multiDuration = new MultiDuration(SourceSignals.Cast<DurationSignal>().Select(s=>new Duration(s.BeginTime, s.EndTime)));
			// Flatten merges the durations into a single list, as the class summary states.
			multiDuration.Flatten();
			var ret = multiDuration.Durations.Select(d=>new DurationSignal(d.BeginTime,d.EndTime)).ToArray();
			return ret;
		}

	}
}
