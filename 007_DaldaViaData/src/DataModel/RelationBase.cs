using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DaldaVia.Data.Security;
using DaldaVia.Common;
using System.Linq;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Abstract class for establishing a relation between two entrys from the QueryModel. 
    /// </summary>
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    public abstract class RelationBase : ModelElement, INullable
    {
        /// <summary>
        /// Only this class assigns the collection. InitializeObject creates it with a change
        /// handler, and RemovePermissions replaces it. Until one of them runs, Permissions returns
        /// null.
        /// </summary>
        private ModelCollection<Permission> permissions;
        /// <summary>
        /// Lazy caches, filled on the first read of the Enabled* properties and set back to null
        /// whenever the permissions collection raises CollectionChanged. Changing IsDisabled or
        /// AccessType on a permission already in the collection does not clear them.
        /// </summary>
        private List<Permission> enabledPermissions;
        private List<Permission> enabledReadPermissions;
        private List<Permission> enabledWritePermissions;

        /// <summary>
        /// Creates a new RelationBase object.
        /// </summary>
        public RelationBase()
            : base()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationBase"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public RelationBase(RelationBase element)
            : base(element)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="RelationBase"/> class.
        /// </summary>
        /// <param name="properties">An optional key-value pair list of initial property values to set</param>
        public RelationBase(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {}

        /// <summary>
        /// The target of the relation.
        /// </summary>
        [DataMember]
        public abstract ModelEntityBase Target { get; set; }

        /// <summary>
        /// Whether or not the relation is nullable.
        /// </summary>
        [JsonProperty]
        public abstract bool IsNullable { get; set; }

        /// <summary>
        /// Gets a collection of permissions assigned to the relation.
        /// </summary>
        [JsonProperty]
        public ModelCollection<Permission> Permissions
        {
            get { return permissions; }
        }

        /// <summary>
        /// Gets the data type of the property.
        /// </summary>
        /// <value>the data type.</value>
        [JsonIgnore]
        public Type DataType
        {
            get
            {
                // Fixed for every relation, whatever the Target is; the value of a relation is
                // always an entity object.
                return typeof(EntityObject);
            }
        }

        /// <summary>
        /// Gets the IsCyclicRelation value
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is cyclic relation]; otherwise, <c>false</c>.
        /// </value>
        internal bool IsCyclicRelation
        {
            // True when the relation points back to the entity that owns it. Parent and Target
            // must both be set.
            get { return Parent.ElementGuid == Target.ElementGuid; }
        }

        /// <summary>
        /// Gets or sets the name of the target.
        /// </summary>
        /// <value>
        /// The name of the target.
        /// </value>
        internal string TargetName { get; set; }

        /// <summary>
        /// Returns all enabled permissions.
        /// </summary>
        internal List<Permission> EnabledPermissions
        {
            get
            {
                if (enabledPermissions != null)
                {
                    return enabledPermissions;
                }
                // The read and write lists below are filtered from this list, so a permission has
                // to be enabled before it can appear in either.
                enabledPermissions = Permissions.Where(p => !p.IsDisabled).ToList();
                return enabledPermissions;
            }
        }

        /// <summary>
        /// Returns all enabled read permissions.
        /// </summary>
        internal List<Permission> EnabledReadPermissions
        {
            get
            {
                if (enabledReadPermissions != null)
                {
                    return enabledReadPermissions;
                }
                enabledReadPermissions = EnabledPermissions.Where(p => p.AccessType == PermissionType.Read).ToList();
                return enabledReadPermissions;
            }
        }

        /// <summary>
        /// Returns all enabled write permissions.
        /// </summary>
        internal List<Permission> EnabledWritePermissions
        {
            get
            {
                if (enabledWritePermissions != null)
                {
                    return enabledWritePermissions;
                }
                enabledWritePermissions = EnabledPermissions.Where(p => p.AccessType == PermissionType.Write).ToList();
                return enabledWritePermissions;
            }
        }

        /// <summary>
        /// Creates a shallow copy of the relation.
        /// </summary>
        /// <returns>The copy of the relation.</returns>
        public abstract RelationBase ShallowCopy();

        /// <summary>
        /// Creates a shallow copy of the relation.
        /// </summary>
        /// <param name="name">The optional new name of the relation.</param>
        /// <param name="persistBehavior">The new PersistBehavior property value of the relation.</param>
        /// <param name="ownership">The new <see cref="Ownership" /> property value of the relation.</param>
        /// <param name="ignorePermissions">if set to <c>true</c> the new copy of the relation will not contain any permissions; otherwise the copies will contain copies of the permissions of the source relation.</param>
        /// <param name="ignoreDefaultValues">if set to <c>true</c> any DefaultValue relations in the object will be ignored.</param>
        /// <returns>
        /// The new shallow copy of the relation.
        /// </returns>
        public abstract RelationBase ShallowCopy(string name, PersistBehavior persistBehavior, Ownership ownership, bool ignorePermissions = false, bool ignoreDefaultValues = false);

        /// <summary>
        /// Attaches a new parent to the element.
        /// </summary>
        /// <param name="newParent">The parent.</param>
        protected internal override void Attach(ModelElement newParent)
        {
            // Base attach runs first, so the permissions are re-parented to a relation that is
            // already attached.
            base.Attach(newParent);
            foreach (Permission permission in Permissions)
            {
                permission.Attach(this);
            }
        }

        /// <summary>
        /// Removes all the permissions.
        /// </summary>
        protected void RemovePermissions()
        {
            // Replacing the collection rather than clearing it raises no CollectionChanged, so the
            // system-element check does not run here.
            permissions = new ModelCollection<Permission>();
            permissions.CollectionChanged += Permissions_CollectionChanged;
            // An empty list is a computed result meaning no enabled permissions; null would mean
            // not yet computed.
            enabledPermissions = new List<Permission>();
            enabledReadPermissions = null;
            enabledWritePermissions = null;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        protected virtual void InitializeObject()
        {
            permissions = new ModelCollection<Permission>();

            // From here on, every change to the collection passes through
            // Permissions_CollectionChanged.
            Permissions.CollectionChanged += Permissions_CollectionChanged;
        }

        /// <summary>
        /// Permissions collection changed event handler.
        /// </summary>
        /// <param name="sender">The permissions collection.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        /// <exception cref="System.InvalidOperationException">
        /// Cannot add permissions to system relations
        /// </exception>
        private void Permissions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every kind of change lands here, removal as well as adding, so a system relation
            // rejects all of them. The throw comes before the caches are cleared and the children
            // are updated.
            if (IsSystemElement)
            {
                const string Message = "Cannot add permissions to system relations";
                Logger.Write(LogLevel.Debug, Message);
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Message));
            }

            // delete the cached values so they are recalculated from the modified collection
            enabledPermissions = null;
            enabledReadPermissions = null;
            enabledWritePermissions = null;

            this.UpdateChildren(e);
        }
    }
}
