/*
 * Root of all signals: each reports a time extent, and EmptyArray is one shared zero-length array.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public abstract class SignalBase
	{
		static SignalBase()
		{
			SignalBase.EmptyArray = new SignalBase[0];
		}

		public static SignalBase[] EmptyArray { get; private set; }

		public abstract DateTime MinExtent { get; }

		public abstract DateTime MaxExtent { get; }
	}
}
