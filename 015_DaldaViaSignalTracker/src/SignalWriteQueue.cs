/*
 * Buffers signal entities per tracker and saves them to the data context on one background task.
 * Enqueue adds an entity under the Queues lock and pulses the notification monitor. The worker
 * then wakes, snapshots the tracker keys and saves each queue in order, then pulses
 * workDoneNotification for WaitForCurrentWork. FinishWork cancels the worker, wakes it for a last
 * pass and blocks while it saves what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;

namespace DaldaVia.SignalTracker
{
    public class SignalWriteQueue
    {
        /// <summary>
        /// Holds one FIFO queue per tracker instance; the dictionary is also the lock for every
        /// read or change of it.
        /// </summary>
        Dictionary<ISignalTracker, Queue<Data.EntityObject>> queues = new Dictionary<ISignalTracker, Queue<Data.EntityObject>>();
        Dictionary<ISignalTracker, Queue<Data.EntityObject>> Queues
        {
            get { return queues; }
        }

        /// <summary>
        /// The worker waits on this monitor; Enqueue, FinishWork and WaitForCurrentWork pulse it to
        /// start a pass.
        /// </summary>
        object notification = new Object();

        /// <summary>
        /// Set with each pulse of notification, so a pulse sent while the worker is not waiting
        /// still starts its next pass.
        /// </summary>
        bool notified;

        /// <summary>
        /// Pulsed by the worker after each full pass.
        /// </summary>
        object workDoneNotification = new Object();

        internal bool IsEmergencyStopped { get; set; }

        public SignalWriteQueue(Data.DataContext dataContext)
        {
            DataContext = dataContext;
            IsEmergencyStopped = false;

            WorkerCancellation = new CancellationTokenSource();

            Worker = new TaskFactory().StartNew(Work);
        }

        private Data.DataContext DataContext { get; set; }

        private CancellationTokenSource WorkerCancellation { get; set; }

        private Task Worker { get; set; }

        public void Enqueue(ISignalTracker tracker, Data.EntityObject signal)
        {
            if (IsEmergencyStopped)
            {
                return;
            }

            lock (Queues)
            {
                if (!Queues.ContainsKey(tracker))
                {
                    Queues.Add(tracker, new Queue<Data.EntityObject>());
                }

                Queues[tracker].Enqueue(signal);
            }

            lock (notification)
            {
                notified = true;
                Monitor.PulseAll(notification);
            }
        }

        /// <summary>
        /// Cancellation comes before the pulse because the worker checks it only at the top of its
        /// loop, so the pulse lets it finish one pass, leave the loop and run the final save before
        /// Wait returns.
        /// </summary>
        public void FinishWork()
        {
            WorkerCancellation.Cancel();

            lock (notification)
            {
                notified = true;
                Monitor.PulseAll(notification);
            }

            Worker.Wait();
        }

        internal void WaitForCurrentWork()
        {
            // After FinishWork no further pass runs.
            if (WorkerCancellation.IsCancellationRequested)
            {
                return;
            }

            // The worker needs this lock to send its end-of-pass pulse, so taking it before waking
            // the worker means that pulse cannot come before Monitor.Wait below releases the lock.
            lock (workDoneNotification)
            {
                lock (notification)
                {
                    notified = true;
                    Monitor.PulseAll(notification);
                }

                Monitor.Wait(workDoneNotification);
            }
        }

        private void Work()
        {
            while (!WorkerCancellation.IsCancellationRequested)
            {
                lock (notification)
                {
                    // FinishWork cancels before it pulses: a cancellation seen here means its pulse may
                    // already have gone by, and waiting for it would never end.
                    if (!WorkerCancellation.IsCancellationRequested && !notified)
                    {
                        Monitor.Wait(notification);
                    }
                    notified = false;
                }

                var trackers = default(ISignalTracker[]);

                lock (Queues)
                {
                    // The keys are copied so the pass can iterate without holding Queues while
                    // saving.
                    trackers = Queues.Keys.ToArray();
                }

                foreach (var tracker in trackers)
                {
                    var done = false;

                    while (!done)
                    {
                        var item = default(Data.EntityObject);

                        lock (Queues)
                        {
                            if (Queues[tracker].Count > 0)
                            {
						        // Peek rather than Dequeue: an item leaves the queue only after
						        // SaveObject succeeds, so a failed save keeps it at the head for
						        // the next pass.
						        item = Queues[tracker].Peek();
					        }
					        else {
                                done = true;
                            }
                        }

                        if (!done)
                        {
                            try
                            {
                                lock (item)
                                {
                                    DataContext.SaveObject(item);

                                    lock (Queues)
                                    {
                                        Queues[tracker].Dequeue();
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                if (exc.InnerException is System.Data.SqlServerCe.SqlCeLockTimeoutException)
                                {
                                    Logger.Write(LogLevel.Fatal, "Timout during signal write");
                                }
                                else
                                {
                                    Logger.Write(LogLevel.Error, exc, "Exception during signal write.");
                                }

                                // After a failure, this tracker's queue waits for the next pass
                                // and the loop moves on to the next tracker.
                                done = true;
                            }
                        }
                    }
                }

                lock (workDoneNotification)
                {
                    Monitor.PulseAll(workDoneNotification);
                }
            }

            // Runs once after cancellation and saves every remaining item, logging and skipping
            // failures; nothing is dequeued here.
            lock (Queues)
            {
                foreach (var queue in Queues.Values)
                {
                    foreach (var item in queue)
                    {
                        try
                        {
                            DataContext.SaveObject(item);
                        }
                        catch (Exception exc)
                        {
                            Logger.Write(LogLevel.Error, exc, "Exception during signal write.");
                        }
                    }
                }
            }
        }
    }
}
