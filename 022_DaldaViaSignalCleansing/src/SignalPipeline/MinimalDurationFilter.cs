using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A filter used to remove duration signals that are not longer than the minimal duration.
    /// </summary>
    public class MinimalDurationFilter : PipelineElement
    {
        #region Public Methods

        /// <summary>
        /// Constructs a minimal-duration-filter.
        /// </summary>
        public MinimalDurationFilter()
        {
            // Default is five minutes.
            this.MinimalDuration = new TimeSpan(0, 5, 0);
        }

        /// <summary>
        /// Gets or sets the minimal duration the duration signal should have (exclusive).
        /// </summary>
        public TimeSpan MinimalDuration { get; set; }

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // The comparison is strict: a 09:00–09:05 signal is dropped, while 09:00–09:06 is
            // kept. A null BeginTime or EndTime makes the cast throw.
            return source.Where(s => (DateTime)s.GetMember("EndTime") - (DateTime)s.GetMember("BeginTime") > this.MinimalDuration);
        }

        #endregion Public Methods
    }
}
