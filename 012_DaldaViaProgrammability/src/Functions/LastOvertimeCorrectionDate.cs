/*
 * Finds, for each user, the effective date of the latest overtime correction on or before a given
 * date, and replaces the query function with a CASE WHEN over those results. Substitute requires
 * the date argument to be a constant and uses the user argument as a filter when it is constant
 * too. It queries through GetLastOvertimeCorrectionDates and lets CaseWhenGenerator map each user
 * to a date, with Epoch for users who have no correction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    class LastOvertimeCorrectionDate : SelfSubstitutingFunction
    {
        internal LastOvertimeCorrectionDate() { }

        internal LastOvertimeCorrectionDate(DataContext context) : base(context) { }

        internal static Dictionary<Guid, T> GetLastOvertimeCorrectionDates<T>(DataContext dataContext, Guid? userDetailUuid, DateTime maxDate, Func<EntityObject, T> valueSelector)
        {
            // maxDate must fall exactly at midnight, so a value such as 5 Mar 14:00 is rejected.
            if (maxDate.TimeOfDay.Ticks != 0) { throw new ArgumentException("Only a date can be provided.", "maxDate"); }
            QueryParameter[] parameters = new QueryParameter[] { new QueryParameter("@MaxDate", maxDate), new QueryParameter("@UserDetailUuid", userDetailUuid) };
            // Corrections with no OvertimeInHours value are skipped, and a null user uuid selects
            // all users. Each group keeps only its entry with the greatest EffectiveDate, and that
            // entry is passed to valueSelector.
            return dataContext.Select("From O In OvertimeCorrection.Include('UserDetail') Where O.EffectiveDate <= @MaxDate And O.OvertimeInHours <> Null And (@UserDetailUuid = Null Or O.UserDetail = @UserDetailUuid) Select O", parameters, null).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(o => o.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => valueSelector(g.OrderByDescending(eo => (DateTime)eo.GetMember("EffectiveDate", true)).First()));
        }

        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            var stmt = function.FindAncestor<AstStatement>();
            var sourceContexts = stmt.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);

            DaldaViaCommonTree uuidExpression = function.Children[1] as DaldaViaCommonTree;
            DateTime maxDate = GetConstantValue<DateTime>(function.Children[2], sourceContexts);

            Guid? userDetailUuid = null;
            // A constant user uuid narrows the query, and the generated CASE WHEN still matches on
            // uuidExpression either way.
            TryGetConstantValue<Guid?>(uuidExpression, sourceContexts, out userDetailUuid);
            Dictionary<Guid, DateTime> values = GetLastOvertimeCorrectionDates(Context, userDetailUuid, maxDate, eo => (DateTime)eo.GetMember("EffectiveDate", true));

            return CaseWhenGenerator<DateTime>.CreateFromDictionary(stmt, sourceContexts, uuidExpression, values, Constants.Epoch);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 3)
                throw new ArgumentException("LastOvertimeCorrectionDate requires 2 arguments. (Guid uuidExpression, DateTime maxDate)");

            CheckArgumentType(function.Children[1], "uuidExpression", 1, typeof(Guid?));
            CheckArgumentType(function.Children[2], "maxDate", 2, typeof(DateTime?));
            return true;
        }
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime?);
        }
    }
}
