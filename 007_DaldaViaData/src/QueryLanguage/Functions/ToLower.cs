/*
 * Validates a call with one string argument and translates it into a call to ToLowerString, which
 * lower-cases the text with the invariant culture. The result does not depend on the current
 * culture: "I" becomes "i" even under a Turkish culture. The argument is translated without
 * passing ExpressionParameters.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Converts a string to lower invariant case
    /// </summary>
    internal class ToLower : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToLower"/> class.
        /// </summary>
        internal ToLower()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            ITree inputTree = function.Children[1];
            Type clrType = null;
            // The input is translated without ExpressionParameters, unlike the number and date
            // functions in this document.
            var inputNode = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)inputTree, param, this.EnvironmentParameter, modelEntity, out clrType, this.IgnorePermissions);

            Func<string, string> func = ToLowerString;
            MethodInfo mi = func.Method;

            // The input expression is passed unchanged, so it has to be typed string for the call
            // to bind.
            return Expression.Call(null, mi, inputNode);
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2)
            {
                return false;
            }

            // The type must be exactly string, and an argument whose CLR type is still unknown is
            // rejected.
            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        /// <summary>
        /// Converts the input string to all lower case.
        /// </summary>
        /// <param name="text">Input string</param>
        /// <returns>Lower cased string</returns>
        private static string ToLowerString(string text)
        {
            // A null text throws NullReferenceException when the tree is evaluated.
            return text.ToLowerInvariant();
        }
    }
}
