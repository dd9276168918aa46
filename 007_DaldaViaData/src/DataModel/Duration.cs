/*
 * Immutable span between two DateTimes, serialized through its private fields; the constructor
 * rejects a begin later than the end, both property setters always throw, and DurationInHours
 * converts the tick difference to hours.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel
{
    [DataContract]
    public class Duration: IDuration
    {
        [DataMember]
        private DateTime beginTime;
        [DataMember]
        private DateTime endTime;
        public Duration(DateTime beginTime, DateTime endTime)
        {
            if (beginTime > endTime)
            {
                throw new ArgumentException("BeginTime has to be less or equal than endTime.");
            }
            this.beginTime = beginTime;
            this.endTime = endTime;
        }

        public DateTime BeginTime
        {
            get { return beginTime; }
            set { throw new InvalidOperationException("Duration is immutable"); }
        }

        public DateTime EndTime
        {
            get { return endTime; }
            set { throw new InvalidOperationException("Duration is immutable"); }
        }

        public decimal? DurationInHours
        {
            get
            {
                var timeSpan = endTime - beginTime;
                // 36,000,000,000 ticks per hour (10,000,000 per second times 3600): a 90-minute
                // span gives 1.5, exact as decimal.
                return timeSpan.Ticks / 36000000000m;
            }
        }
    }
}
