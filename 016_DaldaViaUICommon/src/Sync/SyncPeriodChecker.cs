/*
 * Periodically checks how long ago this device last synced, and raises a reminder on the UI
 * dispatcher when that sync is too old. Start must be called to begin. A one-shot timer fires
 * first after 40 seconds; the handler then runs Check and rearms itself every 20 minutes
 * (1,200,000 ms). Check raises SyncReminder only when the data connections are initialized and an
 * active sync client exists for the device.
 */
using System;
using System.Windows.Threading;
using System.Timers;
using DaldaVia.Data.Database;
using System.Threading;

namespace DaldaVia.UI.Common.Sync
{
	public class SyncPeriodChecker : IDisposable
	{
		System.Timers.Timer intervalTimer;
		public delegate void SyncOldReminder(object sender, bool toOld, DateTime lastSync, DateTime  warningTill);
		public event SyncOldReminder SyncReminder;
		Dispatcher dispatcher;

		public SyncPeriodChecker(Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
			intervalTimer = new System.Timers.Timer(40000);
			intervalTimer.Elapsed += IntervalTimerElapsed;
			intervalTimer.AutoReset = false;
		}
		
		public void Start()
		{
			intervalTimer.Enabled = true;
		}
		
		public void Check()
		{
			Guid deviceId = DaldaViaApplication.Current.ApplicationSettings.DeviceId;
			if (DataContextConnections.Default.Initialized)
			{
				SyncClient syncClient = DataContextConnections.Default.FullDataContext.DbClient.GetActiveSyncClient(deviceId);
				if (syncClient != null)
				{
					DateTime lastSync = syncClient.LastSuccessfulSync;
					DateTime today = DateTime.Now;
					// A sync older than 60 days reports toOld as true, with a deadline of lastSync
					// plus 60 days. A sync between 30 and 60 days old reports false, with lastSync
					// plus 30 days. For example, a last sync 45 days ago takes the second branch.
					if (today - new TimeSpan(60, 0, 0, 0) > lastSync)
					{
						if (SyncReminder != null)
						{
							// Elapsed fires on a pool thread, so Invoke runs the handler
							// synchronously on the dispatcher thread.
							dispatcher.Invoke(new Action(() => { SyncReminder(this, true, lastSync, lastSync + new TimeSpan(60, 0, 0, 0)); }));
						}
					}
					else if (today - new TimeSpan(30, 0, 0, 0) > lastSync)
					{
						if (SyncReminder != null)
						{
							dispatcher.Invoke(new Action(() => { SyncReminder(this, false, lastSync, lastSync + new TimeSpan(30, 0, 0, 0)); }));
						}
					}
				}
			}
		}


		private void IntervalTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			intervalTimer.Stop();
			intervalTimer.Enabled = false;
			Check();
			intervalTimer.Enabled = true;
			intervalTimer.Interval = 1000 * 60 * 20;
			intervalTimer.Start();
		}

		public void Dispose()
		{
			intervalTimer.Dispose();
			intervalTimer = null;
		}
	}
}
