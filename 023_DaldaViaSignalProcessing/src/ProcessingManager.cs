using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalProcessing.Cache;
using DaldaVia.SignalProcessing.Definitions;
using DaldaVia.SignalProcessing.Operations;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Processing manager that handles processing <see cref="ProcessingRequest"/> instances.
    /// </summary>
    public class ProcessingManager
    {
        /// <summary>
        /// Counts operations dispatched but not yet finished. It is changed only through
        /// Interlocked, because completions arrive on worker threads.
        /// </summary>
        private int outstandingOperations = 0;
        private Queue<ProcessingOperation> backLogOperations = new Queue<ProcessingOperation>();

        /// <summary>
        /// Gets the cache which is used for signal chunk deserializations.
        /// </summary>
        /// <value>The cache manager.</value>
        public SignalCacheManager SignalCacheManager { get; private set; }

        /// <summary>
        /// Gets the cache used to accelerate timesheet duration calculations.
        /// </summary>
        /// <value>The timesheet duration cache.</value>
        public TimesheetDurationCache TimesheetDurationCache { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the last request sent is finished.
        /// </summary>
        /// <value><c>true</c> if is finished; otherwise, <c>false</c>.</value>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Gets the processing definition.
        /// </summary>
        /// <value>The processing definition.</value>
        public Processing ProcessingDefinition { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingManager"/> class.
        /// </summary>
        /// <param name="processing">Processing definition to use.</param>
        /// <param name="signalDataContext">Signal storage context</param>
        /// <param name="timesheetDataContext">Timesheet context.</param>
        /// <param name="clientConnectionString">Client connection string.</param>
        /// <param name="blobStoragePath">Local blob storage path.</param>
        public ProcessingManager(Processing processing, DataContext signalDataContext, DataContext timesheetDataContext, string clientConnectionString, string blobStoragePath)
        {
            ProcessingDefinition = processing;
            ProcessingDefinition.ResolveTrackReferences();
            SignalCacheManager = new SignalCacheManager(signalDataContext, clientConnectionString, blobStoragePath);
            TimesheetDurationCache = new TimesheetDurationCache(timesheetDataContext);
        }

        /// <summary>
        /// Requests a processing.
        /// </summary>
        /// <param name="request">Request to be process.</param>
        public void Request(ProcessingRequest request)
        {
            // Without an encryption key no chunk could be decrypted, so the request is dropped
            // silently and IsFinished is left as it was.
            if (SignalCacheManager.BlobEncryptionKey == null)
            {
                return;
            }
            IsFinished = false;
            Task.Factory.StartNew(() =>
            {
                var operationsToQueue = ProcessingDefinition // build inverted operation tree from request
                    .BuildInvertedOperationTree(request) // process the operations for different types on aggregate level
                    .GroupBy(o => o.GetType()) // for simplicity send all operations of that type to the potetially overwritten merge operation method
                    .SelectMany(g => g.ToArray().First().MergeOperations(g.ToArray(), this)) // ToArray uses Group's IEnumerable<SignalProcessingOperation> implementation
                    .GroupBy(o => o.Priority)
                    .OrderByDescending(o =>o.Key);

                // Enqueued from highest to lowest priority, grouped by type within a priority. The
                // backlog is FIFO, so this order is the run order.
                foreach (var operationsWithSamePriority in operationsToQueue)
                {
                    foreach (var operationsWithSameType in operationsWithSamePriority.GroupBy(o => o.GetType()))
                    {
                        foreach (var op in operationsWithSameType)
                        {
                            lock (backLogOperations)
                            {
                                backLogOperations.Enqueue(op);
                            }
                        }
                    }
                }
                // Starts only one operation. More are pulled from the backlog one at a time as
                // each one calls FinishOperation.
                RunNextOperation();
            })
            .DebugWriteExceptions();
        }

        /// <summary>
        /// Prefetches a range of signal chunks into SignalCacheManager and DaldaVia compressed signal containesr in TimesheetDurationCache
        /// </summary>
        /// <param name="beginTime">Begin time.</param>
        /// <param name="endTime">End time.</param>
        public void Prefetch(DateTime beginTime, DateTime endTime)
        {
            Task.Factory.StartNew(() =>
            {
                // Widens the range by three weeks on each side, then snaps to the Monday on or
                // before the first of that month. The end gets six more weeks, so whole
                // calendar-month views are covered.
                DateTime start = beginTime.AddDays(-21).FirstDayOfMonth().FirstDayOfWeek(DayOfWeek.Monday);
                DateTime end = endTime.AddDays(21).FirstDayOfMonth().FirstDayOfWeek(DayOfWeek.Monday).AddDays(42);
                SignalCacheManager.Prefetch(start, end);
                TimesheetDurationCache.Prefetch(start, end);
            })
            .DebugWriteExceptions();
        }

        /// <summary>
        /// Runs the next operation and sets <c>IsFinished</c> to true when now outstanding operations are present.
        /// </summary>
        public void RunNextOperation()
        {
            ProcessingOperation operation = null;
            lock (backLogOperations)
            {
                // Cancelled operations are dropped without running, and the loop continues until
                // it finds a live one or the queue is empty.
                while ((backLogOperations.Count > 0) && (operation == null))
                {
                    var possibleOperation = backLogOperations.Dequeue();
                    if (!possibleOperation.CancellationToken.IsCancellationRequested)
                    {
                        operation = possibleOperation;

                        Interlocked.Increment(ref outstandingOperations);
                    }
                }
            }
            if (null != operation)
            {
                operation.DispatchAsynchronousWork(this);
            }
            else if (Interlocked.CompareExchange(ref outstandingOperations, 0, 0) == 0)
            {
                IsFinished = true;
            }
        }

        /// <summary>
        /// Finishes an <see cref="ProcessingOperation"/>.
        /// </summary>
        /// <param name="operation">Operation.</param>
        public void FinishOperation(ProcessingOperation operation)
        {
            // The next operation is started before this one is counted down, so the counter cannot
            // drop to zero while backlog work remains.
            RunNextOperation();
            if (Interlocked.Decrement(ref outstandingOperations) == 0)
            {
                IsFinished = true;
            }
        }
    }
}
