/*
 * Duration signal for a wireless network, with ESSID, BSSID, type and security stored as strings.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class WifiAvailableSignal : DurationSignal
	{
		public WifiAvailableSignal(DateTime beginTime, DateTime endTime, string essid, string bssid, string type, string security) : base(beginTime, endTime)
		{
			this.Essid = essid;
			this.Bssid = bssid;
			this.Type = type;
			this.Security = security;
		}

		public string Essid { get; private set; }

		public string Bssid { get; private set; }

		public string Type { get; private set; }

		public string Security { get; private set; }

		/// <summary>
		/// Rebuilds the signal with all four strings on the new span, so the copy is a
		/// WifiAvailableSignal and not the base type.
		/// </summary>
		public override DurationSignal CloneForDuration(DateTime newBeginTime, DateTime newEndTime)
		{
			return new WifiAvailableSignal(newBeginTime, newEndTime, this.Essid, this.Bssid, this.Type, this.Security);
		}
	}
}
