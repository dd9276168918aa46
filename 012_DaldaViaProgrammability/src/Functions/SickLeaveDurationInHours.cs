/*
 * Hour-based leave duration for sick leave; it only names the APP_SickLeave entity for the
 * inherited query, which has no conversion or filter.
 */
using DaldaVia.Data;

namespace DaldaVia.Programmability.Functions
{
    internal class SickLeaveDurationInHours : LeaveDurationInHours
    {
        internal SickLeaveDurationInHours() { }

        internal SickLeaveDurationInHours(DataContext context) : base(context) { }

        protected override string EntityName
        {
            get { return "APP_SickLeave"; }
        }
    }
}
