/*
 * Compiles a three-child number formatting call into an expression tree that turns a decimal value
 * into a string using the current UI culture. Validate fixes the shape before GetExpressionTree
 * runs: the value goes in child 1 and the format string in child 2. GetExpressionTree then picks
 * integer or decimal formatting from the first character of the format.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;



namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class FormatNumber : AbstractFunction
    {
        internal FormatNumber()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // Despite its name, child 1 is the numeric value, and Validate requires it to be
            // decimal or decimal?.
            var cultureNode = function.Children[1];
            // The format is inspected here as node text while the tree is being built;
            // formatExpression below supplies the actual format argument at run time.
            var formatString = function.Children[2].ToString();

            Type type;

            var cultureExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)cultureNode, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
            var formatExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[2], param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);

            MethodInfo toStringMethod = null;

            Expression convertToExpression = null;

            if (formatString.Length > 0)
            {
                // A format starting with d or x in either case, such as "X4", needs an integer, so
                // the value is converted to int and int.ToString(string, IFormatProvider) is
                // bound. Every other format, including an empty one, falls through to decimal,
                // where the format value is checked again at run time.
                if (char.ToLower(formatString[0]) == 'd' || char.ToLower(formatString[0]) == 'x')
                {
                    convertToExpression = Expression.Convert(cultureExpression, typeof(int));
                    
                    toStringMethod = typeof(int).GetMethod("ToString", new[] { typeof(string), typeof(IFormatProvider) });
                }
                
            }

            if (toStringMethod == null)
            {
                convertToExpression = Expression.Convert(cultureExpression, typeof(decimal));

                toStringMethod = typeof(FormatNumber).GetMethod("FormatDecimal", BindingFlags.NonPublic | BindingFlags.Static);
            }
            
            // The culture comes from a call embedded in the tree, so it is read each time the
            // expression runs, not when it is built.
            Expression callExpression = toStringMethod.IsStatic
                ? Expression.Call(toStringMethod, convertToExpression, formatExpression, Expression.Call(null, FunctionHelper.GetCurrentUICultureMethodInfo()))
                : Expression.Call(convertToExpression, toStringMethod, formatExpression, Expression.Call(null, FunctionHelper.GetCurrentUICultureMethodInfo()));
            if (Nullable.GetUnderlyingType(cultureExpression.Type) != null)
            {
                callExpression = Expression.Condition(Expression.Equal(cultureExpression, Expression.Constant(null, cultureExpression.Type)), Expression.Constant(null, typeof(string)), callExpression);
            }
            return callExpression;
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 3)
            {
                return false;
            }

            var cultureType = ((DaldaViaCommonTree)function.Children[1]).GetClrType();
            var formatType = ((DaldaViaCommonTree)function.Children[2]).GetClrType();

            if (cultureType != typeof(decimal?) && cultureType != typeof(decimal))
            {
                return false;
            }

            if (formatType != typeof(string))
            {
                return false;
            }

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        private static string FormatDecimal(decimal value, string format, IFormatProvider provider)
        {
            if (!string.IsNullOrEmpty(format) && (char.ToLower(format[0]) == 'd' || char.ToLower(format[0]) == 'x'))
            {
                return ((int)value).ToString(format, provider);
            }

            return value.ToString(format, provider);
        }
    }
}
