/*
 * Forwards a sync trigger to the signal tracker. If a tracker export is composed into this
 * process, it is called directly. Otherwise the same calls go over a named-pipe channel to a
 * separate process. In both paths ShowSyncDialog runs before ExecuteSync, each only when its flag
 * in the event args is set. If the remote path throws, the user gets a "not running" alert.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Interfaces;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.DefaultHandler
{
	public class DefaultTriggerSyncEventHandler
	{
		public static void Handler(TriggerSyncEventArgs args)
		{
			// Check if Signal Tracker is in same process
			var signalTrackerProcesses = CompositionCatalog.Current.GetExports<ISignalTrackerProcess>();

			// Only the first export is used when several are composed.
			if (signalTrackerProcesses.Count() > 0)
			{
				var signalTrackerProcess = signalTrackerProcesses.First().Value;

				if (args.ShowSyncDialog)
				{
					signalTrackerProcess.ShowSyncDialog();
				}

				if (args.TriggerSync)
				{
					signalTrackerProcess.ExecuteSync();
				}
			}
			else
			{
				var signalTrackerAvailable = false;

				try
				{
					// The pipe name is built from a fixed contract string by IdentifierHelper, so
					// it must match the name the tracker process listens on. The using block
					// disposes the factory even when a call throws.
					using (var factory = new ChannelFactory<ISignalTrackerProcess>(new NetNamedPipeBinding(), new EndpointAddress(IdentifierHelper.CreatePipeName("SignalTracker.UI.ISignalTrackerProcess", true))))
					{
						ISignalTrackerProcess proxy = factory.CreateChannel();

						if (args.ShowSyncDialog)
						{
							proxy.ShowSyncDialog();
						}

						if (args.TriggerSync)
						{
							proxy.ExecuteSync();
						}

						try
						{
							factory.Close();
						}
						finally
						{
							// The channel is closed in a finally, so this runs even when closing
							// the factory throws; a communication or timeout error on close also
							// sets the flag.
							try
							{
								((IClientChannel)proxy).Close();
							}
							catch (CommunicationException)
							{
								signalTrackerAvailable = true;
							}
							catch (TimeoutException)
							{
								signalTrackerAvailable = true;
							}
						}
					}
				}
				catch (Exception)
				{
					// Any exception from building the channel, from the calls or from closing ends
					// here, so a missing pipe listener also leads to the alert.
					signalTrackerAvailable = true;
				}

				if (signalTrackerAvailable)
				{
					RadWindow.Alert(new DialogParameters { Header = Resources.App_SignalTrackerNotRunningTitle, Content = Resources.App_SignalTrackerNotRunningDescription });
				}
			}
		}
	}
}
