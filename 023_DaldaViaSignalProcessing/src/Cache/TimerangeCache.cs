/*
 * Caches items of type T for one loaded time range and answers range queries from it. Loads are
 * started through the caller's Load delegate, which reports back through Completed. LoadAsync
 * answers at once from CachedData when CachedRange covers the request. It queues the request when
 * a pending load for CachedRange or PrefetchRange covers it, and otherwise widens the range and
 * starts a new load. Prefetch starts a load for a range not yet covered. Completed stores a result
 * whose bounds match a known range and answers queued requests inside it. Shared state is touched
 * only under lockObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.SignalProcessing.Cache
{
    public class TimerangeCache<T>
    {
        /// <summary>
        /// intersectsMultiDuration filters cached items for an immediate answer, and
        /// intersectsDuration filters a load result for each queued request. load must call its
        /// callback with the exact begin and end it was given, since Completed matches results by
        /// those bounds.
        /// </summary>
        public TimerangeCache( Func<T, MultiDuration, bool> intersectsMultiDuration, Func<T, DateTime, DateTime, bool> intersectsDuration, Action<DateTime, DateTime, Action<DateTime, DateTime, T[]>> load )
        {
            this.Requests = new List<RangeRequest>();

            this.IntersectsMultiDuration = intersectsMultiDuration;
            this.IntersectsDuration = intersectsDuration;
            this.Load = load;
        }

        /// <summary>
        /// Range of the main load; CachedData is null while this load is pending and holds its
        /// result afterwards.
        /// </summary>
        private Duration CachedRange { get; set; }

        private Duration PrefetchRange { get; set; }

        private T[] CachedData { get; set; }

        private List<RangeRequest> Requests { get; set; }

        private object lockObject = new object();

        private Func<T, MultiDuration, bool> IntersectsMultiDuration { get; set; }

        private Func<T, DateTime, DateTime, bool> IntersectsDuration { get; set; }

        private Action<DateTime, DateTime, Action<DateTime, DateTime, T[]>> Load { get; set; }

        public void Invalidate()
        {
            lock (this.lockObject)
            {
                this.CachedData = null;

                // Drops the data and reloads the current range. A pending prefetch range wins over
                // the old cached range and becomes CachedRange, so one reload covers it. With
                // neither range set, nothing is loaded.
                Duration cachedRange = null;
                if (this.CachedRange != null)
                {
                    cachedRange = this.CachedRange;
                    this.CachedRange = null;
                }

                if (this.PrefetchRange != null)
                {
                    cachedRange = this.PrefetchRange;
                    this.PrefetchRange = null;
                }

                if (cachedRange != null)
                {
                    this.CachedRange = cachedRange;
                    this.Load( cachedRange.BeginTime, cachedRange.EndTime, Completed );
                }
            }
        }

        public void LoadAsync( MultiDuration duration, Action<T[]> completed )
        {
            DateTime earliestBegin = duration.EarliestBegin;
            DateTime latestEnd = duration.LatestEnd;

            lock (lockObject)
            {
                // Cached data
                if (CachedRange != null && CachedRange.BeginTime <= earliestBegin && CachedRange.EndTime >= latestEnd)
                {
                    // CachedRange is set before its load finishes, so null data here means the
                    // covering load is still pending.
                    if (CachedData == null)
                    {
                        // Nog niet helemaal gevuld, nog even wachten
                        this.Requests.Add( new RangeRequest( earliestBegin, latestEnd, completed ) );
                    }
                    else
                    {
                        var data = this.CachedData.Where( s => this.IntersectsMultiDuration( s, duration ) ).ToArray();
                        // Cached results are delivered on a separate task. Queued requests are
                        // instead answered on the thread that calls Completed.
                        Task.Factory.StartNew( () => completed( data ) ).DebugWriteExceptions();
                    }
					
                    return;
                }

                // Prefetch data
                if (PrefetchRange != null && PrefetchRange.BeginTime <= earliestBegin && PrefetchRange.EndTime >= latestEnd)
                {
                    // Completed will promote this prefetch to CachedRange and answer the queued
                    // request.
                    Requests.Add( new RangeRequest( earliestBegin, latestEnd, completed ) );
                    return;
                }

                // Nog geen data
                this.CachedData = null;
                // After both are cleared, results of earlier loads match neither range in
                // Completed and are not stored.
                this.PrefetchRange = null;

                // The begin moves back 21 days and the end forward 21 days before the
                // FirstDayOfMonth and FirstDayOfWeek(Monday) steps, and the end gets 42 more days.
                // This way nearby later requests fall inside CachedRange.
                DateTime beginTime = earliestBegin.AddDays( -21 ).FirstDayOfMonth().FirstDayOfWeek( DayOfWeek.Monday );
                DateTime endTime = latestEnd.AddDays( 21 ).FirstDayOfMonth().FirstDayOfWeek( DayOfWeek.Monday ).AddDays( 42 );
                this.CachedRange = new Duration( beginTime, endTime );

                this.Requests.Add( new RangeRequest( earliestBegin, latestEnd, completed ) );
                this.Load( beginTime, endTime, this.Completed );
            }
		}

        public void Prefetch(DateTime beginTime, DateTime endTime )
        {
            lock (this.lockObject)
            {
                // A load starts only when neither CachedRange nor the current PrefetchRange
                // contains the range; a new prefetch replaces an earlier pending one.
                if (this.CachedRange == null || this.CachedRange.BeginTime > beginTime || this.CachedRange.EndTime < endTime)
                {
                    if (this.PrefetchRange == null || this.PrefetchRange.BeginTime > beginTime || this.PrefetchRange.EndTime < endTime)
                    {
                        this.PrefetchRange = new Duration( beginTime, endTime );
                        this.Load( beginTime, endTime, this.Completed );
                    }
                }
            }
        }

        private void Completed( DateTime beginTime, DateTime endTime, T[] data )
        {
            List<RangeRequest> completioned = null;
            T[] completionedData = null;

            lock (lockObject)
            {
                // Results are matched by exact begin and end. A result matching neither range is
                // not stored, but it can still answer queued requests it covers.
                if (CachedRange != null && CachedRange.BeginTime == beginTime && CachedRange.EndTime == endTime)
                    CachedData = data;
                else if (PrefetchRange != null && PrefetchRange.BeginTime == beginTime && PrefetchRange.EndTime == endTime)
                {
                    CachedData = data;
                    this.CachedRange = PrefetchRange;
                    this.PrefetchRange = null;
                }

                // Only queued requests whose range this result covers are answered from it.
                var covered = this.Requests.Where( r => r.BeginTime >= beginTime && r.EndTime <= endTime ).ToList();
                if (covered.Count > 0)
                {
                    completioned = covered;
                    completionedData = data;
                    this.Requests = this.Requests.Except( covered ).ToList();
                }
            }

            // Callbacks run after the lock is released, and each request receives only the items
            // intersecting its own begin and end.
            if (completioned != null)
                foreach (var request in completioned)
                    request.Completed( completionedData.Where( s => this.IntersectsDuration( s, request.BeginTime, request.EndTime ) ).ToArray() );
        }

        private class RangeRequest
        {
            public RangeRequest( DateTime beginTime, DateTime endTime, Action<T[]> completed )
            {
                this.BeginTime = beginTime;
                this.EndTime = endTime;
                this.Completed = completed;
            }

            public DateTime BeginTime { get; private set; }

            public DateTime EndTime { get; private set; }

            public Action<T[]> Completed { get; private set; }
        }
    }
}
