/*
 * Supplies the current user's timesheet spans as DurationSignal items through a TimerangeCache.
 * Invalidate, LoadAsync and Prefetch pass straight to the cache, and Load supplies the query that
 * fills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Cache
{
    public class TimesheetDurationCache
    {
        public TimesheetDurationCache( DataContext dataContext )
        {
            this.DataContext = dataContext;
            // An item counts as intersecting a begin and end when it overlaps them, with touching
            // endpoints included.
            this.Cache = new TimerangeCache<DurationSignal>( ( d, dur ) => d.Intersects( dur ), (d, beg, end ) => d.EndTime >= beg && d.BeginTime <= end, this.Load );
        }

        private TimerangeCache<DurationSignal> Cache { get; set; }
        private DataContext DataContext { get; set; }

        public void Invalidate()
        {
            this.Cache.Invalidate();
        }

        public void LoadAsync( MultiDuration duration, Action<DurationSignal[]> completed )
        {
            this.Cache.LoadAsync( duration, completed );
        }

        public void Prefetch( DateTime beginTime, DateTime endTime )
        {
            this.Cache.Prefetch( beginTime, endTime );
        }

        private void Load( DateTime beginTime, DateTime endTime, Action<DateTime, DateTime, DurationSignal[]> completed )
        {
            var parameters = new QueryParameter[] { 
                new QueryParameter("@BeginTime", beginTime),
                new QueryParameter("@EndTime", endTime)
            };

            // Selects rows overlapping the range, with the end treated as exclusive, and leaves
            // out rows whose IsDurationTimesheet is true.
            const string QUERY = "From T In Timesheet Where T.UserDetail = Environment.CurrentUser.UserDetailUuid And T.EndTime >= @BeginTime And T.BeginTime < @EndTime And (T.IsDurationTimesheet = Null Or T.IsDurationTimesheet = False) Select New With { T.BeginTime, T.EndTime }";

            var result = new List<DurationSignal>();
            // Rows are collected as they arrive and passed to the cache with the original bounds.
            // On error the cache gets an empty array, so waiting callers are still answered.
            this.DataContext.SelectAsync( QUERY, parameters ).Subscribe( n => result.Add( new DurationSignal( (DateTime)n.GetMember( "BeginTime" ), (DateTime)n.GetMember( "EndTime" ) ) ), e => completed( beginTime, endTime, new DurationSignal[0] ), () => completed( beginTime, endTime, result.ToArray() ) );
        }
    }
}
