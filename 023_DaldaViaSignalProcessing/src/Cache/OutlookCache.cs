/*
 * Shares Outlook calendar loads between callers. GetDataAsync builds a text key from the requested
 * durations, the two flags and the extra calendar names. Under a lock on the dictionary, it either
 * returns the task stored for that key or starts a new background load and stores it with an
 * expiry time. Callers with identical parameters therefore await one Task object. Entries are
 * overwritten rather than removed, so the dictionary holds one entry for each distinct key ever
 * requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalProcessing.Util;

namespace DaldaVia.SignalProcessing.Cache
{
   public class OutlookCache
   {
      public OutlookCache()
      {
         Cache = new Dictionary<string, CacheEntry>();
      }

      private Dictionary<string, CacheEntry> Cache { get; set; }

      public Task<CalendarSignal[]> GetDataAsync(CancellationToken cancellationToken, MultiDuration duration, bool loadPrivateOutlookCalendarItems, bool expandOutlookRecurrences, string[] additionalCalendarsToLoad, TimeSpan maxCacheAge)
      {
         Task<CalendarSignal[]> task;
         lock (Cache)
         {
            // Times are written with the invariant culture, so the key for the same span does not
            // depend on the thread's culture; each duration becomes "begin end" on its own line.
            var durationsString = string.Join("\n", duration.Durations.Select(d => $"{d.BeginTime.ToString(System.Globalization.CultureInfo.InvariantCulture)} {d.EndTime.ToString(System.Globalization.CultureInfo.InvariantCulture)}"));
            var addCalendarString = string.Join("\n", additionalCalendarsToLoad);
            // The cancellation token and maxCacheAge are not part of the key, so a reused entry
            // keeps the token and expiry it was created with.
            var key = $"{durationsString}\n\n{loadPrivateOutlookCalendarItems}\n\n{expandOutlookRecurrences}\n\n{addCalendarString}";
            var now = DateTime.UtcNow;

            CacheEntry existingData = null;
            Cache.TryGetValue(key, out existingData);
            // An entry is reused only while it is fresh and its task did not fail or cancel.
            // A running load is shared as it is; Result is read only once the load has completed.
            if (existingData != null && existingData.BestBeforeDate >= now && !(existingData.DataTask.Status == TaskStatus.Faulted || existingData.DataTask.Status == TaskStatus.Canceled) && (existingData.DataTask.Status != TaskStatus.RanToCompletion || existingData.DataTask.Result != null))
            {
               task = existingData.DataTask;
            }
            else
            {
               var newDataTask = Task.Factory.StartNew(() => OutlookCalendar.GetOutlookData(cancellationToken, duration, loadPrivateOutlookCalendarItems, expandOutlookRecurrences, additionalCalendarsToLoad.ToArray()), cancellationToken).DebugWriteExceptions();
               // The expiry is fixed when the load starts, not when it ends: with maxCacheAge of
               // five minutes, a load started at 10:00 is reusable until 10:05 however long it
               // runs.
               Cache[key] = new CacheEntry(now + maxCacheAge, newDataTask);
               task = newDataTask;
            }
         }
         return task;
      }

      private class CacheEntry
      {
         public CacheEntry(DateTime bestBeforeDate, Task<CalendarSignal[]> dataTask)
         {
            BestBeforeDate = bestBeforeDate;
            DataTask = dataTask;
         }

         public DateTime BestBeforeDate { get; private set; }

         public Task<CalendarSignal[]> DataTask { get; private set; }
      }
   }
}
