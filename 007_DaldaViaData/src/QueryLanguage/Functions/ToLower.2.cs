/*
 * Builds the expression for a query function that lowercases a string. Validate accepts exactly
 * one argument of CLR type string. GetExpressionTree translates it and emits a static call to
 * ToLowerString, which lowercases with the invariant culture, so the result does not depend on the
 * current culture.
 */
using System;
using System.Data.SqlTypes;
using System.Linq.Expressions;
using Antlr.Runtime.Tree;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class ToLower : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the ToLower function.
        /// </summary>
        internal ToLower()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type type = null;
            
            Expression expression = ((DaldaViaCommonTree)function.Children[1]).ConvertToExpressionTree(param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);

            // The delegate only supplies the MethodInfo of ToLowerString; the instance expression
            // is null because the method is static.
            return Expression.Call(null, new Func<string, string>(ToLowerString).Method, expression);
        }
        
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2) return false;

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false;

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        /// <summary>
        /// A null argument throws NullReferenceException from ToLowerInvariant.
        /// </summary>
        static string ToLowerString(string text)
        {
            return text.ToLowerInvariant();
        }
    }
}
