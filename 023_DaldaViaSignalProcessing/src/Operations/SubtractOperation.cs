/*
 * Removes from the left signals the time covered by a fixed number of right inputs, emitting the
 * result once all inputs have arrived. Inputs may arrive in any order on different threads; each
 * arrival is recorded under a lock on the right-input list, and TryPerform then checks whether the
 * set is complete. The subtraction runs on a separate task through MultiDuration.Subtract, reading
 * each signal's extents and cloning duration signals for the pieces that remain.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using TaskExtensions = DaldaVia.Common.TaskExtensions;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class SubtractOperation : SynchronousSignalProcessingOperation
    {
        public SubtractOperation(Priority priority, CancellationToken cancellationToken, int rightSourcesCount)
            : base(priority, cancellationToken)
        {
            this.RightSourcesSignals = new List<SignalBase[]>();
            this.RightSourcesCount = rightSourcesCount;
        }

        public SignalBase[] LeftSourceSignals { get; private set; }
        public int RightSourcesCount { get; private set; }
        public List<SignalBase[]> RightSourcesSignals { get; private set; }

        public void LeftSourceReady(ProcessingOperation source, SignalBase[] signals)
        {
            // The left input is stored under the same lock as the right inputs, so it cannot race
            // with the count check in RightSourceReady.
            lock (this.RightSourcesSignals)
            {
                this.LeftSourceSignals = signals;
                this.TryPerform();
            }
        }

        public void RightSourceReady(ProcessingOperation source, SignalBase[] signals)
        {
            lock (this.RightSourcesSignals)
            {
                this.RightSourcesSignals.Add(signals);
                this.TryPerform();
            }
        }

        public override SignalBase[] Perform()
        {
            return MultiDuration.Subtract(
                this.LeftSourceSignals,
                this.RightSourcesSignals,
                ExtractTimes,
                CloneForDuration,
                this.CancellationToken);
        }

        /// <summary>
        /// Reads the extents declared on SignalBase, so right inputs need not be duration signals.
        /// </summary>
        internal static void ExtractTimes(SignalBase source, out DateTime beginTime, out DateTime endTime)
        {
            beginTime = source.MinExtent;
            endTime = source.MaxExtent;
        }

        private static SignalBase CloneForDuration(SignalBase source, DateTime beginTime, DateTime endTime)
        {
            // A non-duration signal reaching this clone step throws, which faults the task so
            // Target is never called.
            if (!(source is DurationSignal durationSignal))
                throw new InvalidOperationException("Could not clone signal: no duration.");
            return durationSignal.CloneForDuration(beginTime, endTime);
        }

        private void TryPerform()
        {
            // Example: with RightSourcesCount 2, Perform starts only when the left input and the
            // second right input are both present, whichever arrives last; further right inputs
            // push the count past 2 and never trigger again.
            if (this.LeftSourceSignals != null && this.RightSourcesSignals.Count == this.RightSourcesCount)
            {
                if (!this.CancellationToken.IsCancellationRequested)
                {
                    TaskExtensions.DebugWriteExceptions(TaskExtensions.DebugWriteExceptions(Task.Factory.StartNew(this.Perform, this.CancellationToken))
                        .ContinueWith(x => this.Target(this, x.Result), TaskContinuationOptions.OnlyOnRanToCompletion));
                }
            }
        }
    }
}
