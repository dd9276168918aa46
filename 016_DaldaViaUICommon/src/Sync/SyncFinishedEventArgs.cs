/*
 * Event data carrying a sync result; Successful is true only when that result equals
 * SyncResult.Success.
 */
using System;

namespace DaldaVia.UI.Common.Sync
{
	public class SyncFinishedEventArgs : EventArgs
	{
		public SyncFinishedEventArgs(SyncResult result)
		{
			this.Result = result;
		}

		public SyncResult Result { get; private set; }

		public bool Successful { get { return this.Result == SyncResult.Success; } }
	}
}
