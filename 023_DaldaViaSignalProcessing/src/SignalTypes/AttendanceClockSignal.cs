/*
 * Point-in-time signal carrying card ID, direction, cause and terminal as strings. All of them are
 * fixed at construction because their setters are private.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class AttendanceClockSignal : PointSignal
	{
		public AttendanceClockSignal(DateTime eventTime, string cardId, string direction, string cause, string terminal) : base(eventTime)
		{
			this.CardId = cardId;
			this.Direction = direction;
			this.Cause = cause;
			this.Terminal = terminal;
		}

		public string CardId { get; private set; }

		public string Direction { get; private set; }

		public string Cause { get; private set; }

		public string Terminal { get; private set; }
	}
}
