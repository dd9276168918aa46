/*
 * Builds the expression for a query function that takes one string and returns a boolean. Validate
 * accepts exactly one argument of CLR type string, and GetExpressionTree translates it and emits a
 * static call to CoFXVersion.GreaterOrEqual with that string.
 */
using System;
using System.Linq.Expressions;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class VersionGreaterOrEqual : AbstractFunction
    {
        internal VersionGreaterOrEqual()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type type = null;
            Expression expression = ((DaldaViaCommonTree)function.Children[1]).ConvertToExpressionTree(param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);

            // The Func<string, bool> delegate only supplies the MethodInfo; the call is static, so
            // the instance expression is null.
            return Expression.Call(null, new Func<string, bool>(CoFXVersion.GreaterOrEqual).Method, expression);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2) return false;

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false;

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(bool);
        }
    }
}
