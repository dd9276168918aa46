/*
 * Computes, per user, a running balance of remaining vacation weeks by date, and replaces a query
 * call of this function with a case expression built from that history. Weeks granted by vacation
 * entitlements and vacation taken, converted to weeks per day with special leave excluded, are
 * merged by user and then by date in ascending order. Each date with a non-zero net change records
 * the new cumulative balance. Substitute loads only one user's data when the user argument is a
 * constant; otherwise it loads every user.
 */
using Antlr.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
  internal class RemainingVacationWeeks : SelfSubstitutingFunction
  {
    internal RemainingVacationWeeks()
    {
    }

    internal RemainingVacationWeeks(DataContext context)
      : base(context)
    {
    }

    public static Dictionary<Guid, Dictionary<DateTime, decimal>> GetRemainingVacationWeeks(DataContext dc, Guid? userUuid = null)
    {
      IEnumerable<EntityObject> vacationEntitlementsRaw;
      if (userUuid != null)
      {
        QueryParameter[] parameters = { new QueryParameter("UserUuid", userUuid.Value) };
        vacationEntitlementsRaw = dc.Select("From V In VacationEntitlement Where V.UserDetail = @UserUuid Select V", parameters);
      }
      else
      {
        vacationEntitlementsRaw = dc.Select("From V In VacationEntitlement Select V");
      }

      // Entitlements whose UserDetail relation the caller lacks permission for are removed before
      // grouping by that user's id.
      var vacationEntitlements = vacationEntitlementsRaw.RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(v => v.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.ToArray());

      var vacationDaysByUser = LeaveDurationBase.GetLeaveDurationByUserAndDay(dc, "APP_Vacation", userUuid, null, null, LeaveDurationInWeeks.ConvertToWeeks, LeaveDurationBase.ExcludeSpecialLeaveFilter);

      // The union keeps users who have only entitlements or only vacation taken; the missing side
      // is treated as empty below.
      var mergedKeys = vacationEntitlements.Keys.Union(vacationDaysByUser.Keys);
      return mergedKeys.ToDictionary(u => u, u =>
      {
        decimal total = 0;
        EntityObject[] entitlements = null;
        Dictionary<DateTime, decimal> vacationDays = null;

        vacationEntitlements.TryGetValue(u, out entitlements);
        vacationDaysByUser.TryGetValue(u, out vacationDays);
        entitlements = entitlements ?? new EntityObject[0];
        vacationDays = vacationDays ?? new Dictionary<DateTime, decimal>();

        // Several entitlements on the same date are grouped so that their weeks are summed into
        // one change.
        var entitlementsByDate = entitlements.GroupBy(v => (DateTime)v.GetMember("VacationEntitlementDate", true)).ToDictionary(g => g.Key, g => g.ToArray());
        var keys = entitlementsByDate.Keys.Union(vacationDays.Keys).OrderBy(d => d);

        Dictionary<DateTime, decimal> ret = new Dictionary<DateTime, decimal>();
        foreach (var k in keys)
        {
          decimal value = 0;
          EntityObject[] v;
          entitlementsByDate.TryGetValue(k, out v);
          if (v != null)
          {
            value += v.Sum(ve => (decimal)ve.GetMember("NumberOfWeeks", true));
          }
          if (vacationDays.ContainsKey(k))
          {
            value -= vacationDays[k];
          }

          // Dates whose net change is zero are skipped because the balance stays the same.
          // Example: 4 weeks granted on Jan 1 and 1 week taken on Mar 2 give {Jan 1: 4, Mar 2: 3}.
          if (value != 0)
          {
            total += value;
            ret.Add(k, total);
          }
        }
        return ret;
      });
    }

    protected internal override DaldaViaCommonTree Substitute(AstFunction function)
    {
      var statement = function.FindAncestor<AstStatement>(function);
      var sourceContexts = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(statement).Select(isc => isc.SourceContext);
      Guid? userUuid = null;
      // A non-constant user expression leaves userUuid null, so histories for all users are
      // computed.
      if (IsConstantValue(function.Children[1]))
      {
        userUuid = GetConstantValue<Guid?>(function.Children[1], sourceContexts);
      }
      var leftNode = function.Children[1] as DaldaViaCommonTree;
      var rightNode = function.Children[2] as DaldaViaCommonTree;
      var vacationsDict = GetRemainingVacationWeeks(Context, userUuid);
      // The per-user, per-date balances are turned into a case expression on the user and date
      // nodes, with 0 passed as the fallback value.
      return CaseWhenGenerator<decimal>.CreateFromHistoricalDictionary(statement, sourceContexts, leftNode, rightNode, vacationsDict, 0.0m);
    }

    protected internal override bool Validate(AstFunction function, ModelElement modelElement)
    {
      // Child 0 is not counted as an argument, so two arguments need three children.
      if (function.Children.Count < 3)
      {
        throw new ArgumentException("RemainingVacationWeeks requires at least two arguments. (Guid userUuidExpression, DateTime effectiveDateExpression)");
      }

      CheckArgumentType(function.Children[1], "userUuidExpression", 1, typeof(Guid?));
      CheckArgumentType(function.Children[2], "effectiveDateExpression", 2, typeof(DateTime?));
      return true;
    }

    protected internal override Type GetClrReturnType(params object[] args)
    {
      return typeof(decimal?);
    }
  }
}
