/*
 * Looks up a localized text by its identifier for the current UI culture at evaluation time,
 * falling back to an optional default text. GetExpressionTree translates the identifier and the
 * default, converts both to string, and passes them with the environment parameter to
 * TranslateInternal. The localizer is reached through the environment's parent context.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Translates a string to the current UI context.
    /// </summary>
    internal class Translate : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Translate"/> class.
        /// </summary>
        internal Translate()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Func<DaldaVia.Data.Environment, string, string, string> func = TranslateInternal;
            MethodInfo mi = func.Method;
            QueryLanguageTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();

            Type parameterType = null;
            UnaryExpression tree = Expression.Convert(
                ExpressionTreeTranslator.ConvertToExpressionTree(
                (DaldaViaCommonTree)function.Children[1],
                param,
                this.EnvironmentParameter,
                modelEntity,
                out parameterType,
                this.IgnorePermissions,
                this.ExpressionParameters),
                typeof(string));

            // With only one argument, the default text is translated from a node that the adaptor
            // creates with the text "Null". The default is translated without
            // ExpressionParameters.
            UnaryExpression defaultValueTree = Expression.Convert(
                ExpressionTreeTranslator.ConvertToExpressionTree(
                function.Children.Count == 3 ? (DaldaViaCommonTree)function.Children[2] : adaptor.Create(QueryLanguageParser.LITERALNULL, "Null") as DaldaViaCommonTree,
                param,
                this.EnvironmentParameter,
                modelEntity,
                out parameterType,
                this.IgnorePermissions),
                typeof(string));

            // The environment parameter is passed as the first argument, so the localizer is
            // resolved from the environment in effect when the tree runs.
            return Expression.Call(null, mi, this.EnvironmentParameter, tree, defaultValueTree);
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // A count below four allows one or two arguments after the function node. Both must be
            // typed exactly string.
            if (function.Children.Count > 1 && function.Children.Count < 4)
            {
                if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string))
                {
                    return false;
                }

                if (function.Children.Count == 3)
                {
                    if (((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(string))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        /// <inheritdoc />
        protected internal override bool IsEvaluatable(params object[] args)
        {
            return true;
        }

        /// <summary>
        /// Throws ArgumentNullException when the identifier is null. A null default is passed on to
        /// the localizer as it is.
        /// </summary>
        private static string TranslateInternal(DaldaVia.Data.Environment environment, string textConstantIdentifier, string defaultText)
        {
            if (textConstantIdentifier == null)
            {
                throw new System.ArgumentNullException("textConstantIdentifier");
            }

            // CurrentUICulture is read on every call, so the same tree can give different texts
            // under different UI cultures.
            return environment.ParentContext.Localizer.GetLocalizedText(textConstantIdentifier, CultureInfo.CurrentUICulture, defaultText);
        }
    }
}
