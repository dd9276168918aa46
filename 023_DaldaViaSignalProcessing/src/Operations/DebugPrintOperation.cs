/*
 * A pass-through operation that builds a text listing of its source signals and returns them
 * unchanged. The listing is built only when Day is unset or falls within the track request's
 * duration bounds. It can include request details and can order the signals by extent.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
	public class DebugPrintOperation : UnaryOperation
	{
		public DebugPrintOperation(Priority priority, CancellationToken cancellationToken, string name, bool sort, bool printRequestInfo, DateTime? day, ProcessingRequest request, SignalTrackRequest trackRequest)
			: base(priority, cancellationToken)
		{
			Name = name;
			Sort = sort;
			PrintRequestInfo = printRequestInfo;
			Day = day;
			Request = request;
			TrackRequest = trackRequest;
		}

		public string Name { get; set; }
		public bool Sort { get; set; }
		public bool PrintRequestInfo { get; set; }
		public DateTime? Day { get; set; }
		public SignalTrackRequest TrackRequest { get; set; }
		public ProcessingRequest Request { get; set; }

		public override SignalBase[] Perform()
		{
			// With Day null, the check short-circuits and TrackRequest is not read. Otherwise,
			// both bounds are inclusive: a Day equal to EarliestBegin passes.
			if (Day == null || (TrackRequest.Duration.EarliestBegin <= Day && TrackRequest.Duration.LatestEnd >= Day))
			{
				var buffer = new StringBuilder();

				buffer.AppendLine(String.Format("DebugPrint: {0}", Name ?? "(unknown)"));
				if (PrintRequestInfo)
				{
					// This branch reads both TrackRequest and Request, so both must be non-null
					// when PrintRequestInfo is set.
					buffer.AppendLine($"TrackRequest.Names: {string.Join(", ", TrackRequest.Names)}");
					buffer.AppendLine($"TrackRequest.Device: {TrackRequest.Device}");
					buffer.AppendLine($"TrackRequest.Duration: {TrackRequest.Duration.Print()}");
					buffer.AppendLine($"Request.AllDevices: {String.Join(", ", Request.AllDevices)}");
				}

				var signals = SourceSignals;
				if (Sort)
				{
					// Sorting produces a new array, so the array returned below keeps its original
					// order.
					signals = signals.OrderBy(s => s.MinExtent).ThenBy(s => s.MaxExtent).ToArray();
				}

				foreach (var s in signals)
				{
					// Each signal adds one line holding its min and max extent.
					buffer.AppendLine(MultiDuration.Print(s.MinExtent, s.MaxExtent));
				}
				buffer.AppendLine();
			}
			return SourceSignals;
		}
	}
}
