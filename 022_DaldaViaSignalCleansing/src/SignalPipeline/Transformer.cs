using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A pipeline element that transforms data based on a transforming expression.
    /// </summary>
    public class Transformer : PipelineElement
    {
        #region Private Fields

        /// <summary>
        /// The current transformation function.
        /// </summary>
        private Action<EntityObject> mappingFunction = s => { };

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // Lazy. The mapping runs each time the result is enumerated, and it reads the field at
            // that moment, so a later Register also applies.
            return source.Select
                (s =>
                    {
                        this.mappingFunction(s);
                        return s;
                    }
                );
        }

        /// <summary>
        /// Registers the expression to transform the data with.
        /// </summary>
        /// <param name="func">The transforming action to apply to the data.</param>
        public void Register(Action<EntityObject> func)
        {
            var cur = this.mappingFunction;
            // Chains the actions, so registered actions run in the order they were registered,
            // each after the previous one.
            this.mappingFunction = (s) => { cur(s); func(s); };
        }

        #endregion Public Methods
    }
}
