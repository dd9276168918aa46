using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  /// <summary>
  /// Represents the select part of a query in this format:
  ///     Select [Top(&lt;number&gt;)] New [&lt;entity-type&gt;] With {.&lt;member&gt; = &lt;expression&gt;, .&lt;member&gt; = &lt;expression&gt;...}
  /// </summary>
  public class SelectNewWith : Select
  {
    public SelectNewWith(IEnumerable<MemberDeclaration> members, string entityName = null, int topCount = -1) : base(topCount)
    {
      if (members == null)
      {
        throw new ArgumentException("members");
      }

      // An empty member list is allowed and prints as "With {}".
      this.Members = new ReadOnlyCollection<MemberDeclaration>(members.ToArray());
      // A null entity name leaves out the type, so the output is "New With {...}".
      this.EntityName = entityName;
    }

    /// <summary>
    /// The name of the result entity.
    /// </summary>
    public string EntityName { get; private set; }

    /// <summary>
    /// Represents how the elements' columns are infered from the original entity.
    /// </summary>
    public ReadOnlyCollection<MemberDeclaration> Members { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitSelectNewWith(this);
    }
  }
}
