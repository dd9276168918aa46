namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;

    using Newtonsoft.Json;

    /// <summary>
    /// Base class of every element of the model (entities, properties, relations, views, actions, ...).
    /// The name is kept without its ownership prefix; <see cref="Name"/> returns it with the prefix of
    /// the current <see cref="Ownership"/> (SYS_, APP_, USR_), so a change of ownership renames the element.
    /// </summary>
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModelElement : NamedDynamicObject, IDataErrorInfo
    {
        /// <summary>
        /// Properties that may be updated on system and application specific elements outside system mode.
        /// </summary>
        public static readonly string[] UpdateableProperties = new[] { "InvariantFriendlyName", "DefaultDisplayPropertyName", "IsDefaultDisplayProperty" };

        private static readonly Regex IdentifierRegex = new Regex("^[A-Za-z_][A-Za-z0-9_]*$", RegexOptions.Compiled);

        private List<ModelElement> children;
        private ModelElement parent;
        private string nonPrefixedName;
        private Guid elementGuid = Guid.NewGuid();
        private string invariantFriendlyName;
        private Ownership ownership;
        private PersistBehavior persistBehavior = PersistBehavior.Full;

        protected ModelElement()
        {
        }

        protected ModelElement(ModelElement element)
        {
            this.nonPrefixedName = element.nonPrefixedName;
            this.elementGuid = element.elementGuid;
            this.invariantFriendlyName = element.invariantFriendlyName;
            this.ownership = element.ownership;
            this.persistBehavior = element.persistBehavior;
        }

        protected ModelElement(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        public override string Name
        {
            get
            {
                if (this.nonPrefixedName == null)
                {
                    return null;
                }

                return this.OwnershipPrefix == null ? this.nonPrefixedName : this.OwnershipPrefix + "_" + this.nonPrefixedName;
            }

            set
            {
                // A prefixed name carries its ownership, e.g. "SYS_Salt" makes the element a system element.
                var prefix = GetOwnershipPrefix(value);
                if (prefix != null)
                {
                    this.SetOwnershipPrefix(prefix.Substring(0, 3));
                }

                this.nonPrefixedName = StripOwnershipPrefix(value);
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the name without the ownership prefix.
        /// </summary>
        public string NonPrefixedName
        {
            get { return this.nonPrefixedName; }
        }

        /// <summary>
        /// Gets the ownership prefix of the element without underscore ("SYS", "APP", "USR"), or null.
        /// </summary>
        public string OwnershipPrefix
        {
            get
            {
                switch (this.ownership)
                {
                    case Ownership.System:
                        return "SYS";
                    case Ownership.ApplicationSpecific:
                        return "APP";
                    case Ownership.User:
                        return "USR";
                    default:
                        return null;
                }
            }
        }

        [DataMember]
        [JsonProperty]
        public Guid ElementGuid
        {
            get { return this.elementGuid; }
            set
            {
                this.elementGuid = value;
                this.OnPropertyChanged("ElementGuid");
            }
        }

        [DataMember]
        [JsonProperty]
        public string InvariantFriendlyName
        {
            get { return this.invariantFriendlyName; }
            set
            {
                this.invariantFriendlyName = value;
                this.OnPropertyChanged("InvariantFriendlyName");
            }
        }

        [DataMember]
        [JsonProperty]
        public Ownership Ownership
        {
            get { return this.ownership; }
            set
            {
                this.ownership = value;
                this.OnPropertyChanged("Ownership");
            }
        }

        [DataMember]
        [JsonProperty]
        public virtual PersistBehavior PersistBehavior
        {
            get { return this.persistBehavior; }
            set
            {
                this.persistBehavior = value;
                this.OnPropertyChanged("PersistBehavior");
            }
        }

        [JsonIgnore]
        public ModelElement Parent
        {
            get { return this.parent; }
        }

        [JsonIgnore]
        public IEnumerable<ModelElement> Children
        {
            get { return this.ChildList; }
        }

        public ulong CreationVersion { get; set; }

        public ulong LastUpdateVersion { get; set; }

        public Guid? CurrentSyncSource { get; set; }

        public bool IsSystemElement
        {
            get { return this.ownership == Ownership.System; }
        }

        public bool IsApplicationSpecificElement
        {
            get { return this.ownership == Ownership.ApplicationSpecific; }
        }

        public bool IsUserElement
        {
            get { return this.ownership == Ownership.User; }
        }

        public bool IsSystemOrApplicationSpecificElement
        {
            get { return this.IsSystemElement || this.IsApplicationSpecificElement; }
        }

        public bool IsFullPersistBehavior
        {
            get { return this.PersistBehavior == PersistBehavior.Full; }
        }

        public bool IsNonePersistBehavior
        {
            get { return this.PersistBehavior == PersistBehavior.None; }
        }

        /// <summary>
        /// Gets the validation messages of this element (not of its children), one per line.
        /// </summary>
        public string Error
        {
            get { return string.Join(System.Environment.NewLine, this.GetValidationMessages().Select(m => m.ErrorMessage)); }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get { return string.Join(System.Environment.NewLine, this.GetValidationMessages().Where(m => m.PropertyName == columnName).Select(m => m.ErrorMessage)); }
        }

        private List<ModelElement> ChildList
        {
            get { return this.children ?? (this.children = new List<ModelElement>()); }
        }

        public static bool IsValidIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && IdentifierRegex.IsMatch(name);
        }

        /// <summary>
        /// Returns the ownership prefix of a name including the underscore ("SYS_", "APP_", "USR_"), or null.
        /// </summary>
        public static string GetOwnershipPrefix(string name)
        {
            if (name != null && name.Length >= 4 && name[3] == '_' && Prefixes.DatabasePrefixes.Contains(name.Substring(0, 3)))
            {
                return name.Substring(0, 4);
            }

            return null;
        }

        public static string StripOwnershipPrefix(string name)
        {
            return GetOwnershipPrefix(name) == null ? name : name.Substring(4);
        }

        public abstract void Accept(ModelElementVisitor visitor);

        /// <summary>
        /// Tells whether the element was changed in the version range [min, max] by another replica than the sync partner.
        /// </summary>
        public bool HasChanged(ulong minVersion, ulong maxVersion, Guid syncPartnerReplicaId)
        {
            return this.LastUpdateVersion >= minVersion && this.LastUpdateVersion <= maxVersion && this.CurrentSyncSource != syncPartnerReplicaId;
        }

        public T FindAncestor<T>() where T : ModelElement
        {
            return this.FindAncestor(e => e is T) as T;
        }

        public ModelElement FindAncestor(Func<ModelElement, bool> predicate)
        {
            for (var element = this.parent; element != null; element = element.parent)
            {
                if (predicate(element))
                {
                    return element;
                }
            }

            return null;
        }

        internal void SetName(string name)
        {
            this.nonPrefixedName = StripOwnershipPrefix(name);
        }

        internal void SetOwnership(Ownership ownership)
        {
            this.ownership = ownership;
        }

        internal void SetPersistBehavior(PersistBehavior persistBehavior)
        {
            this.persistBehavior = persistBehavior;
        }

        /// <summary>
        /// Sets the ownership that belongs to a prefix without underscore ("SYS", "APP", "USR").
        /// </summary>
        protected void SetOwnershipPrefix(string prefix)
        {
            switch (prefix)
            {
                case "SYS":
                    this.Ownership = Ownership.System;
                    break;
                case "APP":
                    this.Ownership = Ownership.ApplicationSpecific;
                    break;
                case "USR":
                    this.Ownership = Ownership.User;
                    break;
            }
        }

        /// <summary>
        /// Raises PropertyChanged and, when the element belongs to a model that tracks changes, queues an update.
        /// </summary>
        protected new void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            var model = this.FindAncestor<Model>();
            var property = this.GetType().GetProperty(propertyName);
            if (model != null && model.TrackChanges && property != null && property.CanRead)
            {
                model.EnqueueOperation(new UpdateOperation(this, propertyName, property.GetValue(this, null)));
            }
        }

        /// <summary>
        /// Sets the parent; the "Parent" change is notified but never queued as a model update.
        /// </summary>
        protected internal virtual void Attach(ModelElement newParent)
        {
            this.parent = newParent;
            base.OnPropertyChanged("Parent");
        }

        protected internal virtual void Detach()
        {
            this.parent = null;
            base.OnPropertyChanged("Parent");
        }

        /// <summary>
        /// Keeps the children and their parent in step with a child collection of this element, and queues
        /// create and delete operations when the element belongs to a model that tracks changes.
        /// </summary>
        protected internal void UpdateChildren(NotifyCollectionChangedEventArgs e)
        {
            var model = this as Model ?? this.FindAncestor<Model>();
            var track = model != null && model.TrackChanges;

            if (e.OldItems != null)
            {
                foreach (var child in e.OldItems.OfType<ModelElement>())
                {
                    this.ChildList.Remove(child);
                    if (track)
                    {
                        model.EnqueueOperation(new DeleteOperation(child, this, model));
                    }

                    child.Detach();
                }
            }

            if (e.NewItems != null)
            {
                foreach (var child in e.NewItems.OfType<ModelElement>())
                {
                    if (!this.ChildList.Contains(child))
                    {
                        this.ChildList.Add(child);
                    }

                    child.Attach(this);
                    if (track)
                    {
                        child.EnqueueCreateOperations(model);
                    }
                }
            }
        }

        /// <summary>
        /// Validates the element; the base checks the name and, if asked, validates the children.
        /// </summary>
        /// <param name="messages">The list the validation messages are added to.</param>
        /// <param name="validateRecursively">True to validate all children too.</param>
        protected internal virtual void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            if (string.IsNullOrEmpty(this.nonPrefixedName))
            {
                messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "Name", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The {0} '{1}' has no name.", this.GetType().Name, this.ElementGuid) });
            }

            if (validateRecursively)
            {
                foreach (var child in this.ChildList.ToList())
                {
                    child.Validate(ref messages, true);
                }
            }
        }

        private IList<PropertyValidationMessage> GetValidationMessages()
        {
            IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
            this.Validate(ref messages, false);
            return messages;
        }

        private void EnqueueCreateOperations(Model model)
        {
            model.EnqueueOperation(new CreateOperation(this));
            foreach (var child in this.ChildList)
            {
                child.EnqueueCreateOperations(model);
            }
        }
    }
}
