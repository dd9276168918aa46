/*
 * Tells the signal tracker module of the desktop UI, over its named pipe, that the tracker process
 * started, shuts down or was paused. When the UI is not running the notice is logged and dropped.
 */
using System;
using System.ServiceModel;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Modules.SignalTracker;

namespace DaldaVia.SignalTracker.UI
{
    public static class SignalTrackerUIClient
    {
        public static void OnStartup()
        {
            Notify(ui => ui.OnStartup());
        }

        public static void OnShutdown()
        {
            Notify(ui => ui.OnShutdown());
        }

        public static void OnPause()
        {
            Notify(ui => ui.OnPause());
        }

        private static void Notify(Action<ISignalTrackerUI> notice)
        {
            try
            {
                using (var factory = new ChannelFactory<ISignalTrackerUI>(new NetNamedPipeBinding(), new EndpointAddress(IdentifierHelper.CreatePipeName("UI.Modules.SignalTracker", true))))
                {
                    notice(factory.CreateChannel());
                    factory.Close();
                }
            }
            catch (Exception exc)
            {
                Logger.Write(LogLevel.Debug, exc, "Signal tracker UI not reached.");
            }
        }
    }
}
