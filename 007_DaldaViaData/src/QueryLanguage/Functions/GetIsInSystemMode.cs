/*
 * Exposes, as a boolean function with no arguments, whether the model of the environment's parent
 * context is in system mode.
 */
using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;



namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class GetIsInSystemMode : InMemoryFunction
    {
        internal GetIsInSystemMode()
        {
        }

        internal GetIsInSystemMode(DataContext context) : base(context)
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            return Expression.Call(new Func<Environment, bool>(IsInSystemMode).Method, EnvironmentParameter);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 1)
            {
                return false;
            }

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(bool);
        }

        protected internal override bool IsEvaluatable(params object[] args)
        {
            // Always true, whatever the arguments, so the call counts as evaluatable.
            return true;
        }

        private static bool IsInSystemMode(Environment environment)
        {
            // Each link is checked in turn, so a missing environment, context or model yields
            // false instead of throwing.
            return environment != null && environment.ParentContext != null && environment.ParentContext.Model != null && environment.ParentContext.Model.IsSystemMode;
        }

    }
}
