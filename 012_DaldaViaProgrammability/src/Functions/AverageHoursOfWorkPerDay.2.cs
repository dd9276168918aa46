/*
 * Replaces each AverageHoursOfWorkPerDay call in a query with a generated case expression. At
 * substitution it loads every weekly-hours-of-work record and groups the records by user detail.
 * For each user it builds a table that maps the dates where the working time changes to the daily
 * average in effect from that date. CaseWhenGenerator combines this table with the uuid and
 * effective-date argument trees to build the replacement node. Validate checks the argument count
 * and types, and the return type is always decimal?.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// daily average of the weekly working time for a given date and a given ownerUuid
    /// </summary>
    internal class AverageHoursOfWorkPerDay : SelfSubstitutingFunction
    {
        internal AverageHoursOfWorkPerDay()
        {
        }

        internal AverageHoursOfWorkPerDay(DataContext context) : base(context)
        {
        }

        /// <summary>
        /// Delegates to WorkingTime.CurrentHoursOfWork with the user's records and the day, and
        /// returns the resulting AverageWorkingHours.
        /// </summary>
        public static decimal GetAverageHoursOfWork(EntityObject[] weeklyHoursOfWork, DateTime day)
        {
            var workingTime = WorkingTime.CurrentHoursOfWork(weeklyHoursOfWork, day);
            return workingTime.AverageWorkingHours;
        }

        public static Dictionary<Guid, Dictionary<DateTime, decimal>> GetAverageHoursOfWorkPerDayHistorical(DataContext dc)
        {
            //EntityObjects have to be complete because the member ValidUntil and ValidFrom are used
            return
                (from w in dc.Select("From W In WeeklyHoursOfWork.Include('UserDetail') Select W", null).RemoveRelationsWithoutPermission("APP_UserDetail")
                 group w by w.RelationIdentifiers["UserDetail"].Value into g
                 let weeklyHoursOfWorks = g.OrderBy(w => w.GetMember("ValidFrom")).ToArray()
                 select new { Key = g.Key, Value = weeklyHoursOfWorks })
                .ToDictionary(w => w.Key, w =>
                {
                    var historical = new Dictionary<DateTime, decimal>();
                    // Each period contributes its ValidFrom and the day after its ValidUntil as
                    // breakpoints, so the average is recomputed where a period starts and just
                    // after it ends. When one period ends the day before the next begins, both
                    // give the same date, and Distinct keeps it once. The cast requires ValidUntil
                    // to be set on every record.
                    foreach (var date in w.Value.SelectMany(eo => new[] { (DateTime)eo.GetMember("ValidFrom"), ((DateTime)eo.GetMember("ValidUntil")).AddDays(1) }).Distinct().OrderBy(d => d))
                    {
                        historical.Add(date, GetAverageHoursOfWork(w.Value, date));
                    }
                    return historical;
                });
        }

        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            AstStatement stmt = function.FindAncestor<AstStatement>();
            IEnumerable<AstSourceContext> sc = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(stmt).Select(isc => isc.SourceContext);

            // Children 1 and 2 hold the uuid and effective-date arguments, the same positions
            // Validate checks.
            DaldaViaCommonTree uuidArg = function.Children[1] as DaldaViaCommonTree;
            DaldaViaCommonTree effDateArg = function.Children[2] as DaldaViaCommonTree;

            // The full history of all users is loaded each time a call is substituted.
            var dict = GetAverageHoursOfWorkPerDayHistorical(Context);

            return CaseWhenGenerator<decimal>.CreateFromHistoricalDictionary(stmt, sc, uuidArg, effDateArg, dict, 0.0m, null);
        }

        protected internal override bool Validate(AstFunction function, DaldaVia.Data.DataModel.ModelElement modelElement)
        {
            // A call needs three children, because the two arguments follow a first child that is
            // not an argument.
            if (function.Children.Count != 3)
                throw new ArgumentException("AverageHoursOfWorkPerDay requires 2 arguments. (Guid uuidExpression, DateTime effectiveDateExpression)");

            base.CheckArgumentType(function.Children[1], "uuidExpression", 1, typeof(Guid?));
            base.CheckArgumentType(function.Children[2], "effectiveDateExpression", 2, typeof(DateTime?));

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }
    }
}
