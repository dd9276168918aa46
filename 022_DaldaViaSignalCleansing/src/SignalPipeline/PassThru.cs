using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A pipeline element that does not do anything.
    /// </summary>
    public class PassThru : PipelineElement
    {
        #region Public Methods

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // Returns the input instance unchanged; this is the default element used by
            // SignalProvider.
            return source;
        }

        #endregion Public Methods
    }
}
