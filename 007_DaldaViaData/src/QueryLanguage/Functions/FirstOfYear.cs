/*
 * Builds the expression for a query function that maps a date and time to the first day of its
 * year. The argument is translated and, when its type is nullable, unwrapped through Value. Its
 * Year then goes to the DateTime(int, int, int) constructor with month 1 and day 1, which gives
 * midnight on January 1 of that year.
 */
using System;
using System.Linq.Expressions;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using Antlr.Runtime.Tree;
using System.Reflection;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class FirstOfYear : AbstractFunction
    {
        internal FirstOfYear()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type type = typeof(DateTime?);
            // The out parameter overwrites the initial value of type with the translated
            // argument's type, and that type decides whether the unwrap below happens.
            Expression exp = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions, this.ExpressionParameters);

            ConstructorInfo constructorInfo = typeof(DateTime).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int) });

            MethodInfo methodGetValue = typeof(DateTime?).GetMethod("get_Value");
            MethodInfo methodGetYear = typeof(DateTime).GetMethod("get_Year");

            // Calling Value on a null DateTime? throws InvalidOperationException at run time, so a
            // null argument does not yield null.
            if(type.IsNullableType())
                exp = Expression.Call(exp, methodGetValue);

            return Expression.New(constructorInfo,
                    new Expression[]
                    {
                        Expression.Call(exp, methodGetYear),
                        Expression.Constant(1),
                        Expression.Constant(1)
                    });
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // && binds tighter than ||, so this fails when the count is not 2 or when the argument
            // is neither DateTime? nor DateTime.
            if (function.Children.Count != 2 || ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime?) && ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime))
                return false;
        
            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime?);
        }
    }
}
