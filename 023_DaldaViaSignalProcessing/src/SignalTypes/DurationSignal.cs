/*
 * Base for signals spanning BeginTime to EndTime, which double as its extents. Subclasses override
 * CloneForDuration to copy their own data onto a new span.
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class DurationSignal : SignalBase
	{
		public DurationSignal(DateTime beginTime, DateTime endTime)
		{
			this.BeginTime = beginTime;
			this.EndTime = endTime;
		}

		public DateTime BeginTime { get; private set; }

		public DateTime EndTime { get; private set; }

		public override DateTime MinExtent
		{
			get
			{
				return this.BeginTime;
			}
		}

		public override DateTime MaxExtent
		{
			get
			{
				return this.EndTime;
			}
		}

		public TimeSpan Duration
		{
			get
			{
				// Negative when EndTime precedes BeginTime, since the constructor does not order
				// the two times.
				return this.EndTime - this.BeginTime;
			}
		}

		public bool Intersects(MultiDuration duration)
		{
			// Inclusive at both ends: a signal from 10:00 to 11:00 intersects a duration that
			// starts at 11:00.
			return duration.Durations.Any((IDuration d) => this.EndTime >= d.BeginTime && this.BeginTime <= d.EndTime);
		}

		public virtual DurationSignal CloneForDuration(DateTime newBeginTime, DateTime newEndTime)
		{
			return new DurationSignal(newBeginTime, newEndTime);
		}
	}
}
