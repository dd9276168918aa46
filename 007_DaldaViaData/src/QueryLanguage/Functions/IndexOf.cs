/*
 * Finds where one string occurs inside another and reports the position counting from 1, with 0
 * meaning not found.
 */
using System;
using System.Linq.Expressions;



namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class IndexOf : AbstractFunction
    {
        internal IndexOf()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DataModel.ModelEntityBase modelEntity)
        {
            Type funcClrReturnType;
            var textNode = function.Children[1];
            var searchNode = function.Children[2];
            var textExpression = ExpressionTreeTranslator.ConvertToExpressionTree(textNode as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out funcClrReturnType, IgnorePermissions);
            var searchExpression = ExpressionTreeTranslator.ConvertToExpressionTree(searchNode as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out funcClrReturnType, IgnorePermissions);
            // The helper is bound through a delegate's Method, so the call is static and has a
            // null target.
            return Expression.Call(null,
                                   new Func<String, String, Int32>(IndexOfString).Method,
                                   textExpression,
                                   searchExpression);
        }

        protected internal override bool Validate(AstFunction function, DataModel.ModelElement modelElement)
        {
            if (function.Children.Count != 3)
            {
                return false;
            }

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string) || ((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(string))
            {
                return false;
            }
            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }

        /// <summary>
        /// Adds 1 to String.IndexOf, which returns -1 when the search string is absent. Text "abc"
        /// with "b" gives 2, with "z" gives 0, and with an empty search string gives 1.
        /// String.IndexOf(string) compares culture-sensitively under the current culture.
        /// </summary>
        private static Int32 IndexOfString(String text, String searchItem)
        {
            if (text == null)
            {
                return 0;
            }
            return text.IndexOf(searchItem) + 1;
        }
    }
}
