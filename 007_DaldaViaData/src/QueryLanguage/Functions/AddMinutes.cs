namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The <see cref="AddMinutes"/> class.
    /// </summary>
    internal class AddMinutes : AbstractFunction
    {
        internal AddMinutes()
        {
        }
       
        /// <summary>
        /// Returns the expression tree for this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="param">The current parameter expression.</param>
        /// <param name="modelEntity">The current entity.</param>
        /// <returns>The expression tree.</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // This initial value is overwritten by the out parameter.
            Type paramType = typeof(DateTime);
            Expression left = ExpressionTreeTranslator.ConvertToExpressionTree((function.Children[1] as DaldaViaCommonTree), param, this.EnvironmentParameter, modelEntity, out paramType, this.IgnorePermissions, this.ExpressionParameters);

            Expression right = ExpressionTreeTranslator.ConvertToExpressionTree((function.Children[2] as DaldaViaCommonTree), param, this.EnvironmentParameter, modelEntity, out paramType, this.IgnorePermissions, this.ExpressionParameters);

            // The date is boxed to object so the helper can accept both DateTime and DateTime?
            // arguments.
            Expression convertedLeft = Expression.Convert(left, typeof(object));

            // The helper is found by name through reflection, so renaming it or changing its
            // visibility breaks this only at run time.
            MethodInfo methodConvert = typeof(DateTimeHelper).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(new Type[] { typeof(double) });
            // This lookup result is not used by the built expression.
            MethodInfo methodToConvertFrom = typeof(DateTime).GetMethod("AddMinutes", BindingFlags.Instance | BindingFlags.Public);

            // The lambda is handed to the helper as an expression tree that supplies the minute
            // arithmetic.
            Expression<Func<DateTime, double, DateTime>> lambdaExpression = (dt, d) => dt.AddMinutes(d);

            // The amount is converted to double; fractional minutes work, e.g. 0.5 adds 30
            // seconds.
            Expression convertedRight = Expression.Convert(right, typeof(double));
            Expression method = Expression.Call(null, methodConvert, convertedLeft, convertedRight, lambdaExpression);

            return method;
        }

        /// <summary>
        /// Validates this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="modelElement">The calling model entity element.</param>
        /// <returns><b>true</b> if validation succeeded; otherwise <b>false</b>.</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // The name token plus the date and the amount.
            if (function.Children.Count != 3)
            {
                return false;
            }
            // Only the date argument's type is checked; the amount relies on the double conversion
            // when the tree is built.
            if ((function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime) &&
                (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime?))
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Gets the CLR type that is returned by this function as an data model type.
        /// The result type cannot be <see cref="System.Nullable"/> because the
        /// data model does not supports this feature on type level.
        /// </summary>
        /// <param name="args">The optional arguments to dynamically analyze this type.</param>
        /// <returns>The CLR type as a data model type.</returns>
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime?);
        }
    }
}
