/*
 * Implements a query-language function that yields, per user detail, the effective date of the
 * latest overtime correction on or before a given date. GetLastOvertimeCorrectionDates does the
 * lookup and takes a selector that picks what to keep from each user's latest correction row;
 * Overtime calls it too, keeping both date and hours. Substitute reads the call's arguments as
 * constants, runs the lookup and hands the per-user dictionary to CaseWhenGenerator with
 * Constants.Epoch as the default value. Validate checks the argument count and types.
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
    /// <summary>
    /// Represents the LastOvertimeCorrectionDate function.
    /// </summary>
    /// <example>
    /// SYS.LastOvertimeCorrectionDate(@UserIdentifier, @EffectiveDate)
    /// </example>
    [BindableFunction("LastOvertimeCorrectionDate")]
    internal class LastOvertimeCorrectionDate : SelfSubstitutingFunction
    {
        #region Constructors and initialization

        internal LastOvertimeCorrectionDate() : base()
        {
        }

        internal LastOvertimeCorrectionDate(DataContext context) : base(context)
        {
        }
        #endregion

        #region Methods

        internal static Dictionary<Guid, T> GetLastOvertimeCorrectionDates<T>(DataContext dataContext, Guid? userDetailUuid, DateTime maxDate, 
            Func<EntityObject, T> valueSelector) {

            // The date must sit exactly at midnight; a value with a time of 10:00 throws instead
            // of being truncated.
            if (maxDate.TimeOfDay.Ticks != 0) { throw new ArgumentException("Only a date can be provided.", nameof(maxDate)); }

            var queryParameters = new[] {
                new QueryParameter("@MaxDate", maxDate),
                new QueryParameter("@UserDetailUuid", userDetailUuid)
            };

            // Only rows with non-null hours on or before the limit are read; a null user uuid
            // makes the user condition true for every row, so all users are covered.
            var overtimeCorrections = dataContext.Select("From O In OvertimeCorrection Where O.EffectiveDate <= @MaxDate And O.OvertimeInHours <> Null And (@UserDetailUuid = Null Or O.UserDetail = @UserDetailUuid) Select O", queryParameters)
                .RemoveRelationsWithoutPermission("APP_UserDetail");

            // Rows are grouped by their UserDetail relation and each group keeps its newest row by
            // EffectiveDate: with corrections on day 3 and day 10 and a limit of day 12, the day
            // 10 row is passed to the selector.
            return overtimeCorrections.GroupBy(o => o.RelationIdentifiers["UserDetail"].Value).ToDictionary(
                g => g.Key,
                g => valueSelector(g.OrderByDescending(eo => (DateTime)eo.GetMember("EffectiveDate")).First())
            );
        }

        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            var containingStatement = function.FindAncestor<AstStatement>();
            var sourceContexts = containingStatement.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);

            // Children hold three entries for two arguments, so the user argument is at index 1
            // and the date at index 2.
            var userDetailUuidArgument = function.Children[1] as DaldaViaCommonTree;

            var maxDate = GetConstantValue<DateTime>(function.Children[2], sourceContexts);

            Guid? maxUserDetailUuid;
            // The success flag is ignored; the out value goes on as the user filter, where null
            // selects every user.
            TryGetConstantValue(userDetailUuidArgument, sourceContexts, out maxUserDetailUuid);

            var lastOvertimeCorrectionDates = GetLastOvertimeCorrectionDates(Context, maxUserDetailUuid, maxDate, eo => (DateTime)eo.GetMember("EffectiveDate"));

            return CaseWhenGenerator<DateTime>.CreateFromDictionary(
                containingStatement,
                sourceContexts,
                userDetailUuidArgument,
                lastOvertimeCorrectionDates,
                Constants.Epoch
            );
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 3)
            {
                // A count of three children means the two arguments plus the entry at index 0.
                throw new ArgumentException($"LastOvertimeCorrectionDate requires 2 arguments. (Guid uuidExpression, DateTime maxDate)");
            }

            CheckArgumentType(function.Children[1], "uuidExpression", 1, typeof(Nullable<Guid>));
            CheckArgumentType(function.Children[2], "maxDate", 2, typeof(Nullable<DateTime>));

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime?);
        }
        #endregion
    }
}
