/*
 * String literal node. A null value throws, but an empty one is accepted. It has no children, so
 * rewriting treats it as a leaf.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class StringConstant : Constant
    {
        public StringConstant(string value)
        {
            if (value == null)
                throw new ArgumentException("value");

            Value = value;
        }

        public string Value { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitStringConstant(this);
        }
    }
}
