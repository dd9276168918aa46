using System;
using System.Threading.Tasks;
using System.Timers;
using DaldaVia.Common;

namespace DaldaVia.SignalTracker
{
    /// <summary>
    /// Subclass of <see cref="SignalTrackerBase{T}"/> with automatic timer functionality.
    /// </summary>
    /// <typeparam name="T">A subclass of <see cref="TimedSignalTrackerConfig"/> with configuration information.</typeparam>
    public abstract class TimedSignalTracker<T> : SignalTrackerBase<T>, IDisposable where T : TimedSignalTrackerConfig, new()
    {
        private Timer intervalTimer;
        private bool disposed;

        /// <summary>
        /// Creates a new instance of <see cref="TimedSignalTracker{T}"/>.
        /// </summary>
        protected TimedSignalTracker()
        {
            intervalTimer = new Timer();
            ConfigurationChanged += TimedSignalTracker_ConfigurationChanged;
        }
  
        ~TimedSignalTracker()
        {
            Dispose(false);
        }

        /// <summary>
        /// Override this property to execute the <see cref="Pulse"/> method at startup time. The configured interval is then used for subsequent executions.
        /// </summary>
        protected virtual bool PulseOnStartup
        {
            get { return false; }
        }

        /// <summary>
        /// Called at regular, user-determined intervals. Override this method with the functionality you want to
        /// provide.
        /// </summary>
        protected abstract void Pulse();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private object pulseLockObject = new object();

        /// <summary>
        /// Starts the SignalTracker.
        /// </summary>
        protected override void OnStart(SignalTrackerEventArgs e)
        {
            base.OnStart(e);

            intervalTimer.Elapsed += IntervalTimer_Elapsed;
            intervalTimer.Start();
            intervalTimer.Enabled = true;
            if (PulseOnStartup)
            {
                Task.Factory.StartNewWithCulture(() => IntervalTimer_Elapsed(null,null)
                                                ).DebugWriteExceptions();
            }
        }

        /// <summary>
        /// Stops the SignalTracker.
        /// </summary>
        protected override void OnStop(SignalTrackerEventArgs e)
        {
            lock (pulseLockObject)
            {
                intervalTimer.Enabled = false;
                intervalTimer.Stop();
                intervalTimer.Elapsed -= IntervalTimer_Elapsed;
            }
            base.OnStop(e);
        }

        private void IntervalTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var taken = false;
            try
            {
                System.Threading.Monitor.TryEnter(pulseLockObject, ref taken);
                if (taken && intervalTimer.Enabled)
                {
                    Pulse();
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
            }
            finally
            {
                if (taken)
                {
                    System.Threading.Monitor.Exit(pulseLockObject);
                }
            }
        }

        private void TimedSignalTracker_ConfigurationChanged(object sender, EventArgs e)
        {
            intervalTimer.Interval = Configuration.Interval.TotalMilliseconds;
        }
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    intervalTimer.Dispose();
                }
            }

            disposed = true;
        }
    }
}
