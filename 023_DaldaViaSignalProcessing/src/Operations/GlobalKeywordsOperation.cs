using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.Cache;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.Keyword.GenericExtractor;
using DaldaVia.SignalProcessing.SignalTypes;
#if !SILVERLIGHT
using System.Reactive.Linq;
#endif
using All = DaldaVia.Data.DataModel.MultiDuration;

namespace DaldaVia.SignalProcessing.Operations
{
    public class GlobalKeywordsOperation : DetailProcessingOperation
    {
        public GlobalKeywordsOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        public WindowActiveSignal[] WindowActiveSignals { get; private set; }

        public DurationFileSignal[] FileSystemSignals { get; private set; }

        public PhoneCallSignal[] PhoneCallSignals { get; private set; }

        private int performStarted;

        public static string[] GetKeywordsFromWindowActiveSignal(WindowActiveSignal signal)
        {
            var cleanedTitle = SpecialCharacterRemover.TransformStatic(new[] { signal.WindowTitle });
            var titleWords = StringSplitter.TransformStatic(cleanedTitle, ' ');
            var trimmedWords = WhitespaceRemover.TransformStatic(titleWords);
            var longWords = MinimumLengthRemover.TransformStatic(trimmedWords, 4, true, true);            
            var camelCaseParts = CamelCaseSplitter.TransformStatic(longWords);
            var titleKeywords = camelCaseParts.ToArray();

            var productNameWords = WhitespaceRemover.TransformStatic(StringSplitter.TransformStatic(SpecialCharacterRemover.TransformStatic(new[] { signal.ProductName }), ' ')).ToArray();

            return titleKeywords.Except(productNameWords).ToArray();
        }

        public static string[] GetKeywordsFromFileSystemSignal(DurationFileSignal signal)
        {
                                    return CamelCaseSplitter.TransformStatic(
                HexFilter.TransformStatic(
                MinimumLengthRemover.TransformStatic(
                WhitespaceRemover.TransformStatic(
                StringSplitter.TransformStatic(
                SpecialCharacterRemover.TransformStatic(new[] { signal.FilePath }), ' ')
                ), 4, true, true))).ToArray();
        }

        public static string[] GetKeywordsFromPhoneCallSignal(PhoneCallSignal signal)
        {
            return
                WhitespaceRemover.TransformStatic(
                new[] { signal.RemoteParty }
                ).ToArray();
        }

        public void SetWindowActiveSignalsReady(ProcessingOperation sourceOperation, SignalBase[] signals)
        {
            WindowActiveSignals = signals.Cast<WindowActiveSignal>().ToArray();
            CheckPerform();
        }

        public void SetFileSystemSignalsReady(ProcessingOperation sourceOperation, SignalBase[] signals)
        {
            FileSystemSignals = signals.Cast<DurationFileSignal>().ToArray();
            CheckPerform();
        }

        public void SetPhoneCallSignalsReady(ProcessingOperation sourceOperation, SignalBase[] signals)
        {
            PhoneCallSignals = signals.Cast<PhoneCallSignal>().ToArray();
            CheckPerform();
        }

        private static void AddKeywords(Dictionary<string, long> globalTable, ref long totalTicks, string[] keywords, long signalTime)
        {
            foreach (var keyword in keywords)
            {
                long prev = 0;

                totalTicks += signalTime;

                if (globalTable.TryGetValue(keyword, out prev))
                {
                    prev += signalTime;

                    globalTable[keyword] = prev;
                }
                else
                {
                    globalTable[keyword] = signalTime;
                }
            }
        }

        private void CheckPerform()
        {
            if (WindowActiveSignals == null || FileSystemSignals == null || PhoneCallSignals == null || Interlocked.CompareExchange(ref performStarted, 1, 0) != 0)
                return;

            if (CancellationToken.IsCancellationRequested)
                return;

            var result = new WordRankingData();

            long totalTicks = 0;

            Dictionary<string, long> globalTable = new Dictionary<string, long>();

            ProcessWindowActiveKeywordedSignals(globalTable, ref totalTicks);
            ProcessFileSystemKeywordedSignals(globalTable, ref totalTicks);
            ProcessPhoneCallKeywordedSignals(globalTable, ref totalTicks);

            foreach (var pair in globalTable)
            {
                result.Add(pair.Key, (double)pair.Value / totalTicks, TimeSpan.FromTicks(pair.Value));
            }

            Target(this, result);
        }

        private void ProcessWindowActiveKeywordedSignals(Dictionary<string, long> globalTable, ref long totalTicks)
        {
            foreach (var ss in WindowActiveSignals)
            {
                var keywords = GetKeywordsFromWindowActiveSignal(ss);
                var signalTime = (ss.EndTime - ss.BeginTime).Ticks;

                AddKeywords(globalTable, ref totalTicks, keywords, signalTime);
            }     
        }

        private void ProcessFileSystemKeywordedSignals(Dictionary<string, long> globalTable, ref long totalTicks)
        {
            var groups = FileSystemSignals.GroupBy(s => s.FilePath).AsParallel()
                .Select(g => new KeyValuePair<string, string[]>(g.Key, GetKeywordsFromFileSystemSignal(g.First())))
                .ToDictionary(g => g.Key, g => g.Value);

            foreach (var ss in FileSystemSignals)
            {
                var signalTime = (ss.EndTime - ss.BeginTime).Ticks;

                AddKeywords(globalTable, ref totalTicks, groups[ss.FilePath], signalTime);
            }

        }

        private void ProcessPhoneCallKeywordedSignals(Dictionary<string, long> globalTable, ref long totalTicks)
        {
            foreach (var ss in PhoneCallSignals)
            {
                var keywords = GetKeywordsFromPhoneCallSignal(ss);
                var signalTime = (ss.EndTime - ss.BeginTime).Ticks;

                AddKeywords(globalTable, ref totalTicks, keywords, signalTime);
            }
        }
    }
}
