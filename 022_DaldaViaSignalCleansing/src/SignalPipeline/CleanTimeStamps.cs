using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A pipeline element that can be used to clean the timestamps of the signal to the timestamps of the lineage.
    /// </summary>
    public class CleanTimeStamps : PipelineElement
    {
        #region Public Methods

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // Changes the signal objects in place and returns the same sequence. For example, with
            // a lineage ending at 10:00, a signal from 09:50 to 10:20 becomes 09:50–10:00, and a
            // signal from 10:05 with no end becomes 10:00–10:00.
            source.ToList().ForEach((e) =>
            {
                // Use the endtime from the lineage if the endtime on the signal is missing or overshoots it.
                var dataItemLineage = (EntityObject)e.GetMember("Lineage");
                if (e.GetMember("EndTime") == null || (DateTime)e.GetMember("EndTime") > (DateTime)dataItemLineage.GetMember("EndTime"))
                {
                    e.SetMember("EndTime", dataItemLineage.GetMember("EndTime"));
                }

                // Use the endtime from the lineage if the begintime on the signal overshoots it.
                if ((DateTime)e.GetMember("BeginTime") > (DateTime)dataItemLineage.GetMember("EndTime"))
                {
                    // Runs after the EndTime step, so a signal beginning after the lineage end
                    // ends up with BeginTime equal to the lineage EndTime.
                    e.SetMember("BeginTime", dataItemLineage.GetMember("EndTime"));
                }
            });

            return source;
        }

        #endregion Public Methods
    }
}
