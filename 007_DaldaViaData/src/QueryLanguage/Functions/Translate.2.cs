namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Reflection;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The <see cref="Translate"/> class.
    /// </summary>
    internal class Translate : AbstractFunction
    {
        internal Translate()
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
            // The environment is passed first so the lookup can reach the parent context's
            // localizer at run time.
            MethodInfo method = ((Func<DaldaVia.Data.Environment, string, string, string>)TranslateInternal).Method;
            var adaptor = new QueryLanguageTreeAdaptor();

            Type type;
            UnaryExpression parameter1 = Expression.Convert(
                ExpressionTreeTranslator.ConvertToExpressionTree(
                    (DaldaViaCommonTree)function.Children[1], param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions, this.ExpressionParameters),
                typeof(string));
            // When the default text is omitted, a null literal token is built so the call always
            // has three arguments and a missing translation gives null.
            UnaryExpression parameter2 = Expression.Convert(
                ExpressionTreeTranslator.ConvertToExpressionTree(
                    function.Children.Count == 3 ? (DaldaViaCommonTree)function.Children[2] : adaptor.Create((int)TokenType.Null, ConstantType.Null.ToString()) as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions),
                typeof(string));

            return Expression.Call(method, this.EnvironmentParameter, parameter1, parameter2);
        }

        /// <summary>
        /// Validates this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="modelElement">The calling model element.</param>
        /// <returns><b>true</b> if validation succeeded; otherwise <b>false</b>.</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Only one or two arguments are accepted after the name token, giving a child count of
            // 2 or 3.
            if ((function.Children.Count < 2) || (function.Children.Count >= 4))
            {
                return false;
            }

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string))
            {
                return false;
            }

            if (function.Children.Count == 3 && ((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(string))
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
            return typeof(string);
        }

        /// <summary>
        /// Determines if this function can be evaluated at parse time.
        /// </summary>
        /// <param name="args">The arguments to check for constancy.</param>
        /// <returns>A flag indicating whether this function can be statically evaluated at parse time.</returns>
        protected internal override bool IsEvaluatable(params object[] args)
        {
            // Always evaluatable at parse time, so the translated text is fixed by the UI culture
            // in effect when the expression is evaluated.
            return true;
        }

        /// <summary>
        /// Gets the string tagged with the specified identifier from the text constant.
        /// Returns the <paramref name="defaultText"/> when there is no tagged string.
        /// </summary>
        /// <param name="environment">The current environment.</param>
        /// <param name="textConstantIdentifier">The identifying tag for the string in the current context.</param>
        /// <param name="defaultText">The default fallback text if no string is found with the specified tag.</param>
        /// <returns>The found along with the specified <paramref name="textConstantIdentifier"/> or <paramref name="defaultText"/> if no string has been located.</returns>
        private static string TranslateInternal(DaldaVia.Data.Environment environment, string textConstantIdentifier, string defaultText)
        {
            // Only the identifier is required; a null default text is allowed and is handed on to
            // the localizer.
            if (textConstantIdentifier == null)
            {
                throw new ArgumentNullException("textConstantIdentifier");
            }

            // CurrentUICulture is read at call time, on the calling thread.
            return environment.ParentContext.Localizer.GetLocalizedText(textConstantIdentifier, CultureInfo.CurrentUICulture, defaultText);
        }
    }
}
