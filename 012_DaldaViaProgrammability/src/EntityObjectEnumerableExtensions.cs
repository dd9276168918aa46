using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;

namespace DaldaVia.Programmability
{
  public static class EntityObjectEnumerableExtensions
  {
    /// <summary>
    /// Removes all entity objects whose relation specified by relationName the current user has no permission to view.
    /// </summary>
    public static IEnumerable<EntityObject> RemoveRelationsWithoutPermission(this IEnumerable<EntityObject> entityObjects, string relationName)
    {
      // Lazy filter: each relation is read only when the sequence is enumerated, and an entity
      // whose relation member is null fails the cast-and-read with an exception then.
      return entityObjects.Where(e =>
      {
        var relationObject = (EntityObject)e.GetMember(relationName, true);

        // Both bits must be set: a permission holding other flags but lacking View drops the
        // entity.
        return (((int)(relationObject).InitialPermission & (int)DaldaVia.Data.MemberPermission.View) == (int)DaldaVia.Data.MemberPermission.View);
      });
    }
  }
}
