using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.SignalCleansing.SignalPipeline;

namespace DaldaVia.SignalCleansing
{
    /// <summary>
    /// A base class for all classes that provide signals for a cleansing process.
    /// </summary>
    public abstract class SignalProvider
    {
        #region Protected Static Methods

        /// <summary>
        /// Creates the read expression for fetching signals.
        /// </summary>
        /// <param name="entityName">The name of the entity to fetch from.</param>
        /// <param name="durationSignal">Flag indicating if the signal is a duration signal.</param>
        /// <param name="finalized">Flag indicating if the signal needs to be finalized.</param>
        /// <returns>The read expression.</returns>
        protected static string CreateSignalQuery(string entityName, bool durationSignal, bool finalized)
        {
            // Duration signals are ordered by BeginTime and point signals by EventTime, in both
            // cases after the lineage's BeginTime.
            var signalTimeExpression = durationSignal ? "BeginTime" : "EventTime";
            var isFinalized = finalized ? "True" : "False";

            // entityName is inserted into the query text as it stands, so it must be a valid
            // entity name.
            return $"From S In {entityName}.Include(\"Lineage\") Where S.Finalized = {isFinalized} Order By S.Lineage.BeginTime, S.{signalTimeExpression} Select S";
        }
        #endregion Protected Static Methods

        #region Public Methods

        /// <summary>
        /// Checks if the provider is installed in the data-context.
        /// </summary>
        /// <param name="dc">The data-context to work with.</param>
        /// <returns>A flag indicating if the provider is installed.</returns>
        public abstract bool IsInstalled(DataContext dc);

        /// <summary>
        /// Fetches the signals for cleansing.
        /// </summary>
        /// <param name="dc">The data-context to work with.</param>
        /// <param name="maxSignals">The maximum amount of signals to be fetched. No limit if the amount is smaller than one.</param>
        /// <returns>The list of signals.</returns>
        public abstract IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals);

        /// <summary>
        /// Gets the post-processing element for the signal.
        /// </summary>
        /// <returns>The post-processing element to use.</returns>
        public virtual SignalPipeline.PipelineElement GetPostProcessingElement()
        {
            return new SignalPipeline.PassThru();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Fetches the signals for cleansing from the database set.
        /// </summary>
        /// <param name="dc">The data-context to work with.</param>
        /// <param name="maxSignals">The maximum amount of signals to be fetched. No limit if the amount is smaller than one.</param>
        /// <param name="entityName">The name of the entity to fetch.</param>
        /// <param name="durationSignal">Flag indicating if the signal is a duration signal.</param>
        /// <param name="cleanFinalized">Flag indicating if previous signals that are finalized should be cleansed as well.</param>
        /// <param name="deleteFinalized">Flag indicating if the finalized signals should be deleted.</param>
        /// <param name="copyConvertSignal">The function to copy and convert the raw data signals.</param>
        /// <returns>The list of read data signals.</returns>
        protected IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals, string entityName, bool durationSignal, bool cleanFinalized, bool deleteFinalized, Func<DataContext, EntityObject, EntityObject> copyConvertSignal)
        {
            // Runs first so that signals from earlier sessions already count as finalized in the
            // query below.
            if (cleanFinalized)
            {
                this.CleanFinalizedFlags(dc, entityName);
            }

            IEnumerable<EntityObject> rawSource;
            var query = CreateSignalQuery(entityName, durationSignal, true);
            // A value of zero or below means no limit.
            if (maxSignals > 0)
            {
                rawSource = dc.SelectTop(query, maxSignals);
            }
            else
            {
                rawSource = dc.Select(query);
            }

            if (durationSignal)
            {
                // Duration signals are clamped to their lineage before they are copied.
                rawSource = new CleanTimeStamps().Process(rawSource);
            }

            // ToList runs the copy now, before the raw finalized rows are deleted below.
            var retVal = rawSource.Select(s => copyConvertSignal(dc, s)).ToList();

            if (deleteFinalized)
            {
                // Only the raw rows are deleted; the copies in retVal are what gets returned.
                rawSource.Where(s => (bool)s.GetMember("Finalized")).ToList().ForEach((s) =>
                {
                    dc.DeleteObject(s);
                });
            }
                
            // While finalized signals remain, only they are returned.
            if (retVal.Count() > 0)
            {
                return retVal;
            }

            // Fallback: the unfinalized signals of the current session. maxSignals does not apply
            // here, nothing is deleted, and the copy runs lazily when the caller enumerates the
            // result.
            query = CreateSignalQuery(entityName, durationSignal, false);
            rawSource = dc.Select(query);

            if (durationSignal)
            {
                rawSource = new CleanTimeStamps().Process(rawSource);
            }

            return rawSource.Select(s => copyConvertSignal(dc, s));
        }

        /// <summary>
        /// Sets the finalized flag for all signals that are not of the last data-acquisition process to true.
        /// </summary>
        /// <param name="dc">The data-context to work with.</param>
        /// <param name="entityType">The type of entity that will be cleaned.</param>
        protected void CleanFinalizedFlags(DataContext dc, string entityType)
        {
            // The newest lineage by BeginTime is treated as the current session.
            var lastLineage = dc.SelectSingle("From L In SignalLineage Order By L.BeginTime Desc Select L");
            // Every unfinalized signal from any other lineage is marked finalized, and each one is
            // saved separately.
            dc.Select($"From S In {entityType} Where S.Lineage.SignalLineageUuid <> @LineageUuid And S.Finalized = False Select S", new[] { new QueryParameter("@LineageUuid", lastLineage.ObjectUuid) }).ToList().ForEach((s) =>
            {
                s.SetMember("Finalized", true);
                dc.SaveObject(s);
            });
        }

        #endregion Protected Methods
    }
}
