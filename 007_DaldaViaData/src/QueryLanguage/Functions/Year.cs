/*
 * Translates a call with one date argument into a read of DateTime.Year, after converting the
 * argument to DateTime. Validate accepts every call, whatever its arguments, and GetClrReturnType
 * reports decimal?.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Gets the year part of a DateTime
    /// </summary>
    internal class Year : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Year"/> class.
        /// </summary>
        internal Year()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            ITree inputTree = function.Children[1];
            Type clrType = typeof(int);

            // The translated type is written to clrType and not used afterwards.
            var inputNode = ExpressionTreeTranslator.ConvertToExpressionTree(
                (DaldaViaCommonTree)inputTree,
                param,
                this.EnvironmentParameter,
                modelEntity,
                out clrType,
                this.IgnorePermissions,
                this.ExpressionParameters);
            PropertyInfo pi = typeof(DateTime).GetProperty("Year", typeof(int));

            // The argument is converted to a non-nullable DateTime, so a null date throws
            // InvalidOperationException when the tree is evaluated.
            return Expression.Property(Expression.Convert(inputNode, typeof(DateTime)), pi);
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            return true;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }
    }
}
