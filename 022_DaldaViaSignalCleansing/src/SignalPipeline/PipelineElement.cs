using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A base-class for all classes that process data.
    /// </summary>
    public abstract class PipelineElement
    {
        #region Public Methods

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public abstract IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source);

        #endregion Public Methods
    }
}
