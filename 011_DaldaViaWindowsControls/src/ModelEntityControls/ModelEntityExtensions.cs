/*
 * Builds the flat list of filter properties a model entity offers: its readable own properties, a
 * Uuid property, its readable relations, and everything reachable through those relations under
 * dotted paths. Nested relations are expanded from a work queue of path states, so entries come
 * from any depth. Cycles are cut by recording the target GUIDs seen along each path. Friendly
 * paths join localized names with " / ". A static cache of GuidProperty objects is shared across
 * all calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Security;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
  public static class ModelEntityExtensions
  {
    /// <summary>
    /// Keyed by entity name for root Uuid properties and by dotted Uuid path for nested ones, so
    /// repeated calls return the same GuidProperty objects; entries are only ever added.
    /// </summary>
    private static Dictionary<string, GuidProperty> uuidProperties = new Dictionary<string, GuidProperty>();

    public static IEnumerable<ModelEntityFilterProperty> GetAllFilterProperties(this ModelEntityBase modelEntity, IDataContext dataContext)
    {
      // Work queue of relations still to expand; first-level entries carry only the root's
      // ElementGuid as visited.
      var relations = new Dictionary<PropertyDescription, Relation>();
      var properties = new List<ModelEntityFilterProperty>();
      var l = dataContext.Localizer;
      // Friendly names use the current thread's UI culture, so the same entity yields different
      // InvariantFriendlyPath texts per culture.
      var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;

      //Create uuid property for modelEntity
      if (!uuidProperties.ContainsKey(modelEntity.Name))
      {
        uuidProperties.Add(modelEntity.Name, new GuidProperty { Name = modelEntity.Name + "Uuid" });
      }
      // The root Uuid property is added without a permission check, unlike the relations below.
      properties.Add(new ModelEntityFilterProperty
      {
        Path = modelEntity.Name + "Uuid",
        InvariantFriendlyPath = "Uuid",
        Property = uuidProperties[modelEntity.Name]
      });

      foreach (var relation in modelEntity.Relations)
      {
        if (dataContext.Environment.HasMatchingStaticallyEvaluatablePermission(relation.EnabledPermissions, PermissionType.Read))
        {
          relations.Add(new PropertyDescription(new List<Guid> { modelEntity.ElementGuid }, relation.Name, l.GetLocalizedFriendlyName(relation, culture)), relation);
          properties.Add(new ModelEntityFilterProperty
          {
            Path = relation.Name,
            InvariantFriendlyPath = l.GetLocalizedFriendlyName(relation, culture),
            Property = relation
          });
        }
      }

      // Each pass takes whichever entry comes first, expands it, then removes it; a child is
      // queued only when its target GUID is new to its path, so every path ends once no new
      // targets remain.
      while (relations.Count > 0)
      {
        var relation = relations.First();
        if (dataContext.Environment.HasMatchingStaticallyEvaluatablePermission(relation.Value.EnabledPermissions, PermissionType.Read))
        {
          // Skips relations whose target is already on this path; for example, for Project to
          // Customer, Customer's relation back to Project is dropped.
          relation.Value.Target.Relations
            .Where(r => !relation.Key.PreviousTargetUuid.Contains(r.Target.ElementGuid))
            .ToList()
            .ForEach(r =>
            {
              // A fresh copy per child keeps sibling paths from sharing one visited list.
              var previousTargetUuid = new List<Guid>(relation.Key.PreviousTargetUuid);
              previousTargetUuid.Add(r.Target.ElementGuid);
              // For the queued path "Customer" with friendly name "Customer", a relation "Address"
              // gives path "Customer.Address" and friendly name "Customer / " plus its localized
              // name.
              var relationPath = relation.Key.RelationPath + "." + r.Name;
              var invariantFriendlyName = relation.Key.InvariantFriendlyName + " / " + l.GetLocalizedFriendlyName(r, culture);
              if (dataContext.Environment.HasMatchingStaticallyEvaluatablePermission(r.EnabledPermissions, PermissionType.Read))
              {
                relations.Add(new PropertyDescription(previousTargetUuid, relationPath, invariantFriendlyName), r);
                properties.Add(new ModelEntityFilterProperty
                {
                  Path = relationPath,
                  InvariantFriendlyPath = invariantFriendlyName,
                  Property = r
                });
              }
            });

          //Create a nested uuid property for this relation
          var uuidPath = relation.Key.RelationPath + "." + relation.Value.Target.Name + "Uuid";
          if (!uuidProperties.ContainsKey(uuidPath))
          {
            // Keyed by the full Uuid path, but the Name is only the target's name plus "Uuid"; e.g.
            // path "Project.Customer" gives Name "CustomerUuid" and Path
            // "Project.Customer.CustomerUuid".
            uuidProperties.Add(uuidPath, new GuidProperty {Name = relation.Value.Target.Name + "Uuid"});
          }
          properties.Add(new ModelEntityFilterProperty
          {
            Path = relation.Key.RelationPath + "." + relation.Value.Target.Name + "Uuid",
            InvariantFriendlyPath = relation.Key.InvariantFriendlyName + " / Uuid",
            Property = uuidProperties[uuidPath]
          });

          // Every property of the target is listed under the relation's path, e.g.
          // "Customer.City".
          relation.Value.Target.Properties.ToList().ForEach(p =>
          {
            properties.Add(new ModelEntityFilterProperty
            {
              Path = relation.Key.RelationPath + "." + p.Name,
              InvariantFriendlyPath = relation.Key.InvariantFriendlyName + " / " + l.GetLocalizedFriendlyName(p, culture),
              Property = p
            });
          });
        }

        if (relations.ContainsKey(relation.Key))
        {
          relations.Remove(relation.Key);
        }
      }

      // Root properties readable under the current permissions come first, sorted by friendly
      // name, then the collected entries sorted by friendly path; Union drops any item equal to
      // one already yielded.
      return modelEntity.Properties
        .Where(p => dataContext.Environment.HasMatchingStaticallyEvaluatablePermission(p.EnabledPermissions, PermissionType.Read))
        .ToList()
        .Select(p => new ModelEntityFilterProperty { Path = p.Name, InvariantFriendlyPath = l.GetLocalizedFriendlyName(p, culture), Property = p })
        .OrderBy(p => p.InvariantFriendlyPath).Union(properties.OrderBy(p => p.InvariantFriendlyPath));
    }

    /// <summary>
    /// Path state for a queued relation: target GUIDs visited on the way, the dotted path and the "
    /// / "-joined friendly name.
    /// </summary>
    private class PropertyDescription
    {
      public PropertyDescription(List<Guid> previousTargetUuid, string relationPath, string invariantFriendlyName)
      {
        PreviousTargetUuid = previousTargetUuid;
        RelationPath = relationPath;
        InvariantFriendlyName = invariantFriendlyName;
      }
      public List<Guid> PreviousTargetUuid { get; set; }
      public string RelationPath { get; set; }
      public string InvariantFriendlyName { get; set; }
    }
  }
}
