/*
 * Wraps the WPF splash screen so it can be closed once from any caller, or by Dispose or the
 * finalizer. Close checks for a screen, takes the lock and checks again. It then closes the screen
 * with the given fade time and drops the reference, so later calls do nothing.
 */
using System;
using System.Reflection;

namespace DaldaVia.Windows.Controls
{
    public class SplashScreen : IDisposable
    {
        private bool disposed;

        private object closeLock = new Object();

        private System.Windows.SplashScreen ActualSplashScreen { get; set; }

        public SplashScreen(Assembly resourceAssembly, string resourceName)
        {
            ActualSplashScreen = new System.Windows.SplashScreen(resourceAssembly, resourceName);
        }

        ~SplashScreen()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Show(bool autoClose, bool topMost)
        {
            // Must be called before Close or Dispose, because after either of them the inner
            // screen is null.
            ActualSplashScreen.Show(autoClose, topMost);
        }

        public void Close(TimeSpan timeSpan)
        {
            if (ActualSplashScreen != null)
            {
                lock (closeLock)
                {
                    if (ActualSplashScreen != null)
                    {
                        ActualSplashScreen.Close(timeSpan);
                        ActualSplashScreen = null;
                    }
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Closes at once with no fade. The disposing flag is not read, so the finalizer
                // path does the same.
                Close(TimeSpan.Zero);
                disposed = true;
            }
        }
    }
}
