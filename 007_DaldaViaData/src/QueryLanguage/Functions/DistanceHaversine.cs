/*
 * Builds the expression for a query function that returns the distance between two points, each
 * given as a latitude and longitude pair. Validate requires exactly four arguments of type decimal
 * or decimal?. GetExpressionTree translates them in order (latitude1, longitude1, latitude2,
 * longitude2) into a call to NullableHaversine, which passes the values on to
 * GeoHelper.DistanceHaversine.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Geolocation;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class DistanceHaversine : AbstractFunction
    {
        internal DistanceHaversine()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type type = null;

            // Children[1] through Children[4] are the four arguments in order; Children[0] is not
            // one of them.
            Expression latitude1 = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);
            Expression longitude1 = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[2], param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);
            Expression latitude2 = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[3], param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);
            Expression longitude2 = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[4], param, this.EnvironmentParameter, modelEntity, out type, this.IgnorePermissions);

            // NullableHaversine takes decimal? for all four parameters, so each argument is
            // converted to decimal? below, which also lifts a plain decimal.
            var methodInfo = ((Func<decimal?, decimal?, decimal?, decimal?, decimal?>)NullableHaversine).Method;
            return Expression.Call(null, methodInfo, Expression.Convert(latitude1, typeof(decimal?)), Expression.Convert(longitude1, typeof(decimal?)), Expression.Convert(latitude2, typeof(decimal?)), Expression.Convert(longitude2, typeof(decimal?)));
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Five children mean four arguments, and each must have a CLR type of decimal or
            // decimal?; anything else is rejected.
            if (function.Children.Count == 5)
            {
                bool allDecimal = new Type[] { ((DaldaViaCommonTree)function.Children[1]).GetClrType(), ((DaldaViaCommonTree)function.Children[2]).GetClrType(), ((DaldaViaCommonTree)function.Children[3]).GetClrType(), ((DaldaViaCommonTree)function.Children[4]).GetClrType() }.All(t => t == typeof(decimal?) || t == typeof(decimal));

                if (allDecimal) return true;
            }

            return false;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }

        /// <summary>
        /// The nullable parameters let the expression accept lifted arguments, but a null is not
        /// passed on: any null coordinate throws ArgumentNullException naming that parameter.
        /// </summary>
        private static decimal? NullableHaversine(decimal? latitude1, decimal? longitude1, decimal? latitude2, decimal? longitude2)
        {
            if (latitude1 == null) throw new ArgumentNullException("latitude1");
            if (longitude1 == null) throw new ArgumentNullException("longitude1");
            if (latitude2 == null) throw new ArgumentNullException("latitude2");
            if (longitude2 == null) throw new ArgumentNullException("longitude2");

            return GeoHelper.DistanceHaversine(latitude1.Value, longitude1.Value, latitude2.Value, longitude2.Value);
        }
    }
}
