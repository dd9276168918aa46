using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.Database;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.WindowsAzure.Storage;
using DaldaVia.Common;
using LogLevel = DaldaVia.Common.LogLevel;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// this is a non-threadsafe class to transfer blobs in parallel
    /// </summary>
    class ParallelBlobTransfer
    {
        /// <summary>
        /// Number of extra rounds after the first pass; blobs still failing after the last round
        /// stay in toRetry and never reach FinishedBlobs.
        /// </summary>
        private const int MaxRetries = 3;
        private const int MaxConcurrentTransfers = 20;

        /// <summary>
        /// inprogress counts started transfers that have not yet ended; done counts transfers that
        /// ended in the current pass. Both change on continuation threads, hence Interlocked.
        /// </summary>
        private int inprogress = 0, done = 0, retryCounts = 0;
        private BlobStorage source, target;
        private BlobRetryInfo retryInfo;

        private Queue<BlobIdentification> todo = new Queue<BlobIdentification>();
        private List<BlobIdentification> finished = new List<BlobIdentification>();
        private List<BlobIdentification> toRetry = new List<BlobIdentification>();
        private List<Task> tasks = new List<Task>();

        internal ParallelBlobTransfer(BlobStorage source, BlobStorage target, BlobRetryInfo retryInfo)
        {
            this.source = source;
            this.target = target;
            this.retryInfo = retryInfo;
        }

        internal BlobIdentification[] FinishedBlobs { get { return this.finished.ToArray(); } }

        internal void Enqueue(BlobIdentification blob)
        {
            todo.Enqueue(blob);
        }

        internal void WaitToFinish()
        {
            Logger.Write(LogLevel.Trace, "Entering wait loop for finishing blob sync");
            // Example: 5 blobs, 2 fail in pass one, so retryCounts becomes 1 and both are
            // re-queued; if pass two succeeds, toRetry stays empty and the loop exits.
            while (todo.Any())
            {
                Logger.Write(LogLevel.Debug, () => String.Format("Blob sync wait loop: {0} todo {1} retry", todo.Count, toRetry.Count));
                ProcessTodoQueue();

                if (retryCounts < MaxRetries)
                {
                    retryCounts++;
                    // Each retry round re-queues the blobs that failed in the last round, then
                    // clears the list.
                    foreach (var retry in toRetry)
                    {
                        Guid cur = retry.BlobId;
                        Logger.Write(LogLevel.Trace, () => String.Format("Blob sync wait loop, re-queing blob with id: {0}, retryCount: {1}", cur, retryCounts));
                        Enqueue(retry);
                    }
                    lock (this) { toRetry.Clear(); }
                }
            }
            Logger.Write(LogLevel.Trace, "Done with wait-loop for finishing blob sync");
        }

        internal void ProcessTodoQueue()
        {
            done = 0;
            // count is taken before any task starts, so the pass waits for exactly the blobs
            // queued now. With 25 blobs, 20 start, and each completion frees a slot for the rest
            // until done reaches 25.
            int count = todo.Count;
            while (done < count)
            {
                while (todo.Any() && inprogress < MaxConcurrentTransfers)
                {
                    var blob = todo.Dequeue();
                    tasks.Add(this.TransferBlobAsync(blob));
                    Interlocked.Increment(ref inprogress);
                }

                Task.WaitAny(tasks.ToArray()); // wait for one of the tasks to finish before trying to enqueue more blobs, because we have a inprogress limit
                tasks.RemoveAll(x => x.IsCompleted); //done tasks must never be added to more than one WaitAll call
            }

            Task.WaitAll(tasks.ToArray()); // this should be redundant, but just in case ...
            tasks.Clear();
        }

        private void Finished(BlobIdentification blob)
        {
            lock (this) { finished.Add(blob); }
            // Both counters change on success and on failure, so a slot is freed and the pass's
            // done count advances either way.
            Interlocked.Decrement(ref inprogress); Interlocked.Increment(ref done);
            Logger.Write(LogLevel.Trace, () => String.Format("done with blob: {0}", blob.BlobId));
            // Complete is true only for a blob earlier recorded as missing, so this warning marks
            // a missing blob that finally arrived.
            if (this.retryInfo != null && this.retryInfo.Complete(blob)) { Logger.Write(LogLevel.Warning, "Finished transferring previously missing blob: {0} {1}", blob.EntityId, blob.BlobId); }
        }

        private void Failed(BlobIdentification blob)
        {
            // The blob waits here until WaitToFinish re-queues it in the next round.
            lock (this) { toRetry.Add(blob); }
            Interlocked.Decrement(ref inprogress); Interlocked.Increment(ref done);
        }

        private Task TransferBlobAsync(BlobIdentification blob)
        {
            // The returned task completes only after the nested write has finished; done and
            // inprogress track the completion.
            return source.GetBlobContentAsync(blob.BlobId, blob.EntityId, blob.PropertyId).ContinueWith((getTask) =>
            {
                try
                {
                    // Result rethrows a failed read as an AggregateException, handled below.
                    byte[] blobContent = getTask.Result;

                    // Null content is treated as finished without a write, so the blob is not
                    // retried.
                    if (blobContent != null)
                    {
                        return target.CreateBlobAsync(blob.BlobId, blob.EntityId, blob.PropertyId, blobContent).ContinueWith((setTask) =>
                        {
                            try
                            {
                                // Wait rethrows a failed write so the blob goes to Failed.
                                setTask.Wait();
                                this.Finished(blob);
                            }
                            catch (Exception ex)
                            {
                                Logger.Write(LogLevel.Warning, ex); this.Failed(blob);
                            }
                        });
                    }
                    else
                    {
                        Logger.Write(LogLevel.Warning, "parallel blob transfer tried to set chunk with null content");
                        this.Finished(blob);
                    }
                }
                catch (System.AggregateException ex)
                {
                    // A blob counts as probably missing when any inner StorageException carries
                    // HTTP 404. NotFound is true only the first time, so that warning is logged
                    // once per blob.
                    bool probablyMissing = false;

                    if (retryInfo != null)
                    {
                        try
                        {
                            foreach (var inner in ex.InnerExceptions.OfType<StorageException>())
                            {
                                if (inner.RequestInformation != null && inner.RequestInformation.HttpStatusCode == (int)System.Net.HttpStatusCode.NotFound)
                                {
                                    probablyMissing = true;
                                }
                            }
                        }
                        catch (Exception innerEx)
                        {
                            Logger.Write(LogLevel.Warning, innerEx, "Could not analyze blob exception details.");
                        }

                        if (probablyMissing)
                        {
                            if (this.retryInfo.NotFound(blob)) { Logger.Write(LogLevel.Warning, "Could not find blob for transfer: {0} {1}", blob.EntityId, blob.BlobId); }
                        }
                        else
                        {
                            Logger.Write(LogLevel.Warning, ex); // dont know exactly
                        }
                    }
                    else
                    {
                        Logger.Write(LogLevel.Warning, ex);
                    }

                    // Missing or not, every failed read is retried in the next round.
                    this.Failed(blob);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, ex); this.Failed(blob);
                }

                // Returning a completed task here lets Unwrap give one task that, when a write was
                // started, completes only after that write.
                return Task.CompletedTask;
            }).Unwrap();
        }
    }
}
