using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.SignalCleansing.SignalPipeline
{
    /// <summary>
    /// A pipeline element that filters the data based on criteria expressions.
    /// </summary>
    public class Filter : PipelineElement
    {
        #region Private Fields

        /// <summary>
        /// The current predicate expression.
        /// </summary>
        private Expression<Func<EntityObject, bool>> currentPredicateExpression;

        /// <summary>
        /// The current compiled predicate.
        /// </summary>
        private Func<EntityObject, bool> currentPredicate;

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Constructs a filter instance.
        /// </summary>
        public Filter()
        {
            // Starts by accepting everything, so an instance with no registrations passes all data
            // through.
            currentPredicateExpression = s => true;
            currentPredicate = currentPredicateExpression.Compile();
        }

        /// <summary>
        /// Processes the data.
        /// </summary>
        /// <param name="source">The source data.</param>
        /// <returns>The processed source data.</returns>
        public override IEnumerable<EntityObject> Process(IEnumerable<EntityObject> source)
        {
            // The delegate is read when Process is called. A Register call made after that does
            // not affect a sequence already returned.
            return source.Where(this.currentPredicate);
        }

        /// <summary>
        /// Registers the expression to filter the data on.
        /// </summary>
        /// <param name="predicate">The predicate expression to filter on.</param>
        public void Register(Expression<Func<EntityObject, bool>> predicate)
        {
            var parameter = predicate.Parameters[0];
            // Combines with AND. Each call can only narrow the filter, and predicates run in
            // registration order, stopping at the first false.
            this.currentPredicateExpression = Expression.Lambda<Func<EntityObject, bool>>(Expression.AndAlso(Expression.Invoke(this.currentPredicateExpression, parameter), Expression.Invoke(predicate, parameter)), parameter);
            // Recompiled on every Register call, so Process always uses a compiled delegate.
            this.currentPredicate = this.currentPredicateExpression.Compile();
        }

        #endregion Public Methods
    }
}
