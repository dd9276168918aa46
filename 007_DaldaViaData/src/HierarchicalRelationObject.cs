/*
 * Implements an entity object for a hierarchical relation in which one step of the path is active
 * at a time. SetMember stores the value under the chosen step and null under every other step,
 * then records which step it chose. GetMember starts at that recorded step and follows the path's
 * relations down to the requested step. When any relation identifier changes, the identifiers of
 * the other steps are cleared, along with the stored values of all steps.
 */
namespace DaldaVia.Data
{
using System;
using System.Linq;
using System.Runtime.Serialization;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;

[DataContract]
public class HierarchicalRelationObject : EntityObject
{
    internal HierarchicalRelationObject(HierarchicalRelation relation, ModelEntityBase entity) : base(entity, Guid.Empty, false)
    {
        HierarchicalRelation = relation;
        // Ties identifier changes to the clearing logic in OnRelationIdentifiersChanged.
        this.RelationIdentifiers.Changed += this.OnRelationIdentifiersChanged;
    }

    internal HierarchicalRelation HierarchicalRelation { get; private set; }

    private string NameOfSetRelation { get; set; }


    public override object GetMember(string name)
    {
        EntityObject current = null;
        int memberPermissionIndex;
        bool isPermissionEntity;
        string memberName;
        int contentIndex;
        // Only the resolved member name is used below; the permission and content outputs are
        // ignored.
        ContentMap.TryGetFullInfo(name, out memberPermissionIndex, out isPermissionEntity, out contentIndex, out memberName);

        bool found = false;
        int level = 0;
        int max = HierarchicalRelation.HierarchyRelations.Count();

        foreach (Relation r in HierarchicalRelation.HierarchyRelations)
        {
            HierarchicalRelation hr = r as HierarchicalRelation;            

            string relName;
            relName = hr != null ? hr.RelationName : r.Name;

            // Example: path A.B.C with A set and "C" requested. At A, current becomes A's value;
            // at B, it navigates through current to C; at C, the names match and that value is
            // returned. Each next hop looks the relation up by its Name, not by its RelationName.
            if (relName == NameOfSetRelation)
            {
                found = true;
                current = base.GetMember(relName) as EntityObject;

                if (current == null)
                {
                    return null;
                }
            }

            if (found)
            {
                if (memberName == relName)
                {
                    return current;
                }
                else
                {
                    if (level < max-1)
                    {
                        current = current.GetMember(HierarchicalRelation.HierarchyRelations.Skip(level + 1).First().Name) as EntityObject;
                        if (current == null)
                        {
                            return null;
                        }
                    }
                }
            }
            level++;
        }

        // This is reached when no step has been set or when the requested name lies before the set
        // step or outside the path.
        return base.GetMember(memberName);
    }

    /// <summary>
    /// Bypasses the path navigation and reads the stored member directly.
    /// </summary>
    public override object GetActualMember(string name)
    {
        return base.GetMember(name);
    }
    
    public override void SetMember(string name, object value)
    {
        foreach (Relation r in HierarchicalRelation.HierarchyRelations)
        {
            HierarchicalRelation hr = r as HierarchicalRelation;

            string relName;
            relName = hr != null ? hr.RelationName : r.Name;
            
            // The name must exist in Entity.Relations. Only the step whose name matches receives
            // the value; every other step is reset to null.
            base.SetMember(relName, (relName == Entity.Relations[name].Name) ? value : null);
        }
        // GetMember starts navigating from the step recorded here.
        NameOfSetRelation = name;
        // Raised after the values are stored, so listeners read the new step.
        OnPropertyChanged(name);
    }


    public override System.Dynamic.DynamicMetaObject GetMetaObject(System.Linq.Expressions.Expression parameter)
    {
        // Dynamic member access binds through DynamicObject.DynamicMetaObject for this instance.
        return new DynamicObject.DynamicMetaObject(this, parameter);
    }

    private void CheckPropertyName(string name)
    {
        // Exactly one step must carry the name; no match or a duplicate throws.
        if (HierarchicalRelation.HierarchyRelations.Count(r => (r is HierarchicalRelation && ((HierarchicalRelation)r).RelationName == name) || (!(r is HierarchicalRelation) && r.Name == name)) != 1)
        {
            throw new System.ArgumentException("The specified property is not valid.", name);
        }
    }

    private void OnRelationIdentifiersChanged(object sender, RelationIdentifierChangedEventArgs args)
    {
        foreach (Relation r in HierarchicalRelation.HierarchyRelations)
        {
            HierarchicalRelation hr = r as HierarchicalRelation;

            string relName;
            relName = hr != null ? hr.RelationName : r.Name;
            
            // Unsubscribing first keeps the identifier resets below from re-entering this handler;
            // the handler is re-subscribed after each step.
            this.RelationIdentifiers.Changed -= this.OnRelationIdentifiersChanged;
            if (args.RelationName != relName)
            {
                Guid? relationIdentifier = this.RelationIdentifiers[relName];
                if (relationIdentifier != null)
                {
                    this.RelationIdentifiers[relName] = null;
                }
            }

            this.RelationIdentifiers.Changed += this.OnRelationIdentifiersChanged;
            // The stored value is cleared for every step, including the one whose identifier
            // changed.
            base.SetMember(relName, null);
        }

    }

}
}
