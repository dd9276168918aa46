/*
 * Signal at a single instant: MinExtent and MaxExtent both return EventTime, so its extent has
 * zero length.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class PointSignal : SignalBase
	{
		public PointSignal(DateTime eventTime)
		{
			this.EventTime = eventTime;
		}

		public DateTime EventTime { get; private set; }

		public override DateTime MinExtent
		{
			get
			{
				return this.EventTime;
			}
		}

		public override DateTime MaxExtent
		{
			get
			{
				return this.EventTime;
			}
		}
	}
}
