/*
 * Copies stored file contents from one blob storage to another, with up to twenty transfers
 * running at once and failed ones retried. Callers queue items with Enqueue and then call
 * WaitToFinish, which drains the queue through ProcessTodoQueue and re-queues failures for up to
 * three extra rounds. Each transfer reads from the source, writes to the target in a continuation,
 * and reports through Finished or Failed. Those two methods update the shared counters and result
 * lists from pool threads. An optional retry-info object is told about blobs the source reports as
 * not found and about blobs that transfer later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Sync;

internal class ParallelBlobTransfer
{
    private const int MaxConcurrentTransfers = 20;
    private const int MaxRetries = 3;

    /// <summary>
    /// Counts transfers that have started but not yet reported. It changes only through Interlocked
    /// because Finished and Failed run on continuation threads.
    /// </summary>
    private int inprogress = 0;
    /// <summary>
    /// Reset at the start of each ProcessTodoQueue round. It counts transfers reported as finished
    /// or failed, and that count is what ends the round.
    /// </summary>
    private int done = 0;
    private readonly Queue<BlobIdentification> todo = new();
    private readonly List<BlobIdentification> finished = new();
    private readonly List<BlobIdentification> toRetry = new();
    private readonly List<Task> tasks = new();
    private readonly BlobStorage source;
    private readonly BlobStorage target;
    /// <summary>
    /// Number of retry rounds already queued; WaitToFinish stops re-queueing once this reaches
    /// MaxRetries.
    /// </summary>
    private int retryCounts = 0;
    private readonly BlobRetryInfo retryInfo;

    /// <summary>
    /// Returns a copy, so callers cannot change the internal list.
    /// </summary>
    internal BlobIdentification[] FinishedBlobs { get { return finished.ToArray(); } }

	#region Public interface (+ async version for will-be-async interfaces)

	internal ParallelBlobTransfer(BlobStorage source, BlobStorage target, BlobRetryInfo retryInfo)
    {
        this.source = source;
        this.target = target;
        this.retryInfo = retryInfo;
    }

    internal void Enqueue(BlobIdentification blob)
    {
        todo.Enqueue(blob);
    }

    /// <summary>
    /// Keeps running rounds while items are queued. After each round, if fewer than MaxRetries
    /// retry rounds have run, every entry in toRetry is queued again, which starts another round.
    /// </summary>
    internal void WaitToFinish()
    {
        Logger.Write(LogLevel.Debug, "Entering wait loop for finishing blob sync");
        while (todo.Any())
        {
            Logger.Write(LogLevel.Verbose, () => string.Format("Blob sync wait loop: {0} todo {1} retry", todo.Count, toRetry.Count));
            ProcessTodoQueue();
            if (retryCounts < MaxRetries)
            {
                retryCounts++;
                foreach (var f in toRetry)
                {
                    var blobId = f.BlobId;
                    Logger.Write(LogLevel.Debug, () => string.Format("Blob sync wait loop, re-queing blob with id: {0}, retryCount: {1}", blobId, retryCounts));
                    Enqueue(f);
                }
                toRetry.Clear();
            }
        }
        Logger.Write(LogLevel.Debug, "Done with wait-loop for finishing blob sync");
    }

	#endregion

	#region Private implementation

	/// <summary>
	/// The count is taken before any transfer starts, so the round ends once that many transfers
	/// have called Finished or Failed; items queued meanwhile wait for the next round.
	/// </summary>
	internal void ProcessTodoQueue()
    {
        int todoCount = todo.Count;
        done = 0;

        while (done < todoCount)
        {
	        // Starts transfers until the queue is empty or twenty are in flight, then blocks until
	        // at least one task completes before topping up again.
	        while (todo.Any() && inprogress < MaxConcurrentTransfers)
	        {
		        var blob = todo.Dequeue();
		        {
			        tasks.Add(TransferBlobAsync(blob));
			        Interlocked.Increment(ref inprogress);
		        }
	        }

	        // An outer task can complete before its write continuation reports, so task completion
	        // alone does not end the loop; the done counter does.
	        Task.WaitAny(tasks.ToArray());
	        tasks.RemoveAll(x => x.IsCompleted);
        }

        // Waits for leftover tasks so none carry over into the next round.
        Task.WaitAll(tasks.ToArray());
        tasks.Clear();
    }

    private void Finished(BlobIdentification blob)
    {
        // Locked because several continuations can report at the same time.
        lock (this)
        {
            finished.Add(blob);
        }
        Interlocked.Decrement(ref inprogress);
        Interlocked.Increment(ref done);
        Logger.Write(LogLevel.Debug, () => $"done with blob: {blob.BlobId}");

        // A warning is logged only when Complete returns true for this blob.
        if (retryInfo != null && retryInfo.Complete(blob))
            Logger.Write(LogLevel.Warning, "Finished transferring previously missing blob: {0} {1}", blob.EntityId, blob.BlobId);
    }

    private void Failed(BlobIdentification blob)
    {
        lock (this)
        {
            toRetry.Add(blob);
        }
        Interlocked.Decrement(ref inprogress);
        Interlocked.Increment(ref done);
    }

    private Task TransferBlobAsync(BlobIdentification blob)
    {
        return source.GetBlobContentAsync(blob.BlobId, blob.EntityId, blob.PropertyId).ContinueWith((getTask) =>
        {
            try
            {
                byte[] content = getTask.Result;
                // A null read is logged and counted as finished, so it is neither written nor
                // retried.
                if (content != null)
                {
                    target.CreateBlobAsync(blob.BlobId, blob.EntityId, blob.PropertyId, content).ContinueWith((setTask) =>
                    {
                        try
                        {
                            // Wait rethrows a write failure, so it reaches the catch and the blob
                            // is queued for retry.
                            setTask.Wait();
                            Finished(blob);
                        }
                        catch (Exception exception)
                        {
                            Logger.Write(LogLevel.Warning, exception);
                            Failed(blob);
                        }
                    });
                }
                else
                {
                    Logger.Write(LogLevel.Warning, "parallel blob transfer tried to set chunk with null content");
                    Finished(blob);
                }
            }
            catch (AggregateException e)
            {
                // Reading getTask.Result wraps a read failure in an AggregateException. An Azure
                // request failure with error code BlobNotFound among its inner exceptions marks
                // the blob as not found.
                bool lookedFor404 = false;
                if (retryInfo != null)
                {
                    try
                    {
                        foreach (var requestFailed in e.InnerExceptions.OfType<Azure.RequestFailedException>())
                        {
                            if (requestFailed.ErrorCode == "BlobNotFound")
                                lookedFor404 = true;
                        }
                    }
                    catch (Exception exception2)
                    {
                        Logger.Write(LogLevel.Warning, exception2, "Could not analyze blob exception details.");
                    }
                }
                // A not-found blob is reported to the retry info, whose answer decides whether a
                // warning is logged; every read failure is still queued for retry.
                if (lookedFor404)
                {
                    if (retryInfo?.NotFound(blob) == true)
                        Logger.Write(LogLevel.Warning, "Could not find blob for transfer: {0} {1}", blob.EntityId, blob.BlobId);
                }
                else
                {
                    Logger.Write(LogLevel.Warning, e);
                }
                Failed(blob);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Warning, ex);
                Failed(blob);
            }
        });
    }
    #endregion
}
