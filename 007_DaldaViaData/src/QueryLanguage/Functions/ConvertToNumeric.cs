/*
 * Builds the expression for a query function that turns a string into a nullable decimal, with
 * optional precision and scale arguments. Validate checks the argument count and types. With three
 * arguments, it also evaluates precision and scale once into the Precision and Scale properties.
 * GetExpressionTree translates the arguments and emits a call to one of two static Convert
 * overloads. These parse the text with the invariant culture and fit the number to the precision
 * and scale through SqlDecimal, using defaults of 28 and 0 when those are not given.
 */
using System;
using System.Reflection;
using System.Data.SqlTypes;
using System.Linq.Expressions;
using Antlr.Runtime.Tree;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using System.Globalization;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class ConvertToNumeric : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the ConvertToNumeric function with a default precision and scale.
        /// </summary>
        internal ConvertToNumeric()
        {
            this.Precision = ConvertToNumeric.DefaultPrecision;
            this.Scale = ConvertToNumeric.DefaultScale;
        }

        /// <summary>
        /// Gets the precision of the conversion.
        /// </summary>
        public int Precision { get; private set; }

        /// <summary>
        /// Gets the scale of the conversion.
        /// </summary>
        public int Scale { get; private set; }

        /// <summary>
        /// Children[1] is the text argument. The precision and scale at indexes 2 and 3 are
        /// translated as expressions and reach Convert at run time, so the values Validate stored
        /// in Precision and Scale are not what this call uses.
        /// </summary>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type type = null;
            Expression expression = ((DaldaViaCommonTree)function.Children[1]).ConvertToExpressionTree(param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);

            if (function.Children.Count == 2)
            {
                // Call as Convert(NValue : String) : Numeric.

                return Expression.Call(null, new Func<string, decimal?>(Convert).Method, expression);
            }
            else
            {
                // Call as Convert(NValue : String, Precision : Numeric, Scale : Numeric) : Numeric.

                Expression precisionExpression = ((DaldaViaCommonTree)function.Children[2]).ConvertToExpressionTree(param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);
                Expression scaleExpression = ((DaldaViaCommonTree)function.Children[3]).ConvertToExpressionTree(param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);

                // Expression.Convert lifts a decimal argument to decimal? so that it matches the
                // Convert(string, decimal?, decimal?) signature.
                return Expression.Call(null, new Func<string, decimal?, decimal?, decimal?>(Convert).Method, expression, Expression.Convert(precisionExpression, typeof(decimal?)), Expression.Convert(scaleExpression, typeof(decimal?)));
            }
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }

        /// <summary>
        /// Arguments start at index 1 of Children, so a count of 2 or 4 means one or three
        /// arguments; any other count fails.
        /// </summary>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Convert has one or three arguments.

            if (function.Children.Count != 2 && function.Children.Count != 4) return false;

            // The first argument must be a string.

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false;

            // If there are three arguments they must be Numeric.

            if (function.Children.Count >= 4)
            {
                DaldaViaCommonTree precisionExpression = (DaldaViaCommonTree)function.Children[2];
                DaldaViaCommonTree scaleExpression = (DaldaViaCommonTree)function.Children[3];

                // typeof(decimal?).IsAssignableFrom accepts both decimal and decimal? argument
                // types.
                if (!typeof(decimal?).IsAssignableFrom(precisionExpression.GetClrType()) || !typeof(decimal?).IsAssignableFrom(scaleExpression.GetClrType())) return false;

                // Evaluates the precision and scale expressions against modelElement during
                // validation; Convert.ToInt32 rounds a fractional value to an integer.
                this.Precision = System.Convert.ToInt32(ExpressionCompiler.EvaluateExpression(precisionExpression, modelElement));
                this.Scale = System.Convert.ToInt32(ExpressionCompiler.EvaluateExpression(scaleExpression, modelElement));
            }

            // Function is good.

            return true;
        }

        private static decimal? Convert(string text, decimal? precision, decimal? scale)
        {
            decimal number;
            // The TryParse result is not checked, so null or unparsable text leaves number at 0.
            // NumberStyles.Number with the invariant culture accepts a sign, thousands separators
            // and a dot, so "1,234.5" parses to 1234.5.
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number);

            // A null precision or scale, which a null argument can produce at run time, falls back
            // to the defaults.
            if (precision == null) precision = DefaultPrecision;
            if (scale == null) scale = DefaultScale;

            return SqlDecimal.ConvertToPrecScale(number, System.Convert.ToInt32(precision.Value), System.Convert.ToInt32(scale.Value)).Value;
        }

        private static decimal? Convert(string text)
        {
            return Convert(text, DefaultPrecision, DefaultScale);
        }

        /// <summary>
        /// Used by the parameterless constructor and by both Convert overloads whenever precision
        /// or scale is absent or null.
        /// </summary>
        public static readonly int DefaultPrecision = 28;

        public static readonly int DefaultScale = 0;
    }
}
