/*
 * Date and time literal node, printed as #yyyy-M-d hh:mm:ss#.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class DateTimeConstant : Constant
    {
        public DateTimeConstant(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitDateTimeConstant(this);
        }
    }
}
