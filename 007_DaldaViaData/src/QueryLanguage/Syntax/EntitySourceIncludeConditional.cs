/*
 * Holds a conditional include of a back reference for an entity source: an optional alias, the
 * required back reference name, a condition expression and an optional join type, and sends
 * visitors to their conditional-include method.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class EntitySourceIncludeConditional : EntitySourceInclude
  {
    public EntitySourceIncludeConditional(string backReferenceAliasName, string backReferenceName, Expression condition, string joinType = null)
    {
      // Only the back reference name is checked; the alias, condition and join type may all be
      // null.
      if (string.IsNullOrEmpty(backReferenceName))
      {
        throw new ArgumentException("backReferenceName");
      }
 
      this.BackReferenceAliasName = backReferenceAliasName;
      this.BackReferenceName = backReferenceName;
      this.Condition = condition;
      this.JoinType = joinType;
    }

    public string BackReferenceAliasName { get; private set; }

    /// <summary>
    /// The name of the back reperence property.
    /// </summary>
    public string BackReferenceName { get; private set; }
    
    public Expression Condition { get; private set; }

    public string JoinType { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitEntitySourceIncludeConditional(this);
    }
  }
}
