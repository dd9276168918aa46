/*
 * Base for trackers that call Pulse on a System.Timers.Timer whose interval follows the
 * configuration's Interval. OnStart hooks up and starts the timer, and can pulse once right away
 * on a pool task. OnStop disables and unhooks the timer under the same lock that Pulse runs in, so
 * a stop waits for a running pulse and no pulse starts after it.
 */
using System;
using System.Timers;
using System.Threading.Tasks;
using DaldaVia.Common;

namespace DaldaVia.SignalTracker
{
    public abstract class TimedSignalTracker<T> : SignalTrackerBase<T>, IDisposable where T : TimedSignalTrackerConfig, new()
    {
        private Timer intervalTimer;
        private bool disposed = false;
        /// <summary>
        /// Held for each Pulse and for the whole of OnStop's timer shutdown; ticks that cannot take
        /// it are skipped, not queued.
        /// </summary>
        private object pulseLockObject = new object();

        protected abstract void Pulse();

        protected TimedSignalTracker()
        {
            intervalTimer = new Timer();

            this.ConfigurationChanged += TimedSignalTracker_ConfigurationChanged;
        }

        ~TimedSignalTracker()
        {
            Dispose(false);
        }

        protected virtual bool PulseOnStartup
        {
            get { return false ; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected override void OnStart(SignalTrackerEventArgs e)
        {
            base.OnStart(e);

            intervalTimer.Elapsed += IntervalTimer_Elapsed;
            intervalTimer.Start();
            intervalTimer.Enabled = true;

            if (PulseOnStartup)
            {
                // The startup pulse goes through the same handler on its own task, so it obeys the
                // same lock and Enabled check and has its exceptions logged there.
                DaldaVia.Common.TaskExtensions.DebugWriteExceptions(Task.Factory.StartNewWithCulture(() => { IntervalTimer_Elapsed(null, null); }));
            }
        }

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
            bool lockTaken = false;

            try
            {
                // TryEnter without a timeout returns at once, so a tick is dropped while a
                // previous pulse still runs; the Enabled test skips ticks already in flight when
                // OnStop ran.
                System.Threading.Monitor.TryEnter(pulseLockObject, ref lockTaken);

                if (lockTaken && intervalTimer.Enabled)
                {
                    this.Pulse();
                }
            }
            catch (Exception exc)
            {
                Logger.Write(LogLevel.Error, exc, null);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(pulseLockObject);
                }
            }
        }

        void TimedSignalTracker_ConfigurationChanged(object sender, EventArgs e)
        {
            // The timer's Interval is set only here, in milliseconds; for example, a 30-second
            // Interval gives 30000.
            intervalTimer.Interval = this.Configuration.Interval.TotalMilliseconds;
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    intervalTimer.Dispose();
                }

                disposed = true;
            }
        }
    }
}
