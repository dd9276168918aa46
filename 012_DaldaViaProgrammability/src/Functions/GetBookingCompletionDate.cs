/*
 * Yields the booking completion date by evaluating an expression string stored in the global
 * setting APP_BookingCompletionDateExpression. In a query, Substitute replaces the call with a
 * literal that is computed once when the query is processed. GetExpressionTree instead builds an
 * in-memory call to Main, with its parameter mapped by InMemoryFunctionLinker. Both paths rely on
 * Main.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel.Composition;

using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;
using Environment = DaldaVia.Data.Environment;

namespace DaldaVia.Programmability.Functions
{
    class GetBookingCompletionDate : SelfSubstitutingFunction
    {
        internal GetBookingCompletionDate() { }

        internal GetBookingCompletionDate(DataContext context) : base(context) { }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime);
        }

        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            return AstLiteral.CreateTokenFromClrValue(Main(Context.Environment));
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            return true;
        }

        protected internal override bool IsEvaluatable(params object[] args)
        {
            return true;
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // Casting Main to a delegate gives the MethodInfo of the instance method, so the call
            // built below is bound to this object through Expression.Constant.
            MethodInfo mi = ((Func<Environment, DateTime>)Main).Method;
            var sourceContext = function.FindAncestor<ISourceContextProvider>().SourceContext;
            Expression[] args = InMemoryFunctionLinker.MapMethodParameters(function, param, EnvironmentParameter, ExpressionParameters, IgnorePermissions, modelEntity, mi, sourceContext);

            return Expression.Call(Expression.Constant(this), mi, args);
        }


        internal DateTime Main(Environment environment)
        {
            // When the environment or its global settings are missing, or when the setting is
            // absent or empty, Epoch is returned instead of null, which fits the non-nullable
            // DateTime return type.
            if (environment == null || environment.GlobalSettings == null)
            {
                return Constants.Epoch;
            }
            if (environment.GlobalSettings.Entity.Properties.Contains("APP_BookingCompletionDateExpression"))
            {
                string expression = environment.GlobalSettings.GetMember("APP_BookingCompletionDateExpression")?.ToString();
                if (string.IsNullOrEmpty(expression))
                {
                    return Constants.Epoch;
                }
                return ExpressionCompiler.Evaluate<DateTime>(expression, environment, null);
            }
            return Constants.Epoch;
        }

    }
}
