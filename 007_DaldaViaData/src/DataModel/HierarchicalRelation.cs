/*
 * Models a relation that follows a dotted path of relations starting at its parent entity, and
 * resolves that path lazily into a cached list of Relation steps. Once Hierarchy holds a non-empty
 * value it cannot change. Assigning it clears the cache, so the next read of HierarchyRelations
 * walks the path one entity at a time. That resolved list feeds three things: the storage columns,
 * with one Guid column per step; the matrix template; and the HierarchicalRelationObject
 * instances, which this class creates with write permission on everything. RelationName keeps an
 * ownership prefix, either detected in the assigned value or prepended from OwnershipPrefix.
 */
namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.Security;
    using System.Collections;

    [DataContract]
    public class HierarchicalRelation : Relation
    {
        private string relationName;
        private string hierarchy;
        private string hierarchicalBackReferenceName;
        /// <summary>
        /// A null value means the path has not been resolved yet; the Hierarchy setter resets it to
        /// null.
        /// </summary>
        private List<Relation> hierarchyRelations;

        public HierarchyRelationMatrixTemplate GetHierarchyRelationMatrix()
        {
            // Reading HierarchyRelations here may resolve the path first, so a bad path surfaces
            // as a SemanticException from this call.
            return new HierarchyRelationMatrixTemplate(HierarchyRelations);
        }

        public HierarchicalRelation()
        {
        }

        /// <summary>
        /// RelationName is copied through its setter, so the prefix handling runs again on the
        /// copied value; the resolved step list is not copied and is rebuilt on first read.
        /// </summary>
        public HierarchicalRelation(HierarchicalRelation element): base(element)
        {
            RelationName = element.RelationName;
            Hierarchy = element.Hierarchy;
            HierarchicalBackReferenceName = element.HierarchicalBackReferenceName;
        }

        public HierarchicalRelation(IEnumerable<KeyValuePair<object, object>> properties): base(properties)
        {
        }

        [DataMember]
        public string RelationName
        {
            get { return relationName; }
            set
            {
                // The first three characters are the prefix candidate; a value of two characters
                // or fewer is used whole, and a null value stays null.
                string prefix = value != null && value.Length > 2 ? value.Substring(0, 3) : value;
                bool containsPrefix = prefix != null && Prefixes.DatabasePrefixes.Contains(prefix);
                if (containsPrefix)
                {
                    this.relationName = value;
                    SetOwnershipPrefix(prefix);
                }
                else
                {
                    // Example: with OwnershipPrefix "X" and value "Orders" the stored name becomes
                    // "X_Orders"; without an ownership prefix the value is stored unchanged.
                    this.relationName = value != null && !string.IsNullOrEmpty(this.OwnershipPrefix) ? this.OwnershipPrefix + "_" + value : value;
                }
                // Notifications go out for Name and Ownership rather than for RelationName.
                OnPropertyChanged("Name");
                OnPropertyChanged("Ownership");
            }
        }

        public IEnumerable<Relation> HierarchyRelations
        {
            get
            {
                if (hierarchyRelations == null)
                {
                    RefreshHierarchyRelations();
                }

                return hierarchyRelations;
            }
        }

        [DataMember]
        public string Hierarchy
        {
            get { return hierarchy; }
            set
            {
                // Only an unset or empty hierarchy may be assigned; any later assignment throws.
                if (!string.IsNullOrEmpty(hierarchy))
                {
                    throw new InvalidOperationException("Hierarchy cannot be changed once it has been set.");
                }

                hierarchy = value;
                // Clearing the cache makes the next HierarchyRelations read resolve the new path.
                hierarchyRelations = null;
            }
        }

        [DataMember]
        public string HierarchicalBackReferenceName
        {
            get { return hierarchicalBackReferenceName; }
            set
            {
                if (hierarchicalBackReferenceName != value)
                {
                    hierarchicalBackReferenceName = value;
                    OnPropertyChanged("HierarchicalBackReferenceName");
                }
            }
        }

        [XmlIgnore]
        public override Collection<StorageColumn> StorageColumns
        {
            get
            {
                var result = new Collection<StorageColumn>();

                // Produces one column per step, named after this relation and the step. Example:
                // Name "H" with a step whose name is "R" gives "Relation_H_Relation_R".
                // Hierarchical steps contribute their RelationName and plain steps their Name.
                foreach (var item in this.HierarchyRelations)
                {
                    HierarchicalRelation hrel = item as HierarchicalRelation;
                    StorageColumn storageColum = null;

                    string relName=null;
                    if (hrel != null)
                    {
                        relName = hrel.RelationName;
                        storageColum = new StorageColumn("Relation_" + Name+"_Relation_"+ relName, typeof(Guid), this.Ownership, item.Target, true);
                    }
                    else
                    {
                        relName=item.Name;
                        storageColum = new StorageColumn("Relation_" + Name + "_Relation_" + relName, typeof(Guid), this.Ownership, item.Target, true);
                    }
                    storageColum.EntityObjectProperties.Add(Name);
                    storageColum.EntityObjectProperties.Add(relName);
                    result.Add(storageColum);
                }

                return result;
            }
        }

        private void RefreshHierarchyRelations()
        {
            // Hierarchy must be set before the list is resolved. Example: "A.B" looks up A on the
            // parent entity, then looks up B on A's target.
            string[] hierarchyArray = this.hierarchy.Split('.');

            Relation currentRelation;
            List<Relation> relations = new List<Relation>();
            ModelEntityBase currentEntityType = this.Parent as ModelEntityBase;
            foreach (string s in hierarchyArray)
            {
                if (ModelElement.IsValidIdentifier(s) == false)
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier.", s));
                }
                if (currentEntityType.Relations.Contains(s) == false)
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Relation with name '{0}' does not exist in '{1}'", s, this.Target.Name));
                }
                currentRelation = currentEntityType.Relations[s];
                relations.Add(currentRelation);

                // The target of each step becomes the entity searched by the next segment.
                currentEntityType = currentRelation.Target;
            }

            this.hierarchyRelations = relations;
        }

        internal HierarchicalRelationObject CreateHierarchicalRelationObject(ModelEntityBase entity)
        {
            // Every permission, initial and current, for the object and for each of its members,
            // starts as Write.
            var relationObject = new HierarchicalRelationObject(this, entity);
            relationObject.InitialPermission = PermissionType.Write;
            relationObject.Permission = PermissionType.Write;
            for (int i = 0; i < relationObject.InitialMemberPermissions.Length; i++)
            {
                relationObject.InitialMemberPermissions[i] = PermissionType.Write;
                relationObject.MemberPermissions[i] = PermissionType.Write;
            }
            return relationObject;
        }
    }
}
