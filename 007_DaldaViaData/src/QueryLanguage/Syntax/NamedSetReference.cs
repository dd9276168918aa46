/*
 * Set expression that refers to a set by name, with an optional property name. SetName must be
 * non-empty, while PropertyName may be null. It has no child nodes, so rewriting treats it as a
 * leaf.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class NamedSetReference : Set
    {
        public NamedSetReference(string setName, string propertyName = null)
        {
            if (string.IsNullOrEmpty(setName))
                throw new ArgumentException("setName");

            SetName = setName;
            PropertyName = propertyName;
        }

        public string SetName { get; private set; }

        public string PropertyName { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitNamedSetReference(this);
        }
    }
}
