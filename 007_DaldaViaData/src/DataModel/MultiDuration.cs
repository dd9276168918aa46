using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Represents a Duration consistig of multiple not adjacent parts
    /// </summary>
    public class MultiDuration
    {
        /// <summary>
        /// The parts are in arbitrary order and may overlap unless flat is true.
        /// </summary>
        private Duration[] durations;

        private bool flat;

        public MultiDuration(DateTime beginTime, DateTime endTime)
        {
            this.durations = new[] { new Duration(beginTime, endTime) };
            this.flat = true;
        }

        public MultiDuration(IEnumerable<IDuration> parts)
        {
            // Parts are copied, so later edits to the inputs do not affect this instance.
            this.durations = parts.Select(d => new Duration(d.BeginTime, d.EndTime)).ToArray();

            this.flat = FastIsFlat(this.durations);
        }

        /// <summary>
        /// flat stays false here, even when the inputs are flat.
        /// </summary>
        public MultiDuration(IEnumerable<MultiDuration> durations)
        {
            this.durations = durations.SelectMany(d => d.Durations).Select(d => new Duration(d.BeginTime, d.EndTime)).ToArray();
        }

        // hook to create a flat MultiDuration without flatten
        private MultiDuration(Duration[] durations, bool flat)
        {
            // The array is stored without copying; callers must give up ownership of it.
            this.durations = durations;
            this.flat = flat;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is flat. 
        /// If the object is flat, all overlapping parts are condensed and 
        /// the durations parts are sorted after the BeginTime from earliest to latest.
        /// </summary>
        /// <value>
        /// <c>true</c> if flat; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// The result of the functions <see cref="Cut"/> and <see cref="Subtract"/> is only guaranteed 
        /// to be correct if the underlying MultiDuration instance is flat.
        /// The parameter of Cut and Subtract are not affected by this behavior as they are always handled 
        /// internally as flat.
        /// As described above, a flat-structure 'X' is not neccessarily flat anymore if one adds, removes or 
        /// modifies parts, thus the property is reset (IsFlat = false). To regain the flat-state 
        /// use the function <see cref="Flatten"/>.
        /// </remarks>
        public bool Flat
        {
            get { return this.flat; }
        }

        /// <summary>
        /// Gets the durations.
        /// </summary>
        /// <value>
        /// The durations.
        /// </value>
        public IEnumerable<IDuration> Durations
        {
            get { return this.durations.Cast<IDuration>(); }
        }

        /// <summary>
        /// Gets the begin time.
        /// </summary>
        /// <value>
        /// The begin time.
        /// </value>
        public DateTime EarliestBegin
        {
            get
            {
                if (this.durations.Length == 1)
                {
                    // avoid Sort for one-element set
                    return durations[0].BeginTime;
                }

                return this.durations.OrderBy(d => d.BeginTime).First().BeginTime;
            }
        }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public DateTime LatestEnd
        {
            get
            {
                if (this.durations.Length == 1)
                {
                    // avoid Sort for one-element set
                    return durations[0].EndTime;
                }

                return this.durations.OrderByDescending(d => d.EndTime).First().EndTime;
            }
        }

        /// <summary>
        /// Gets the sum of time of all parts.
        /// </summary>
        /// <value>
        /// The total time.
        /// </value>
        public TimeSpan TotalTime
        {
            get
            {
                // ReSharper disable once SimplifyLinqExpression
                return this.durations.Aggregate(default(TimeSpan), (agg, cur) => agg + (cur.EndTime - cur.BeginTime));
            }
        }

        /// <summary>
        /// Determines whether the specified timestamp is inside the multi-duration. 
        /// In case of the timestamp lays on the border of a part the result is true.
        /// </summary>
        /// <param name="timeStamp">The timestamp.</param>
        /// <returns></returns>
        public bool IsInside(DateTime timeStamp)
        {
            if (this.durations.Length == 1)
            {
                // avoid iteration for one-element set
                return (durations[0].BeginTime <= timeStamp && timeStamp <= durations[0].EndTime);
            }

            return this.durations.Any(d => (d.BeginTime <= timeStamp && timeStamp <= d.EndTime));
        }

        /// <summary>
        /// Determines whether the specified timestamp intersects the multi-duration.
        /// In case of the timestamp lays on the border of a part the result is true.
        /// </summary>
        /// <param name="begin">The begin.</param>
        /// <param name="end">The end.</param>
        /// <returns>
        ///   <c>true</c> if the given timestamp intersects the multi-duration; otherwise, <c>false</c>.
        /// </returns>
        public bool Intersects(DateTime begin, DateTime end)
        {
            if (this.durations.Length == 1)
            {
                // avoid iteration for one-element set
                return (end >= durations[0].BeginTime && begin <= durations[0].EndTime);
            }

            return this.durations.Any(d => end >= d.BeginTime && begin <= d.EndTime);
        }

        /// <summary>
        /// Determines whether the specified timestamp intersects the multi-duration.
        /// In case of the timestamp lays on the border of a part the result is true.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <returns>
        ///   <c>true</c> if the given timestamp intersects the multi-duration; otherwise, <c>false</c>.
        /// </returns>
        public bool Intersects(IDuration duration)
        {
            return this.Intersects(duration.BeginTime, duration.EndTime);
        }

        /// <summary>
        /// Flattens the object. 
        /// If the object is flat, all overlapping parts are condensed and 
        /// the durations parts are sorted after the BeginTime from earliest to latest.
        /// </summary>
        public void Flatten()
        {
            List<Duration> flattenResult = new List<Duration>();

            // Sweep line: each part becomes a begin event and an end event; a merged part spans
            // from a depth of 0 to 1 until the depth returns to 0.
            var flatteningEvents = new FlattenEvent<object>[this.durations.Length * 2];

            for (var i = 0; i < this.durations.Length; i++)
            {
                var current = this.durations[i];
                flatteningEvents[i * 2].TimeStamp = current.BeginTime;
                flatteningEvents[i * 2].Begin = true;
                flatteningEvents[i * 2 + 1].TimeStamp = current.EndTime;
                flatteningEvents[i * 2 + 1].Begin = false;
            }

            // At equal times, begins sort before ends, so touching parts merge: 8-10 and 10-12
            // become 8-12.
            var orderedEvents = (from s in flatteningEvents orderby s.TimeStamp select s).ThenBy((s) => (!s.Begin)).GetEnumerator();

            int intervals = 0;
            DateTime currentBegin = default(DateTime);

            while (orderedEvents.MoveNext())
            {
                if (orderedEvents.Current.Begin)
                {
                    intervals++;
                    if (intervals == 1)
                    {
                        currentBegin = orderedEvents.Current.TimeStamp;
                    }
                }
                else
                {
                    intervals--;
                    if (intervals == 0)
                    {
                        flattenResult.Add(new Duration(currentBegin, orderedEvents.Current.TimeStamp));
                    }
                }
            }

            // create the new durations
            this.durations = flattenResult.ToArray();

            // don't use the 'default' setter here as this also resets the property.
            // in fact the object is flat after the call.
            this.flat = true;
        }

        /// <summary>
        /// Extracts all durations of this multiduration, which are inside of the <paramref name="source"/>.
        /// The durations are cropped by their intersection.
        /// </summary>
        /// <param name="source">The source which tells what is cut out.</param>
        /// <returns>A new multiduration with the characteristics above.</returns>
        [Obsolete("Use MultiDuration.And instead. Cut does not offer consistent naming compared to 'and', 'or' and 'subtract'.")]
        public MultiDuration Cut(MultiDuration source)
        {
            return this.And(source);
        }

        /// <summary>
        /// Extracts all durations of this multiduration, which are inside of the <paramref name="source"/>.
        /// The durations are cropped by their intersection.
        /// </summary>
        /// <param name="other">The source which tells what is cut out.</param>
        /// <returns>
        /// A new multiduration with the characteristics above.
        /// </returns>
        public MultiDuration And(MultiDuration other)
        {
            var flatSelf = this;
            if (!flatSelf.Flat)
            {
                // A copy is flattened so this instance and the caller's argument are left
                // unchanged.
                flatSelf = new MultiDuration(flatSelf.Durations);
                flatSelf.Flatten();
            }

            var flatOther = other;
            if (!flatOther.Flat)
            {
                flatOther = new MultiDuration(flatOther.Durations);
                flatOther.Flatten();
            }

            // Result parts come out in time order and disjoint, yet flat is not set on the new
            // instance.
            return new MultiDuration(And<IDuration, IDuration>(new List<IDuration[]>
            {
                flatSelf.Durations.ToArray(),
                flatOther.Durations.ToArray()
            },
            ExtractTimes,
            (b, e) => new Duration(b, e),
            CancellationToken.None));
        }

        /// <summary>
        /// Combines the durations of this multiduration with those of <paramref name="other"/>.
        /// Overlapping durations are merged.
        /// </summary>
        /// <param name="other">The multiduration which is added.</param>
        /// <returns>
        /// A new multiduration covering both multidurations.
        /// </returns>
        public MultiDuration Or(MultiDuration other)
        {
            var flatSelf = this;
            if (!flatSelf.Flat)
            {
                flatSelf = new MultiDuration(flatSelf.Durations);
                flatSelf.Flatten();
            }

            var flatOther = other;
            if (!flatOther.Flat)
            {
                flatOther = new MultiDuration(flatOther.Durations);
                flatOther.Flatten();
            }

            return new MultiDuration(Or<IDuration, IDuration>(new List<IDuration[]>
            {
                flatSelf.Durations.ToArray(),
                flatOther.Durations.ToArray()
            },
            ExtractTimes,
            (b, e) => new Duration(b, e),
            CancellationToken.None));
        }

        /// <summary>
        /// Extracts all durations of this multiduration, which are not covered by the <paramref name="other"/> multiduration.
        /// </summary>
        /// <param name="other">The source which tells what is excluded.</param>
        /// <returns>A new multiduration with the durations which are not covered by <paramref name="other"/>.</returns>
        public MultiDuration Subtract(MultiDuration other)
        {
            var flatSelf = this;
            if (!flatSelf.Flat)
            {
                flatSelf = new MultiDuration(flatSelf.Durations);
                flatSelf.Flatten();
            }

            var flatOther = other;
            if (!flatOther.Flat)
            {
                flatOther = new MultiDuration(flatOther.Durations);
                flatOther.Flatten();
            }

            var result = Subtract<IDuration>(flatSelf.Durations.ToArray(), new List<IDuration[]> { flatOther.Durations.ToArray() }, ExtractTimes, CloneForDuration, CancellationToken.None);
            return new MultiDuration(result);
        }

        /// <summary>
        /// Removes every right interval from each left item. Left events carry Source; right events
        /// have a null Source. Returns null when cancelled.
        /// </summary>
        internal static T[] Subtract<T>(T[] left, List<T[]> right, TimeExtractor<T> extractTimes, Func<T, DateTime, DateTime, T> cloneForDuration, CancellationToken cancellationToken) where T : class
        {
            // A right event's Source is null, which is how it is told apart from a left event in
            // the sweep.
            var flatteningEvents = new FlattenEvent<T>[(left.Length + right.Sum(s => s.Length)) * 2];
            int j = 0;
            foreach (var currentLeft in left)
            {
                DateTime beginTime, endTime;
                extractTimes(currentLeft, out beginTime, out endTime);

                flatteningEvents[j].TimeStamp = beginTime;
                flatteningEvents[j].Begin = true;
                flatteningEvents[j].Source = currentLeft;
                j++;

                flatteningEvents[j].TimeStamp = endTime;
                flatteningEvents[j].Begin = false;
                flatteningEvents[j].Source = currentLeft;
                j++;
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            foreach (var currentList in right)
            {
                foreach (var current in currentList)
                {
                    DateTime beginTime, endTime;
                    extractTimes(current, out beginTime, out endTime);

                    flatteningEvents[j].TimeStamp = beginTime;
                    flatteningEvents[j].Begin = true;
                    j++;

                    flatteningEvents[j].TimeStamp = endTime;
                    flatteningEvents[j].Begin = false;
                    j++;
                }
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            // At equal times the order is begins before ends; among begins, right before left;
            // among ends, left before right. So a left part that touches a right part is treated
            // as covered at that point.
            var orderedEvents = (from s in flatteningEvents orderby s.TimeStamp select s).ThenBy(s => !s.Begin).ThenBy(s => s.Begin ? s.Source != null : s.Source == null).ToArray();

            int intervals = 0;
            List<T> result = new List<T>();
            // Despite its name, this holds the left items that are currently open.
            HashSet<T> currentOpenRights = new HashSet<T>();
            FlattenEvent<T>? endOfRightDurations = null;

            foreach (var current in orderedEvents)
            {
                if (current.Source != null)
                {
                    // left-durations
                    if (current.Begin)
                    {
                        currentOpenRights.Add(current.Source);
                    }
                    else
                    {
                        currentOpenRights.Remove(current.Source);

                        // do not add durations that are a complete subset of right
                        if (intervals == 0)
                        {
                            DateTime beginTime, endTime;
                            extractTimes(current.Source, out beginTime, out endTime);

                            // apply endOfRightDurations from previous right duration if neccessary
                            if (endOfRightDurations.HasValue && endOfRightDurations.Value.TimeStamp > beginTime)
                            {
                                result.Add(cloneForDuration(current.Source, endOfRightDurations.Value.TimeStamp, endTime));
                            }
                            else
                            {
                                result.Add(current.Source);
                            }
                        }
                    }
                }
                else if (current.Begin)
                {
                    intervals++;
                    if (intervals == 1)
                    {
                        // When the first right interval opens, each open left part is cut off at
                        // its begin, again starting no earlier than the previous right end.
                        foreach (var currentOpenLeft in currentOpenRights)
                        {
                            DateTime beginTime, endTime;
                            extractTimes(currentOpenLeft, out beginTime, out endTime);

                            // apply endOfRightDurations from previous right duration if neccessary
                            if (endOfRightDurations.HasValue && endOfRightDurations.Value.TimeStamp > beginTime)
                            {
                                result.Add(cloneForDuration(currentOpenLeft, endOfRightDurations.Value.TimeStamp, current.TimeStamp));
                            }
                            else
                            {
                                result.Add(cloneForDuration(currentOpenLeft, beginTime, current.TimeStamp));
                            }
                            
                        }
                    }
                }
                else
                {
                    intervals--;
                    if (intervals == 0)
                    {
                        endOfRightDurations = current;
                    }
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }
            }

            return result.ToArray();
        }

        private struct FlattenEvent<T> where T : class
        {
            public DateTime TimeStamp { get; set; }

            public bool Begin { get; set; }

            public T Source { get; set; }
        }


        /// <summary>
        /// Intersection across all sources: a range is emitted only while every source has at least
        /// one open part. Example: {8-12} and {10-14} give 10-12.
        /// </summary>
        internal static TResult[] And<TIn, TResult>(List<TIn[]> sources, TimeExtractor<TIn> extractTimes, Func<DateTime, DateTime, TResult> createDuration, CancellationToken cancellationToken) where TIn : class where TResult : class
        {
            var flatteningEvents = new AndEvent[sources.Sum(s => s.Length) * 2];
            int j = 0;
            int currentSource = 0;
            foreach (var currentContainer in sources)
            {
                foreach (var current in currentContainer)
                {
                    DateTime beginTime, endTime;
                    extractTimes(current, out beginTime, out endTime);

                    flatteningEvents[j].Begin = true;
                    flatteningEvents[j].TimeStamp = beginTime;
                    flatteningEvents[j].SourceIndex = currentSource;
                    j++;

                    flatteningEvents[j].Begin = false;
                    flatteningEvents[j].TimeStamp = endTime;
                    flatteningEvents[j].SourceIndex = currentSource;
                    j++;
                }

                currentSource++;
            }

            var orderedEvents = (from s in flatteningEvents orderby s.TimeStamp select s).ThenBy(s => !s.Begin).ToArray();

            List<TResult> result = new List<TResult>();
            int intervals = 0;
            int[] activeIncomeIntervals = new int[sources.Count];
            DateTime currentBegin = DateTime.MinValue;

            foreach (var current in orderedEvents)
            {
                if (current.Begin)
                {
                    // Begin
                    activeIncomeIntervals[current.SourceIndex]++;
                    if (activeIncomeIntervals[current.SourceIndex] == 1)
                    {
                        intervals++;
                        if (intervals == sources.Count)
                        {
                            currentBegin = current.TimeStamp;
                        }
                    } 
                }
                else
                {
                    // End
                    activeIncomeIntervals[current.SourceIndex]--;
                    if (activeIncomeIntervals[current.SourceIndex] == 0)
                    {
                        if (intervals == sources.Count)
                        {
                            // Zero-length overlaps, where ranges only touch, are dropped.
                            if (current.TimeStamp != currentBegin)
                            {
                                result.Add(createDuration(currentBegin, current.TimeStamp));
                            }

                        }

                        intervals--;
                    }
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }
            }

            // create the new ranges
            return result.ToArray();
        }

        /// <summary>
        /// Union of all sources. Ranges that touch merge because begins sort before ends at equal
        /// times.
        /// </summary>
        internal static TResult[] Or<TIn, TResult>(List<TIn[]> sources, TimeExtractor<TIn> extractTimes, Func<DateTime, DateTime, TResult> createDuration, CancellationToken cancellationToken) where TIn : class where TResult : class
        {
            var flatteningEvents = new OrEvent[sources.Sum(s => s.Length) * 2];
            int j = 0;

            foreach (var currentContainer in sources)
            {
                foreach (var current in currentContainer)
                {
                    DateTime beginTime, endTime;
                    extractTimes(current, out beginTime, out endTime);

                    flatteningEvents[j].Begin = true;
                    flatteningEvents[j].TimeStamp = beginTime;
                    j++;

                    flatteningEvents[j].Begin = false;
                    flatteningEvents[j].TimeStamp = endTime;
                    j++;
                }
            }

            var orderedEvents = (from s in flatteningEvents orderby s.TimeStamp select s).ThenBy((s) => (!s.Begin))
                .ToArray();

            int intervals = 0;
            DateTime currentBegin = DateTime.MinValue;
            List<TResult> result = new List<TResult>();

            foreach (var current in orderedEvents)
            {
                if (current.Begin)
                {
                    intervals++;
                    if (intervals == 1)
                    {
                        currentBegin = current.TimeStamp;
                    }
                }
                else
                {
                    intervals--;
                    if (intervals == 0)
                    {
                        result.Add(createDuration(currentBegin, current.TimeStamp));

                    }
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }
            }

            // create the new ranges
            return result.ToArray();
        }

        internal delegate void TimeExtractor<T>(T source, out DateTime beginTime, out DateTime endTime);

        /// <summary>
        /// Prints one duration. The format of the DateTimes depends on whether they lay on the same day.
        /// If <paramref name="beginTime" /> and <paramref name="endTime" /> lay on the same day,
        /// only the time is shown, otherwise a long time format with time (for instance 1/31/2009 2:00 PM - 1/31/2009 3:00 PM).
        /// </summary>
        /// <param name="beginTime">The begin time.</param>
        /// <param name="endTime">The end time.</param>
        /// <returns></returns>
        internal static string Print(DateTime beginTime, DateTime endTime)
        {
            // "T" gives the time only and "G" the date and time, both in the invariant culture;
            // for example "14:00:00 - 15:00:00" when both fall on the same day.
            string format = beginTime.Date == endTime.Date ? "T" : "G";

            return string.Format("{0} - {1}", beginTime.ToString(format, CultureInfo.InvariantCulture), endTime.ToString(format, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Prints the specified duration. The format of the DateTimes depends on whether they lay on the same day.
        /// If <see cref="Duration.BeginTime">BeginTime</see> and <see cref="Duration.EndTime">EndTime</see> lay on the same day,
        /// only the time is shown, otherwise a long time format with time (for instance 1/31/2009 2:00 PM - 1/31/2009 3:00 PM).
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <returns></returns>
        internal static string Print(IDuration duration)
        {
            string format = duration.BeginTime.Date == duration.EndTime.Date ? "T" : "G";

            return string.Format("{0} - {1}", duration.BeginTime.ToString(format, CultureInfo.InvariantCulture), duration.EndTime.ToString(format, CultureInfo.InvariantCulture));
        }

        internal string Print()
        {
            return string.Join(", ", Durations.OrderBy((d) => d.BeginTime).ThenBy((d) => d.EndTime).Select(d => Print(d)));
        }

        /// <summary>
        /// Fast way to detect, if a sorted set of non-overlapping durations is flat.
        /// </summary>
        /// <param name="durations">The durations.</param>
        /// <returns></returns>
        private static bool FastIsFlat(Duration[] durations)
        {
            for (int i = 1; i < durations.Length; i++)
            {
                if (durations[i].BeginTime < durations[i - 1].BeginTime)
                {
                    return false;
                }
            }
            var flatteningEvents = new FlattenEvent<object>[durations.Length * 2];

            for (int i = 0; i < durations.Length; i++)
            {
                var current = durations[i];
                flatteningEvents[i * 2].TimeStamp = current.BeginTime;
                flatteningEvents[i * 2].Begin = true;
                flatteningEvents[i * 2 + 1].TimeStamp = current.EndTime;
                flatteningEvents[i * 2 + 1].Begin = false;
            }

            var orderedEvents = (from s in flatteningEvents orderby s.TimeStamp select s).ThenBy((s) => (s.Begin)).GetEnumerator();

            int intervals = 0;

            while (orderedEvents.MoveNext())
            {
                if (orderedEvents.Current.Begin)
                {
                    intervals++;
                    if (intervals == 2)
                    {
                        return false;
                    }
                }
                else
                {
                    intervals--;
                }
            }

            return true;
        }

        /// <summary>
        /// The source item is ignored; only the new bounds are used.
        /// </summary>
        private static IDuration CloneForDuration(IDuration sourceDuration, DateTime beginTime, DateTime endTime)
        {
            return new Duration(beginTime, endTime);
        }

        private static void ExtractTimes(IDuration source, out DateTime beginTime, out DateTime endTime)
        {
            beginTime = source.BeginTime;
            endTime = source.EndTime;
        }

        private struct AndEvent
        {
            public DateTime TimeStamp { get; set; }

            public bool Begin { get; set; }

            public int SourceIndex { get; set; }
        }

        private struct OrEvent
        {
            public DateTime TimeStamp { get; set; }

            public bool Begin { get; set; }
        }
    }
}
