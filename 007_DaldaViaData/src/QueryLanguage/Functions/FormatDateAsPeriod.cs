/*
 * Implements a query-language function that turns one date argument into a year/month string.
 * Validation accepts a single DateTime or DateTime? argument, and the expression tree calls the
 * private static formatter on that argument converted to DateTime?.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
	using System;
	using System.Globalization;
	using System.Linq.Expressions;
	using System.Reflection;
	using Antlr.Runtime;
	using DaldaVia.Data.DataModel;

	internal class FormatDateAsPeriod : AbstractFunction
	{
		internal FormatDateAsPeriod()
		{ }

		#region abstract implementation

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			var toFormatTree = function.Children[1];
			var innerType = this.GetClrReturnType(function, modelEntity);

			var dateTimeProperty = typeof(DateTime).GetProperty("Date");
			// Reflection lookup of the private formatter; without NonPublic and Static in the
			// flags the lookup finds nothing.
			var formatDate = typeof(FormatDateAsPeriod).GetMethod("DoFormatting", BindingFlags.Static | BindingFlags.NonPublic);
			var toFormatExpression = ExpressionTreeTranslator.ConvertToExpressionTree(toFormatTree as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out innerType, this.IgnorePermissions, this.ExpressionParameters);
			// The argument is converted to DateTime? so that the call binds.
			return Expression.Call(null, formatDate, Expression.Convert(toFormatExpression, typeof(DateTime?)));
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Child 0 holds the function name, so exactly two children means exactly one argument.
			if (function.Children.Count != 2)
			{
				return false;
			}

			var child = function.Children[1];
			var childType = ((DaldaViaCommonTree)child).GetClrType();

			if (childType != typeof(DateTime?) && childType != typeof(DateTime))
			{
				return false;
			}

			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(string);
		}

		#endregion

		private static string DoFormatting(DateTime? dateTimeToFormat)
		{
			if (dateTimeToFormat.HasValue)
			{
				// The sortable "s" pattern is yyyy-MM-ddTHH:mm:ss; the first seven characters are
				// yyyy-MM, and replacing the hyphen gives yyyy/MM.
				return dateTimeToFormat.Value.ToString("s", CultureInfo.CurrentUICulture).Substring(0, 7).Replace("-", "/");
			}
			else
			{
				// A null date makes evaluation throw instead of yielding an empty string.
				throw new ArgumentException("dateTimeToFormat");
			}
		}
	}
}
