using System;
using System.Collections.Generic;

namespace DaldaVia.SignalCleansing
{
    /// <summary>
    /// Defines a class that describes a particular pipeline.
    /// </summary>
    public class PipelineMeta
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the result-key for the pipeline.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Gets or sets the source-key for the pipeline.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the type of the pipeline.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Gets or sets the dependencies for the pipeline.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Dependencies { get; set; }

        #endregion Public Properties
    }
}
