/*
 * Turns each user's weekly-hours-of-work records into a date-keyed history of average daily hours.
 * It then replaces the function call in a query with a CASE WHEN expression generated over that
 * history. Validate checks the two arguments. Substitute builds the history from all
 * WeeklyHoursOfWork rows the caller may see and hands it, together with the user and date
 * expressions, to CaseWhenGenerator, which falls back to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage.Functions;



namespace DaldaVia.Programmability.Functions
{
    class AverageHoursOfWorkPerDay : SelfSubstitutingFunction
    {
        internal AverageHoursOfWorkPerDay() { }

        internal AverageHoursOfWorkPerDay(DataContext context) : base(context) { }


        public static decimal GetAverageHoursOfWork(EntityObject[] weeklyHoursOfWork, DateTime day)
        {
            return WorkingTime.CurrentHoursOfWork(weeklyHoursOfWork, day).AverageWorkingHours;
        }

        /// <summary>
        /// Drops records whose UserDetail relation the caller lacks permission for, groups the rest
        /// by user and orders each group by ValidFrom. It then stores the average at every boundary
        /// date: each ValidFrom and the day after each ValidUntil. For example, a period from 1 Jan
        /// to 31 Mar yields the keys 1 Jan and 1 Apr, so the value changes exactly where a period
        /// starts or ends.
        /// </summary>
        public static Dictionary<Guid, Dictionary<DateTime, decimal>> GetAverageHoursOfWorkPerDayHistorical(DataContext dc)
        {
            return dc.Select("From W In WeeklyHoursOfWork.Include('UserDetail') Select W", null).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(w => w.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.OrderBy(w => w.GetMember("ValidFrom", true)).ToArray()).ToDictionary(w => w.Key, w =>
            {
                Dictionary<DateTime, decimal> retval = new Dictionary<DateTime, decimal>();
                foreach (DateTime d in w.Value.SelectMany(eo => new DateTime[] { (DateTime)eo.GetMember("ValidFrom", true), ((DateTime)eo.GetMember("ValidUntil", true)).AddDays(1) }).Distinct().OrderBy(d=> d))
                {
                    retval.Add(d, GetAverageHoursOfWork(w.Value, d));
                }
                return retval;
            });
        }


        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            var stmt = function.FindAncestor<AstStatement>();
            var sourceContexts = stmt.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);

            // The arguments start at index 1, which matches Validate expecting 3 children for 2
            // arguments.
            DaldaViaCommonTree uuidExpression = function.Children[1] as DaldaViaCommonTree;
            DaldaViaCommonTree effectiveDateExpression = function.Children[2] as DaldaViaCommonTree;

            Dictionary<Guid, Dictionary<DateTime, decimal>> historicalDictionary = GetAverageHoursOfWorkPerDayHistorical(Context);

            return CaseWhenGenerator<decimal>.CreateFromHistoricalDictionary(stmt, sourceContexts, uuidExpression, effectiveDateExpression, historicalDictionary, 0.0m);


        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 3)
                throw new ArgumentException("AverageHoursOfWorkPerDay requires 2 arguments. (Guid uuidExpression, DateTime effectiveDateExpression)");

            CheckArgumentType(function.Children[1], "uuidExpression", 1, typeof(Guid?));
            CheckArgumentType(function.Children[2], "effectiveDateExpression", 2, typeof(DateTime?));
            return true;

        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }
    }
}
