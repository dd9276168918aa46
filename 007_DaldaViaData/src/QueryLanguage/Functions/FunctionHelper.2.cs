using System;
using System.Linq.Expressions;
using System.Reflection;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Helper functions for functions
	/// </summary>
	internal static class FunctionHelper
	{
		/// <summary>
		/// Gets the method info of the method that returns the current UI culture
		/// </summary>
		/// <returns>Method info</returns>
		internal static MethodInfo GetCurrentUICultureMethodInfo()
		{
			// Returns null if the private method is renamed.
			return typeof(FunctionHelper).GetMethod("GetCurrentUICulture", BindingFlags.Static | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Prepares the prerequisite expressions localized strings and the model from a <see cref="EnvironmentParameter"/>.
		/// </summary>
		/// <param name="environmentExpression">Expression representing the <see cref="EnvironmentParameter"/> parameter.</param>
		/// <param name="localizer">Expression to the <see cref="DaldaVia.Data.Localization.NameLocalizer"/> component retrieved from the environment parameter.</param>
		/// <param name="model">Expression to retrieve the <see cref="DaldaVia.Data.DataModel.Model"/> retrieved from the environment parameter.</param>
		internal static void PreparePrerequisites(ParameterExpression environmentExpression, out MemberExpression localizer, out MemberExpression model)
		{
			// The property is looked up by name and return type, so it must be declared exactly as
			// IDataContext.
			PropertyInfo propertyInfoParentContext = typeof(DaldaVia.Data.Environment).GetProperty("ParentContext", typeof(DaldaVia.Data.IDataContext));
			PropertyInfo propertyInfoLocalizer = typeof(DaldaVia.Data.IDataContext).GetProperty("Localizer", BindingFlags.Instance | BindingFlags.Public);
			// This builds environment.ParentContext.Localizer. A null ParentContext throws when
			// the expression runs, not when it is built.
			localizer = Expression.Property(Expression.Property(environmentExpression, propertyInfoParentContext), propertyInfoLocalizer);
			PropertyInfo propertyInfoModel = typeof(DaldaVia.Data.IDataContext).GetProperty("Model", typeof(DaldaVia.Data.DataModel.Model));
			// ParentContext is accessed again rather than shared, so it is evaluated twice at run
			// time.
			model = Expression.Property(Expression.Property(environmentExpression, propertyInfoParentContext), propertyInfoModel);
		}

		/// <summary>
		/// Gets the current UI culture of the calling thread.
		/// </summary>
		/// <returns>Current UI culture</returns>
		private static System.Globalization.CultureInfo GetCurrentUICulture()
		{
			return System.Globalization.CultureInfo.CurrentUICulture;
		}
	}
}
