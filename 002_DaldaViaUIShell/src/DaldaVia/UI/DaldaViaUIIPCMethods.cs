/*
 * Remotable object whose BringToFront queues work on the WPF dispatcher and returns at once. The
 * queued work restores a minimized main window and activates it, and does nothing when there is no
 * main window.
 */
using System.Windows;

namespace DaldaVia.UI
{
	public class DaldaViaUIIPCMethods : System.MarshalByRefObject
	{
		public void BringToFront()
		{
			Application.Current.Dispatcher.BeginInvoke
			(
				new System.Action(() => 
				{
					if (Application.Current.MainWindow != null)
					{
						if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
						{
							Application.Current.MainWindow.WindowState = WindowState.Normal;
						}
						Application.Current.MainWindow.Activate();
					}
				})
			);
		}
	}
}
