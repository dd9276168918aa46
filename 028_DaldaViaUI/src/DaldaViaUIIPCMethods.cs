/*
 * Remote object served on the IPC channel App registers as a singleton; another process calls
 * BringToFront to restore and activate the main window. The work is queued on the application's
 * dispatcher, since remoting calls do not run on the UI thread.
 */
using System.Windows;
using System.Windows.Threading;

namespace DaldaVia.UI
{
    /// <summary>
    /// Methods for IPC Services.
    /// </summary>
    public class DaldaViaUIIPCMethods : System.MarshalByRefObject
    {
        /// <summary>
        /// Bring the Main Window to the front.
        /// </summary>
        public void BringToFront()
        {
            Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                if (Application.Current.MainWindow != null)
                {
                    if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Normal;
                    }

                    Application.Current.MainWindow.Activate();
                }
            }));
        }
    }
}
