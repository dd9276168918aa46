/*
 * Week-based leave duration for sick leave; it names APP_SickLeave and inherits the weekly-hours
 * conversion with no filter.
 */
using DaldaVia.Data;

namespace DaldaVia.Programmability.Functions
{
    internal class SickLeaveDurationInWeeks : LeaveDurationInWeeks
    {
        internal SickLeaveDurationInWeeks() { }

        internal SickLeaveDurationInWeeks(DataContext context) : base(context) { }

        protected override string EntityName
        {
            get { return "APP_SickLeave"; }
        }
    }
}
