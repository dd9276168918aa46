/*
 * Projection member that pairs a name with an identifier, both plain strings that must be
 * non-empty. It has no child nodes, so Modifier hands it to the replacement visitor whole. Its
 * Accept calls VisitMemberDeclaratorNamedIdentifier.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class MemberDeclarationNamedIdentifier : MemberDeclaration
    {
        public MemberDeclarationNamedIdentifier(string name, string identifier)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("name");
            if (string.IsNullOrEmpty(identifier))
                throw new ArgumentException("identifier");

            Name = name;

            Identifier = identifier;
        }

        public string Name { get; private set; }

        public string Identifier { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitMemberDeclaratorNamedIdentifier(this);
        }
    }
}
