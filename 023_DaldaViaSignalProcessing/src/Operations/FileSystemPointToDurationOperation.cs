/*
 * Pairs file-system point signals with the duration signals that contain them, using a sweep over
 * time-sorted events. Two setter callbacks store each input, and whichever arrives second triggers
 * the sweep. An Interlocked flag makes the sweep run at most once. Each file event emits one
 * DurationFileSignal for every duration open at its timestamp, carrying that duration's bounds and
 * the file path, and the result array is passed to Target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
	/// <summary>
	/// Transfer duration signal info to points:
	/// In this sample a DurationSignals means "Valid Position Tracking Set" and the point signals
	/// are FileSystem Signals that have to be transfered into a duration.
	/// </summary>
	public class FileSystemPointToDurationOperation : SignalProcessingOperation
	{
		public FileSystemPointToDurationOperation(Priority priority, System.Threading.CancellationToken cancellationToken)
			: base(priority, cancellationToken)
		{

		}

		public FileSystemSignal[] FileSystemSignals { get; private set; }

		public DurationSignal[] DurationSignals { get; private set; }

		/// <summary>
		/// This flag is 0 until the sweep is claimed and 1 after that. It is never reset, so an
		/// instance processes one pair of inputs.
		/// </summary>
		private int performStarted;

		public void SetFileSystemSignalsReady(ProcessingOperation source, SignalBase[] signals)
		{
			FileSystemSignals = signals.Cast<FileSystemSignal>().ToArray();
			CheckPerform();
		}
		public void SetDurationSignalsReady(ProcessingOperation source, SignalBase[] signals)
		{
			DurationSignals = signals.Cast<DurationSignal>().ToArray();
			CheckPerform();
		}

		/// <summary>
		/// Sweep record: file events carry FilePath, while begin and end events carry their source
		/// duration.
		/// </summary>
		private struct Event
		{
			public enum EventType
			{
				BEGIN,
				EVENT,
				END
			}
			public EventType Type;
			public DateTime Timestamp;
			public String FilePath;
			public DurationSignal SourceSignal;

			public Event(EventType type, DateTime timeStamp, String filePath, DurationSignal sourceSignal)
			{
				this.Type = type;
				this.Timestamp = timeStamp;
				this.FilePath = filePath;
				this.SourceSignal = sourceSignal;
			}

		}

		private void CheckPerform()
		{
			// CompareExchange lets only one caller that sees both inputs continue, even if both
			// setters call this method.
			if (FileSystemSignals != null && DurationSignals != null && System.Threading.Interlocked.CompareExchange(ref performStarted, 1, 0) == 0)
			{
				// If cancellation has been requested, the flag stays set and Target is never
				// called.
				if(!CancellationToken.IsCancellationRequested)
				{ 

				// Each duration adds a BEGIN and an END event, and each file adds one EVENT: for
				// example, 3 files and 2 durations give 7 events.
				var events = new Event[FileSystemSignals.Length + DurationSignals.Length * 2];
				int j = 0;
				foreach (var s in FileSystemSignals)
				{
					events[j] = new Event(Event.EventType.EVENT, s.EventTime, s.FilePath, null);
					j++;
				}
				foreach (var s in DurationSignals)
				{
					events[j] = new Event(Event.EventType.BEGIN, s.BeginTime, null, s);
					j++;
					events[j] = new Event(Event.EventType.END, s.EndTime, null, s);
					j++;
				}

				// Equal timestamps are ordered by enum value (BEGIN, EVENT, END), so a file
				// exactly at a duration's begin or end still counts as inside it.
				var sortedEvents = events.OrderBy(s => s.Timestamp).ThenBy(s => s.Type).ToArray();

				var currentDurationSignals = new HashSet<DurationSignal>();
				var result = new List<DurationFileSignal>();
				foreach (var e in sortedEvents)
				{
					switch (e.Type)
					{
						case Event.EventType.BEGIN:
							currentDurationSignals.Add(e.SourceSignal);
							break;
						case Event.EventType.EVENT:
							// A file inside two overlapping durations yields two results, and a
							// file outside every duration yields none.
							foreach (var ds in currentDurationSignals)
							{
								result.Add(new DurationFileSignal(ds.BeginTime, ds.EndTime, e.FilePath));
							}
							break;
						case Event.EventType.END:
							currentDurationSignals.Remove(e.SourceSignal);
							break;
						default:
							break;
					}
				}
				Target(this, result.ToArray());
			}
			}
		}
	}
}
