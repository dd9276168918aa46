/*
 * Produces a single duration signal that spans DateTime.MinValue to DateTime.MaxValue and delivers
 * it to Target on a background task, after which the manager is told that the operation finished.
 * Several instances can be merged into one. The merged operation takes the highest priority among
 * them, and its Target forwards the same result to every original target.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
using System.Linq;

namespace DaldaVia.SignalProcessing.Operations
{
	public class AnyTimeOperation : SynchronousSignalProcessingOperation
	{
		/// <summary>
		/// One shared array is returned to every caller, so all receivers get the same instance.
		/// </summary>
		static readonly SignalBase[] AnyTime = new SignalBase[] { new DurationSignal(DateTime.MinValue, DateTime.MaxValue) };

		public AnyTimeOperation(Priority priority, CancellationToken cancellationToken)
			: base(priority, cancellationToken)
		{
		}

		public override void DispatchAsynchronousWork(ProcessingManager manager)
		{
			Task.Factory.StartNew(() =>
				{
					// Target runs before FinishOperation, so the result is delivered before the
					// manager sees completion.
					Target(this, Perform());
					manager.FinishOperation(this);
				}
				, CancellationToken).DebugWriteExceptions();
		}

		public override SignalBase[] Perform()
		{
			return AnyTime;
		}

		public override ProcessingOperation[] MergeOperations(ProcessingOperation[] toMerge, ProcessingManager manager)
		{
			// The cast throws if toMerge holds any other operation type.
			var operations = toMerge.Cast<AnyTimeOperation>().ToArray();

			var priority = operations.Max(o => o.Priority);
			var tokens = operations.Select(o => o.CancellationToken).Distinct().ToArray();
			// If all merged operations share one token, that token is kept; otherwise the token of
			// a new source is used, so the merged operation is not tied to any original token.
			var token = (tokens.Length == 1) ? tokens.Single() : new CancellationTokenSource().Token;

			var ret = new AnyTimeOperation(priority, token);
			ret.Target = (o, signals) =>
			{
				operations.ToList().ForEach(op => op.Target(o, signals));
			};
			return new AnyTimeOperation[] { ret };
		}
	}
}
