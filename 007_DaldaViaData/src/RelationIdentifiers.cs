/*
 * Keeps the Guid of each related record for one entity object, in an array indexed by the relation
 * slot that the object's content map reports. A read prefers the loaded related object's
 * ObjectUuid and falls back to the stored Guid. A write stores the Guid, clears the loaded object
 * through the entity object and raises Changed. Names that are not relations go to the base class.
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data
{
    public sealed class RelationIdentifiers : DynamicObject
    {
        private EntityObject entityObject;
        private Guid?[] relationIdentifiers;

        internal RelationIdentifiers(EntityObject entityObject)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }

            // There is one slot per relation in AllRelations, and every slot starts null;
            // content-map relation indexes must fall inside this length.
            relationIdentifiers = new Guid?[entityObject.Entity.AllRelations.Count];
            this.entityObject = entityObject;
        }

        public event EventHandler<RelationIdentifierChangedEventArgs> Changed;

        public Guid? this[string name]
        {
            get
            {
                return (Guid?)GetMember(this.entityObject.Entity.AllRelations[name].Name);
            }
            set
            {
                SetMember(this.entityObject.Entity.Relations[name].Name, value);
            }
        }

        public override object GetMember(string name)
        {
            return GetMember(name, false);
        }

        /// <summary>
        /// Lookup order is the loaded related object, then the stored identifier, then null for a
        /// known relation that has neither, and only after that the base lookup. For example, a
        /// loaded related object with id X returns X whatever Guid the slot holds.
        /// </summary>
        public object GetMember(string name, bool ignorePermissions = false)
        {
            int index;
            bool isReadOnly;
            string fullName;
            int relationIdentifierIndex;

            entityObject.ContentMap.TryGetFullInfo(name, out index, out isReadOnly, out relationIdentifierIndex, out fullName);
            EntityObject relatedObject = entityObject.GetActualMember(name, ignorePermissions) as EntityObject;

            if (relatedObject != null)
            {
                return relatedObject.ObjectUuid;
            }

            Guid? relationIdentifier = relationIdentifierIndex >= 0 && relationIdentifierIndex < relationIdentifiers.Length ? relationIdentifiers[relationIdentifierIndex] : null;
            if (relationIdentifier != null)
            {
                return relationIdentifier;
            }

            if (entityObject.Entity.AllRelations.Contains(name))
            {
                return null;
            }

            return base.GetMember(name);
        }

        public override void SetMember(string name, object value)
        {
            SetMember(name, value, false);
        }

        public void SetMember(string name, object value, bool initialization)
        {
            SetMember(name, value, initialization, false);
        }

        /// <summary>
        /// The Guid-or-null check runs before the relation test, so even names that fall through to
        /// the base class must be given a Guid or null.
        /// </summary>
        public void SetMember(string name, object value, bool initialization, bool ignoreDefaultValues)
        {
            string fullName;
            int contentMapIndex;
            bool isReadOnly;
            int relationIdentifierIndex;
            entityObject.ContentMap.TryGetFullInfo(name, out contentMapIndex, out isReadOnly, out relationIdentifierIndex, out fullName);

            if (!(value is Guid) && value != null)
            {
                throw new ArgumentException("value has to be of type Guid or null.");
            }

            if (entityObject.Entity.Relations.Count(r => r.Name == fullName) > 0)
            {
                // Clearing the loaded object first means a later GetMember returns the identifier
                // stored below rather than the ObjectUuid of the previously loaded object.
                entityObject.SetMember(name, null, initialization, ignoreDefaultValues); // if a relation is changed, remove actual object from content map

                if (value == null)
                {
                    relationIdentifiers[relationIdentifierIndex] = null;
                }
                else
                {
                    relationIdentifiers[relationIdentifierIndex] = (Guid)value;
                }

                if (initialization)
                {
                    // When a relation was changed, but identifiers and relations do not match yet, 
                    // the state stays changed. If now we reinitialize the relation identifier,
                    // we also need to set the state to unchanged.
                    entityObject.ResetCrudStatus();
                }

                // Changed fires on every relation write, including initialization and writes of an
                // unchanged Guid, and it carries the name as passed in, not the resolved full
                // name.
                if (Changed != null)
                {
                    this.Changed(this, new RelationIdentifierChangedEventArgs() { RelationName = name });
                }
            }
            else
            {
                base.SetMember(name, value);
            }
        }

        /// <summary>
        /// Resolves both slot indexes from the relation's name and then delegates; unlike
        /// SetMember, this path neither resets the CRUD status nor raises Changed.
        /// </summary>
        internal void SetRelation(Relation relation, object value, bool initialization)
        {
            int index;
            bool isReadOnly;
            string fullName;
            int relationIdentifierIndex;

            entityObject.ContentMap.TryGetFullInfo(relation.Name, out index, out isReadOnly, out relationIdentifierIndex, out fullName);
            SetRelation(index, relationIdentifierIndex, value, initialization);
        }

        internal void SetRelation(int index, int relationIdentifierIndex, object value, bool initialization)
        {
            if (!(value is Guid) && value != null)
            {
                throw new ArgumentException("value has to be of type Guid or null.");
            }

            // Here the loaded object is cleared by content-map index, which skips the name lookup,
            // and default values are not ignored.
            entityObject.SetMember(index, null, initialization, false); // if a relation is changed, remove actual object from content map

            if (value == null)
            {
                relationIdentifiers[relationIdentifierIndex] = null;
            }
            else
            {
                relationIdentifiers[relationIdentifierIndex] = (Guid)value;
            }
        }

        /// <summary>
        /// Clears only the identifier slot; a loaded related object, if there is one, stays in
        /// place.
        /// </summary>
        internal void ClearRelation(int relationIdentifierIndex)
        {
            relationIdentifiers[relationIdentifierIndex] = null;
        }

        /// <summary>
        /// Copies slot by slot over the source array's length, so both objects need the same
        /// relation layout; no Changed event is raised.
        /// </summary>
        internal void UpdateFrom(RelationIdentifiers relationIdentifiers)
        {
            for (int i = 0; i < relationIdentifiers.relationIdentifiers.Length; i++)
            {
                this.relationIdentifiers[i] = relationIdentifiers.relationIdentifiers[i];
            }
        }
    }
}
