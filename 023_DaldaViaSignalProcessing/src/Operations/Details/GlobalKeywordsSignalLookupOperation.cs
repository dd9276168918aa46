/*
 * Joins three signal inputs (window-active, file-system and phone-call) and forwards only the
 * signals whose extracted keywords hit the Keywords set. Each Set…Ready method filters its batch
 * with the matching GlobalKeywordsOperation helper, stores the result and calls CheckPerform. Once
 * all three arrays are non-null, the combined array goes to Target once. Inputs may arrive in any
 * order, and an empty batch still counts as arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations.Details
{
    public class GlobalKeywordsSignalLookupOperation : SignalProcessingOperation
    {
        public GlobalKeywordsSignalLookupOperation(Priority priority, CancellationToken cancellationToken, HashSet<string> keywords)
            : base(priority, cancellationToken)
        {
            Keywords = keywords;
        }

        public SignalBase[] WindowActiveSignals { get; private set; }

        public SignalBase[] FileSystemSignals { get; private set; }

        public SignalBase[] PhoneCallSignals { get; private set; }

        /// <summary>
        /// Stays 0 until CheckPerform first finds all inputs present, then becomes 1; it changes
        /// only through Interlocked.
        /// </summary>
        private int performStarted;

        public HashSet<string> Keywords { get; private set; }

        public void SetWindowActiveSignalsReady(ProcessingOperation sourceOperation, SignalBase[] signals)
        {
            // Each element must be a WindowActiveSignal, or Cast throws InvalidCastException.
            WindowActiveSignals = signals.Cast<WindowActiveSignal>().Where(x => GlobalKeywordsOperation.GetKeywordsFromWindowActiveSignal(x).Any(k => Keywords.Contains(k))).Cast<SignalBase>().ToArray();
            CheckPerform();
        }

        public void SetFileSystemSignalsReady(ProcessingOperation sourceOperation, SignalBase[] signals)
        {
            var fileSignals = signals.Cast<DurationFileSignal>();
            // Keywords are extracted once per distinct FilePath from the group's first signal, so
            // signals sharing a path share one lookup result.
            var keywordsByFilePath = fileSignals.GroupBy(s => s.FilePath).ToDictionary(g => g.Key, g => GlobalKeywordsOperation.GetKeywordsFromFileSystemSignal(g.First()));

            FileSystemSignals = fileSignals.Where(x => keywordsByFilePath[x.FilePath].Any(k => Keywords.Contains(k))).Cast<SignalBase>().ToArray();

            Logger.Write(LogLevel.Info, () => $"GlobalKeywordsSignalLookupOperation.SetFileSystemSignalsReady: {fileSignals.Count()} total, {keywordsByFilePath.Count} distinct");
            CheckPerform();
        }

        public void SetPhoneCallSignalsReady(ProcessingOperation sourceOperation, SignalBase[] signals)
        {
            PhoneCallSignals = signals.Cast<PhoneCallSignal>().Where(x => GlobalKeywordsOperation.GetKeywordsFromPhoneCallSignal(x).Any(k => Keywords.Contains(k))).Cast<SignalBase>().ToArray();
            CheckPerform();
        }

        private void CheckPerform()
        {
            // CompareExchange lets only the first caller that sees all three inputs proceed. If
            // cancellation is requested at that moment, nothing is sent and later calls cannot
            // retry. The output order is window, file system, phone call.
            if (WindowActiveSignals != null && FileSystemSignals != null && PhoneCallSignals != null && Interlocked.CompareExchange(ref performStarted, 1, 0) == 0)
            {
                if (!CancellationToken.IsCancellationRequested)
                {
                    Target(this, WindowActiveSignals.Concat(FileSystemSignals).Concat(PhoneCallSignals).ToArray());
                }
            }
        }
    }
}
