/*
 * Holds a path of member names, with an optional alias naming the entity the path starts from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class MemberAccess : Expression
  {
    public MemberAccess(IEnumerable<string> segments, string alias = null)
    {
      if (segments == null)
      {
        throw new ArgumentException("segments");
      }

      this.Alias = alias;
      // ToArray copies the segments, so later changes to the passed sequence do not reach the
      // node; an empty path is accepted.
      this.Segments = new ReadOnlyCollection<string>(segments.ToArray());
    }

    /// <summary>The optional alias name of the entity.</summary>
    public string Alias { get; private set; }

    public ReadOnlyCollection<string> Segments { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitMemberAccess(this);
    }
  }
}
