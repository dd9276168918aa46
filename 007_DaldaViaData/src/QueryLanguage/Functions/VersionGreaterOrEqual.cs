/*
 * Validates a call with one string argument and translates it into a call to
 * CoFXVersion.GreaterOrEqual, which returns a bool for the given version string. The version
 * argument is translated as an ordinary expression, without ExpressionParameters, so it need not
 * be a literal as long as its type is string.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Checks if FX is greater than or equal to the given version
    /// </summary>
    internal class VersionGreaterOrEqual : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VersionGreaterOrEqual"/> class.
        /// </summary>
        internal VersionGreaterOrEqual()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type clrType = null;
            ITree version = function.Children[1];
            Expression ver = ExpressionTreeTranslator.ConvertToExpressionTree(
                (DaldaViaCommonTree)version,
                param,
                this.EnvironmentParameter,
                modelEntity,
                out clrType,
                this.IgnorePermissions);

            // The MethodInfo is taken from a typed delegate, so the compiler checks the string to
            // bool signature.
            Func<string, bool> func = CoFXVersion.GreaterOrEqual;
            var method = func.Method;

            return Expression.Call(null, method, ver);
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
            return typeof(bool);
        }
    }
}
