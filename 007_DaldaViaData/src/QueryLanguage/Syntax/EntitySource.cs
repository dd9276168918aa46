using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  /// <summary>
  /// Represents a database tables, which has to be loaded before any further action can take place on the synthesized result set.
  /// </summary>
  public class EntitySource : QuerySource
  {
    /// <summary>
    /// One shared empty instance is used for every source without includes. It is read-only, so
    /// sharing it is harmless.
    /// </summary>
    private static readonly ReadOnlyCollection<EntitySourceInclude> EmptyIncludes = new ReadOnlyCollection<EntitySourceInclude>(new EntitySourceInclude[] { });

    public EntitySource(string entityName, IEnumerable<EntitySourceInclude> includes = null)
    {
      if (string.IsNullOrEmpty(entityName))
      {
        throw new ArgumentException("entityName");
      }

      this.EntityName = entityName;
      // A null includes argument and an empty one both end up as an empty collection, so Includes
      // is never null.
      if (includes != null)
      {
        this.Includes = new ReadOnlyCollection<EntitySourceInclude>(includes.ToArray());
      }
      else
      {
        this.Includes = EmptyIncludes;
      }
    }

    public string EntityName { get; private set; }

    public ReadOnlyCollection<EntitySourceInclude> Includes { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitEntitySource(this);
    }
  }
}
