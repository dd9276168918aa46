/*
 * Shared helpers that let functions embed run-time lookups in their expression trees: the current
 * UI culture, and the localizer and model of the environment's parent context.
 */
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;



namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal static class FunctionHelper
    {
        internal static MethodInfo GetCurrentUICultureMethodInfo()
        {
            return typeof(FunctionHelper).GetMethod("GetCurrentUICulture", BindingFlags.Static | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Builds environment.ParentContext.Localizer and environment.ParentContext.Model as
        /// property-access expressions. Nothing is read until the compiled expression runs.
        /// </summary>
        internal static void PreparePrerequisites(ParameterExpression environmentExpression, out MemberExpression localizer, out MemberExpression model)
        {
            var contextInfo = typeof(Environment).GetProperty("ParentContext", typeof(IDataContext));
            var localizerInfo = typeof(IDataContext).GetProperty("Localizer", BindingFlags.Public | BindingFlags.Instance);
            localizer = Expression.Property(Expression.Property(environmentExpression, contextInfo), localizerInfo);

            var modelInfo = typeof(IDataContext).GetProperty("Model", typeof(DataModel.Model));
            model = Expression.Property(Expression.Property(environmentExpression, contextInfo), modelInfo);
        }

        /// <summary>
        /// GetCurrentUICultureMethodInfo finds this method by name, so the name must stay
        /// unchanged.
        /// </summary>
        private static CultureInfo GetCurrentUICulture()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
