/*
 * Reports, as a string, what kind of data context the query runs in. With an optional mode
 * argument it reports either the web flag or the sandbox environment of the database client
 * instead. GetExpressionTree picks one of two private overloads by argument count and hands the
 * environment to it at run time.
 */
using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;




namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class GetDataContextType : InMemoryFunction
    {
        /// <summary>
        /// The property is static, so one value is shared by every instance and every context in
        /// the process. Only the "Web" mode reads it.
        /// </summary>
        internal static bool IsWeb { get; set; }

        internal GetDataContextType()
        {
        }

        internal GetDataContextType(DataContext context) : base(context)
        {
        }
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            if (function.Children.Count == 2)
            {
                Expression expression;
                Type type;
                expression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
                return Expression.Call(new Func<Environment, string, string>(GetDataContextTypeInternal).Method, EnvironmentParameter, expression);
            }
            else
            {
                return Expression.Call(new Func<Environment, string>(GetDataContextTypeInternal).Method, EnvironmentParameter);
            }
          
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // One child means no argument and two children mean a mode argument; any other count
            // is rejected.
            if (function.Children.Count < 1 || function.Children.Count > 2)
            {
                return false;
            }

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        protected internal override bool IsEvaluatable(params object[] args)
        {
            return true;
        }


        private static string GetDataContextTypeInternal(Environment environment)
        {
            var dataContext = environment.ParentContext as DataContext;
            // Any parent context that is not a DataContext, including null, yields "NotSet".
            return dataContext == null ? "NotSet" : dataContext.DataContextType.ToString();
        }

        private static string GetDataContextTypeInternal(Environment environment, string mode)
        {
            // Mode names match exactly and case-sensitively. A null or unknown mode falls back to
            // the plain data context type, so "web" returns the same as a call without a mode.
            switch (mode)
            {
                case "Web":
                    {
                        if (!IsWeb)
                        {
                            return "NotWeb";
                        }
                        else
                        {
                            return "Web";
                        }
                    }
                case "SandboxEnvironment":
                    {
                        // The null-conditional access returns null when the context is not a
                        // DataContext or has no DbClient.
                        return (environment.ParentContext as DataContext)?.DbClient?.SandboxEnvironment;
                    }
                default:
                    {
                        return GetDataContextTypeInternal(environment);
                    }
            }
        }
    }
}
