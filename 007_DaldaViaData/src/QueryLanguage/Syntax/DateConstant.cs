/*
 * Date literal node, printed as #yyyy-MM-dd#; only the date part of Value is used.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class DateConstant : Constant
    {
        public DateConstant(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitDateConstant(this);
        }
    }
}
