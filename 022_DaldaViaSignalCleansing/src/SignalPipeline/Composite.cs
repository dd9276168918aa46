using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A pipeline element that acts as a composite for one or multiple other pipeline elements.
    /// </summary>
    public class Composite : PipelineElement
    {
        #region Private Fields

        /// <summary>
        /// The list is exposed as it is, so callers add elements directly. Their order is the
        /// processing order.
        /// </summary>
        private List<PipelineElement> elements = new List<PipelineElement>();

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the list of pipeline elements defined within the composite.
        /// </summary>
        public List<PipelineElement> Elements
        {
            get { return this.elements; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // With no elements, the input is returned unchanged.
            var retVal = source;

            foreach (var e in this.elements)
            {
                // Each element receives the previous element's output, so a filter placed before a
                // transformer spares the transformer the dropped items.
                retVal = e.Process(retVal);
            }

            return retVal;
        }

        #endregion Public Methods
    }
}
