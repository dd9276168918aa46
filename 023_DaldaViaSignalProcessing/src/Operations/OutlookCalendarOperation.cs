using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.Cache;
using DaldaVia.SignalProcessing.SignalTypes;
#if !SILVERLIGHT
using System.Reactive.Linq;
#endif
using All = DaldaVia.Data.DataModel.MultiDuration;

namespace DaldaVia.SignalProcessing.Operations
{
    public class OutlookCalendarOperation : SignalProcessingOperation
    {
        private static bool outlookUsable = MagicKeyHelper.IsOutlookUsable();
        private static OutlookCache cache = new OutlookCache();

        public OutlookCalendarOperation(Priority priority, CancellationToken cancellationToken, All duration, bool loadPrivateOutlookCalendarItems, bool expandOutlookRecurrences, string[] additionalCalendarsToLoad, TimeSpan maxCacheAge)
            : base(priority, cancellationToken)
        {
            LoadPrivateOutlookCalendarItems = loadPrivateOutlookCalendarItems;
            ExpandOutlookRecurrences = expandOutlookRecurrences;
            AdditionalCalendarsToLoad = additionalCalendarsToLoad;
            Duration = duration;
            MaxCacheAge = maxCacheAge;
        }

        public bool LoadPrivateOutlookCalendarItems { get; private set; }

        public bool ExpandOutlookRecurrences { get; private set; }

        public string[] AdditionalCalendarsToLoad { get; private set; }

        public All Duration { get; private set; }

        public TimeSpan MaxCacheAge { get; private set; }

        public override void DispatchAsynchronousWork(ProcessingManager manager)
        {
            if (!outlookUsable)
            {
                Task.Factory.StartNew(() =>
                {
                    Target(this, SignalBase.EmptyArray);
                }).DebugWriteExceptions();
            }
            else
            {
                cache.GetDataAsync(CancellationToken, Duration, LoadPrivateOutlookCalendarItems, ExpandOutlookRecurrences, AdditionalCalendarsToLoad, MaxCacheAge)
                    .DebugWriteExceptions().ContinueWith(s => Target(this, s.Result)).DebugWriteExceptions();
            }

            base.DispatchAsynchronousWork(manager);
        }

        public override ProcessingOperation[] MergeOperations(ProcessingOperation[] toMerge, ProcessingManager manager)
        {
            if (!outlookUsable)
                return toMerge;

            if (toMerge.Length <= 1)
                return toMerge;

            var calendarOperations = toMerge.Cast<OutlookCalendarOperation>().ToArray();

            var begin = calendarOperations.Min(o => o.Duration.EarliestBegin);
            var end = calendarOperations.Max(o => o.Duration.LatestEnd);

            if ((end - begin).TotalDays > 42)
            {
                return toMerge;
            }

            var maxPriority = calendarOperations.Max(o => o.Priority);
            var duration = new All(begin, end);
            var tokens = calendarOperations.Select(o => o.CancellationToken).Distinct().ToArray();
            var token = tokens.Length == 1 ? tokens.Single() : new CancellationTokenSource().Token;

            var prototypeOperation = calendarOperations.First();
            if (calendarOperations.Any(o => o.LoadPrivateOutlookCalendarItems != prototypeOperation.LoadPrivateOutlookCalendarItems
                || o.ExpandOutlookRecurrences != prototypeOperation.ExpandOutlookRecurrences
                || o.MaxCacheAge != prototypeOperation.MaxCacheAge
                || !(o.AdditionalCalendarsToLoad == prototypeOperation.AdditionalCalendarsToLoad
                     || (o.AdditionalCalendarsToLoad != null && prototypeOperation.AdditionalCalendarsToLoad != null && o.AdditionalCalendarsToLoad.SequenceEqual(prototypeOperation.AdditionalCalendarsToLoad)))))
            {
                return toMerge;
            }
            var replacementOperation = new OutlookCalendarOperation(maxPriority, token, duration, prototypeOperation.LoadPrivateOutlookCalendarItems, prototypeOperation.ExpandOutlookRecurrences, prototypeOperation.AdditionalCalendarsToLoad, prototypeOperation.MaxCacheAge);

            var handlers = calendarOperations.Select(o => new Action<ProcessingOperation, SignalBase[]>((op, signals) => o.Target(op, signals.Cast<CalendarSignal>().Where(s => s.Intersects(o.Duration) && !(s.AllDayEvent && s.EndTime == o.Duration.EarliestBegin)).ToArray()))).ToList();

            replacementOperation.Target = new Action<ProcessingOperation, SignalBase[]>((o, signals) =>  handlers.ForEach(h => h(o, signals)));

            return new[] { replacementOperation };
        }
    }
}
