/*
 * Registers a string-valued function that has no in-memory form. IsEvaluatable reports false and
 * GetExpressionTree always throws NotSupportedException. Validate accepts any arguments.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Soundex
    /// </summary>
    internal class Soundex : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Soundex"/> class.
        /// </summary>
        internal Soundex()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            throw new NotSupportedException("Function is not supported in-memory");
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            return true;
        }

        /// <inheritdoc />
        protected internal override bool IsEvaluatable(params object[] args)
        {
            return false;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }
    }
}
