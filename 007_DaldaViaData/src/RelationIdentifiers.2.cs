namespace DaldaVia.Data
{
    using System;
    using System.Dynamic;
    using System.Linq;

    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Provides functions to manage relationIdentifiers of a <see cref="EntityObject"/>.
    /// </summary>
    public sealed class RelationIdentifiers : DynamicObject
    {
        #region Fields

        /// <summary>
        /// Equals the <see cref="EntityObject"/> <see cref="RelationIdentifiers"/> object belongs to.
        /// </summary>
        private EntityObject entityObject;

        /// <summary>
        /// Holds the identifiers of the relations.
        /// </summary>
        private Guid?[] relationIdentifiers;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationIdentifiers"/> class.
        /// </summary>
        /// <param name="entityObject"><see cref="EntityObject"/> that holds the <see cref="RelationIdentifiers"/>.</param>
        internal RelationIdentifiers(EntityObject entityObject)
        {
            if (entityObject == null)
            {
                throw new ArgumentNullException("entityObject");
            }

            // The array has one slot per entry in AllRelations, so every relationIdentifierIndex
            // from the content map must stay below that count.
            this.relationIdentifiers = new Guid?[entityObject.Entity.AllRelations.Count];
            this.entityObject = entityObject;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a RelationIdentifier of <see cref="RelationIdentifiers"/> is changed.
        /// </summary>
        public event EventHandler<RelationIdentifierChangedEventArgs> Changed;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a <see cref="Guid"/> with the given relation name of the <see cref="EntityObject"/>
        /// </summary>
        /// <param name="name">The relation name.</param>
        /// <returns>The <see cref="Guid"/> of the relation defined by the given relation name.</returns>
        public Guid? this[string name]
        {
            get
            {
                // The getter looks the name up in AllRelations, but the setter below uses
                // Relations, so a name found only in AllRelations can be read here but not set.
                return (Guid?)this.GetMember(this.entityObject.Entity.AllRelations[name].Name, false);
            }

            set
            {
                // Indexing Relations by name resolves the full relation name before SetMember is
                // called.
                this.SetMember(this.entityObject.Entity.Relations[name].Name, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a <see cref="Guid"/> with given relation name of the <see cref="EntityObject"/>
        /// Api compability.
        /// </summary>
        /// <param name="name">The relation name.</param>
        /// <returns>The <see cref="Guid"/> of the relation defined by the given relation name or <c>null</c> when not set.</returns>
        public override object GetMember(string name)
        {
            return this.GetMember(name, false);
        }

        /// <summary>
        /// Gets the member.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="ignorePermissions">if set to <c>true</c> [ignore permissions].</param>
        /// <returns>The member</returns>
        public object GetMember(
            string name,
            bool ignorePermissions = false)
        {
            int index;
            bool isRelation;
            string fullName;
            int relationIdentifierIndex;
            // The out values of TryGetFullInfo are used without checking its result, so an unknown
            // name leaves relationIdentifierIndex at whatever the map writes for a failed lookup.
            this.entityObject.ContentMap.TryGetFullInfo(name, out index, out isRelation, out relationIdentifierIndex, out fullName);
            // A loaded related object takes precedence over any stored identifier, so its
            // ObjectUuid is returned even when the array slot holds a different Guid.
            EntityObject member = this.entityObject.GetActualMember(name, ignorePermissions) as EntityObject;
            if (member != null)
            {
                return member.ObjectUuid;
            }
            else
            {
                Guid? relationIdentifier = this.relationIdentifiers[relationIdentifierIndex];
                if (relationIdentifier.HasValue)
                {
                    return relationIdentifier;
                }
                else
                {
                    // A known relation with no identifier and no loaded object yields null instead
                    // of falling through to the dynamic base lookup.
                    if (this.entityObject.Entity.AllRelations.Contains(name))
                    {
                        return null;
                    }
                    else
                    {
                        return base.GetMember(name);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="RelationIdentifiers.relationIdentifiers"/> of the <see cref="EntityObject"/>
        /// Api compability.
        /// </summary>
        /// <param name="name">The entity name.</param>
        /// <param name="value">The new relation.</param>
        public override void SetMember(string name, object value)
        {
            this.SetMember(name, value, false);
        }

        /// <summary>
        /// Sets the <see cref="RelationIdentifiers.relationIdentifiers"/> of the <see cref="EntityObject"/>
        /// Api compability.
        /// </summary>
        /// <param name="name">The entity name.</param>
        /// <param name="value">The new relation.</param>
        /// <param name="initialization">If set to <c>true</c> [initialization].</param>
        public void SetMember(string name, object value, bool initialization)
        {
            this.SetMember(name, value, initialization, false);
        }

        /// <summary>
        /// Sets the <see cref="RelationIdentifiers.relationIdentifiers"/> of the <see cref="EntityObject"/>
        /// Api compability.
        /// </summary>
        /// <param name="name">The entity name.</param>
        /// <param name="value">The new relation.</param>
        /// <param name="initialization">If set to <c>true</c> [initialization].</param>
        /// <param name="ignoreDefaultValues">If set to <c>true</c>, default values of new added properties will be ignored.</param>
        public void SetMember(
            string name,
            object value,
            bool initialization,
            bool ignoreDefaultValues)
        {
            string fullName;
            int propertyIndex;
            bool isRelation;
            int relationIdentifierIndex;

            // The name may be short or full; fullName from the content map is what gets matched
            // against the Relations names below.
            this.entityObject.ContentMap.TryGetFullInfo(name, out propertyIndex, out isRelation, out relationIdentifierIndex, out fullName);
            // Only a Guid or null is accepted; a Guid? holding a value boxes to Guid and passes,
            // while a string form of a Guid throws.
            if (!(value is Guid) && value != null)
            {
              throw new ArgumentException("value has to be of type Guid or null.");
            }
            
            if (this.entityObject.Entity.Relations.Count(r => r.Name == fullName) > 0)
            {
                // The loaded related object is cleared first so that GetMember falls back to the
                // identifier just stored, instead of returning the old object's uuid.
                this.entityObject.SetMember(name, null, initialization, ignoreDefaultValues);
                if (value == null)
                {
                    this.relationIdentifiers[relationIdentifierIndex] = null;
                }
                else
                {
                    this.relationIdentifiers[relationIdentifierIndex] = (Guid)value;
                }

                // During initialization the CRUD status is reset so that loading the identifier
                // does not mark the record as changed.
                if (initialization)
                {
                    this.entityObject.ResetCrudStatus();
                }

                // Changed is raised for every set of a relation, even when the value equals the
                // one already stored.
                if (this.Changed != null)
                {
                    this.Changed(this, new RelationIdentifierChangedEventArgs() { RelationName = name });
                }
            }
            else
            {
                // Names that are not relations go to DynamicObject.SetMember.
                base.SetMember(name, value);
            }
        }

        /// <summary>
        /// Sets the relation of a passed property with the passed index.
        /// </summary>
        /// <param name="relation">The relation to set.</param>
        /// <param name="value">The new relation.</param>
        /// <param name="initialization">If set to <c>true</c> [initialization].</param>
        internal void SetRelation(Relation relation, object value, bool initialization)
        {
            int index;
            bool isRelation;
            string fullName;
            int relationIdentifierIndex;
            // This resolves the name to both the property index and the array index, then
            // delegates to the index-based overload.
            this.entityObject.ContentMap.TryGetFullInfo(relation.Name, out index, out isRelation, out relationIdentifierIndex, out fullName);
            this.SetRelation(index, relationIdentifierIndex, value, initialization);
        }

        /// <summary>
        /// Sets the relation of a passed property with the passed index.
        /// </summary>
        /// <param name="index">Index of the relation.</param>
        /// <param name="relationIdentifierIndex">Index in the <see cref="relationIdentifiers"/> array.</param>
        /// <param name="value">The new relation.</param>
        /// <param name="initialization">If set to <c>true</c> [initialization].</param>
        internal void SetRelation(int index, int relationIdentifierIndex, object value, bool initialization)
        {
            if (!(value is Guid) && value != null)
            {
                throw new ArgumentException("value has to be of type Guid or null.");
            }

            // The related object is cleared by property index so that the stored identifier
            // becomes the value GetMember returns.
            this.entityObject.SetMember(index, null, initialization, false);
            if (value == null)
            {
                this.relationIdentifiers[relationIdentifierIndex] = null;
            }
            else
            {
                this.relationIdentifiers[relationIdentifierIndex] = (Guid)value;
            }
        }

        #endregion
    }
}
