namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents Today function
    /// </summary>
    internal class Today : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the Today class
        /// </summary>
        internal Today() { }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // DateTime.Today is the local date at midnight with Kind Local.
            var mi = typeof(DateTime).GetMethod("get_Today", BindingFlags.Static | BindingFlags.Public);
            var mi2 = typeof(DateTime).GetMethod("SpecifyKind", BindingFlags.Static | BindingFlags.Public);
            // The Kind is reset to Unspecified so the value compares and stores like other dates
            // that carry no time zone information.
            return Expression.Call(null, mi2,
              Expression.Call(null, mi), // ナマの現在日時
              Expression.Constant(DateTimeKind.Unspecified)); // KindをUnspecifiedに強制的に指定する
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Today takes no arguments; only the function name token may be present.
            if (function.Children.Count != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a System.Type instance that represents a real representation of the 
        /// used Expressions Function
        /// </summary>
        /// <param name="args">Arguments</param>
        /// <returns>Type information</returns>
        protected internal override Type GetClrReturnType(params object[] args)
        {
            // Reported as DateTime? to match the other date functions.
            return typeof(DateTime?);
        }

        /// <summary>
        /// Determines whether this instance is evaluatable.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>True, if evaluatable, false otherwise.</returns>
        protected internal override bool IsEvaluatable(params object[] args)
        {
            // Always evaluatable because there are no children, so Optimize can replace the call
            // by a literal date computed once.
            return true;
        }
    }
}
