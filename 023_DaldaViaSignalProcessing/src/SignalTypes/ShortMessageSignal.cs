/*
 * Point-in-time message signal with direction, phone number, number type, remote party and subject
 * as given strings. Unlike PhoneCallSignal, it has a single EventTime and no span.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class ShortMessageSignal : PointSignal
	{
		public ShortMessageSignal(DateTime eventTime, string direction, string phoneNumber, string numberType, string remoteParty, string subject) : base(eventTime)
		{
			this.Direction = direction;
			this.PhoneNumber = phoneNumber;
			this.NumberType = numberType;
			this.RemoteParty = remoteParty;
			this.Subject = subject;
		}

		public string Direction { get; private set; }

		public string PhoneNumber { get; private set; }

		public string NumberType { get; private set; }

		public string RemoteParty { get; private set; }

		public string Subject { get; private set; }
	}
}
