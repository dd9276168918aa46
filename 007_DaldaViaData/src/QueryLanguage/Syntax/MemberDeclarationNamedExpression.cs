/*
 * Projection member that gives an arbitrary expression an explicit name. Both parts are required:
 * a null or empty name, or a null expression, throws ArgumentException. A rebuild with the same
 * MemberName and a replaced expression therefore always passes these checks.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class MemberDeclarationNamedExpression : MemberDeclaration
    {
        public MemberDeclarationNamedExpression(string memberName, Expression expression)
        {
            if (string.IsNullOrEmpty(memberName))
                throw new ArgumentException("memberName");
            if (expression == null)
                throw new ArgumentException("expression");

            MemberName = memberName;

            this.Expression = expression;
        }

        public string MemberName { get; private set; }

        public Expression Expression { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitMemberDeclarationNamedExpression(this);
        }
    }
}
