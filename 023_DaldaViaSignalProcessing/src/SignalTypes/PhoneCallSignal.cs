/*
 * Duration signal for a call, with direction, number, number type and remote party stored as plain
 * strings.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class PhoneCallSignal : DurationSignal
	{
		public PhoneCallSignal(DateTime beginTime, DateTime endTime, string direction, string phoneNumber, string numberType, string remoteParty) : base(beginTime, endTime)
		{
			this.Direction = direction;
			this.PhoneNumber = phoneNumber;
			this.NumberType = numberType;
			this.RemoteParty = remoteParty;
		}

		public string Direction { get; private set; }

		public string PhoneNumber { get; private set; }

		public string NumberType { get; private set; }

		public string RemoteParty { get; private set; }

		/// <summary>
		/// A clone keeps all four strings and changes only the begin and end times, so the copy
		/// stays a PhoneCallSignal.
		/// </summary>
		public override DurationSignal CloneForDuration(DateTime newBeginTime, DateTime newEndTime)
		{
			return new PhoneCallSignal(newBeginTime, newEndTime, this.Direction, this.PhoneNumber, this.NumberType, this.RemoteParty);
		}
	}
}
