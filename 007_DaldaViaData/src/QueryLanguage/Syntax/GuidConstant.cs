/*
 * Guid literal node, printed as {guid}.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    /// <summary>
    /// Dispatches to the visitor's Guid-constant case and hands back whatever node that case
    /// returns, unchanged.
    /// </summary>
    public class GuidConstant : Constant
    {
        public GuidConstant(Guid value)
        {
            Value = value;
        }

        public Guid Value { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitGuidConstant(this);
        }
    }
}
