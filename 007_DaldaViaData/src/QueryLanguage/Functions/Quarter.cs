namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The <see cref="Quarter"/> class.
    /// </summary>
    internal class Quarter : AbstractFunction
    {
        internal Quarter()
        {
        }

        /// <summary>
        /// Calculates the quarter of the <paramref name="input"/>.
        /// </summary>
        /// <param name="input">The input or target date.</param>
        /// <returns>Quarter of the <paramref name="input"/>.</returns>
        public static decimal? QuarterFunction(DateTime? input)
        {
            // A null input yields a null quarter.
            if (!input.HasValue)
            {
                return null;
            }

            int month = input.Value.Month;

            // Months map to quarters in blocks of three, e.g. May (5) gives 2 and November (11)
            // gives 4.
            if ((month == 1) || (month == 2) || (month == 3))
            {
                return 1;
            }

            if ((month == 4) || (month == 5) || (month == 6))
            {
                return 2;
            }

            if ((month == 7) || (month == 8) || (month == 9))
            {
                return 3;
            }

            if ((month == 10) || (month == 11) || (month == 12))
            {
                return 4;
            }

            // DateTime.Month is always 1 to 12, so this throw is never reached for a non-null
            // input.
            throw new ArgumentOutOfRangeException(
                "input", month, "Month must be greater / equal than 0 and smaller than or equals to 12.");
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
            // Children[0] holds the function name token, so the date argument is the first child
            // after it.
            var inputToken = (DaldaViaCommonTree)function.Children[1];
            var outPut = typeof(int);
            var inputExpression = ExpressionTreeTranslator.ConvertToExpressionTree(inputToken, param, EnvironmentParameter, modelEntity, out outPut, IgnorePermissions, ExpressionParameters);

            // The return type is decimal? to match GetClrReturnType, even though the values are
            // whole numbers.
            var method = ((Func<DateTime?, decimal?>)QuarterFunction).Method;
            // Null instance target because QuarterFunction is static.
            return Expression.Call(null, method, inputExpression);
        }

        /// <summary>
        /// Validates this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="modelElement">The calling model entity element.</param>
        /// <returns><b>true</b> if validation succeeded; otherwise <b>false</b>.</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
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
            return typeof(decimal?);
        }
    }
}
