using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A filter used to remove data that falls outside the accumulated durations.
    /// </summary>
    public class RemovePointsOutsideDurationsFilter : PipelineElement
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the expanded durations to be used for removing the datapoints outside them.
        /// </summary>
        public IEnumerable<EntityObject> Durations { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // Lazy. Durations is read only when the result is enumerated, not when Process is
            // called.
            return source.Where(s => IsWithinADuration(s));
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Test if the point falls within one of the expanded durations.
        /// </summary>
        /// <param name="s">The point to test.</param>
        /// <returns>Flag indicating if the point falls within one of the expanded durations.</returns>
        private bool IsWithinADuration(EntityObject s)
        {
            // If Durations is empty, every point is removed; if it is null, enumeration throws.
            foreach (var d in this.Durations)
            {
                var beginTime = (DateTime)d.GetMember("BeginTime");
                var endTime = (DateTime)d.GetMember("EndTime");
                var eventTime = (DateTime)s.GetMember("EventTime");

                // Both ends are inclusive. With a duration from 09:00 to 10:00, points at 09:00
                // and 10:00 are kept, but one at 10:01 is not.
                if (eventTime >= beginTime && eventTime <= endTime)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion Private Methods
    }
}
