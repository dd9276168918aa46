/*
 * Named query parameter reference. The non-empty name is its only data, so rewriting treats the
 * node as a leaf.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class Parameter : Expression
    {
        public Parameter(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name");

            Name = name;
        }

        public string Name { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitParameter(this);
        }
    }
}
