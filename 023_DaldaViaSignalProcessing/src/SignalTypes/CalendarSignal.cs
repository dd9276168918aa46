/*
 * Duration signal holding a description, a location and an all-day flag. It does not override
 * CloneForDuration, so a clone is a plain DurationSignal without these.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class CalendarSignal : DurationSignal
	{
		public CalendarSignal(DateTime beginTime, DateTime endTime, string description, string location, bool allDayEvent) : base(beginTime, endTime)
		{
			this.Description = description;
			this.Location = location;
			this.AllDayEvent = allDayEvent;
		}

		public string Description { get; private set; }

		public string Location { get; private set; }

		public bool AllDayEvent { get; private set; }
	}
}
