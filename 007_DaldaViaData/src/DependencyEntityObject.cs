namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;
    using System.Threading;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.Security;

    /// <summary>
    /// Defines a class to wrap <see cref="EntityObject"/> class with <see cref="DynamicObject"/>
    /// </summary>
    public class DependencyEntityObject : DynamicObject, INotifyPropertyChanged, IEntityObject, IDataErrorInfo, IWeakEventListener
    {
        /// <summary>
        /// Created on first read of MemberAccessPermissions and then kept for the life of this
        /// wrapper. Creation is guarded by memberAccessPermissionsLock. NotifyPropertyPermissions
        /// reads this field directly, so it never forces creation.
        /// </summary>
        private MemberAccessPermissions memberAccessPermissions;
        private object memberAccessPermissionsLock = new object();
        private EntityObject entityObject;
        private IDataContext dataContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyEntityObject"/> class.
        /// </summary>
        public DependencyEntityObject()
        {
        }

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="Data.EntityObject"/> associated with this instance.
        /// </summary>
        public EntityObject EntityObject
        {
            get
            {
                return this.entityObject;
            }

            set
            {
                // Detach from the old record before switching, so change events of a record that
                // is no longer wrapped never reach this instance.
                if (this.entityObject != null)
                {
                    DaldaVia.Common.PropertyChangedEventManager.RemoveListener(this.entityObject, this, string.Empty);
                }

                this.entityObject = value;

                if (this.entityObject != null)
                {
                    // Only a non-null record is observed. After setting null, members such as
                    // ObjectUuid throw NullReferenceException until a record is set again.
                    DaldaVia.Common.PropertyChangedEventManager.AddListener(this.entityObject, this, string.Empty);
                }

                // Raised on every set, even when the same record is assigned again.
                this.OnPropertyChanged("EntityObject");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IDataContext"/> associated with this instance.
        /// </summary>
        public IDataContext DataContext
        {
            get
            {
                return this.dataContext;
            }

            set
            {
                this.dataContext = value;
                this.OnPropertyChanged("DataContext");
            }
        }

        /// <summary>
        /// Gets the object UUID of this instance.
        /// </summary>
        public Guid ObjectUuid
        {
            get
            {
                return this.EntityObject.ObjectUuid;
            }
        }

        /// <summary>
        /// Gets the entity model name of this instance.
        /// </summary>
        public string ModelEntityName
        {
            get
            {
                return this.EntityObject.ModelEntityName;
            }
        }

        /// <summary>
        /// Gets the wrapped entity object (self-reference)
        /// </summary>
        public EntityObject Me
        {
            get
            {
                return this.EntityObject;
            }
        }

        /// <summary>
        /// Gets a message that describes any validation errors for this <see cref="DependencyEntityObject"/>
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors;
                List<ValidationRule> validationRules;

                // The whole record is validated on every read, and IsValid reads this property, so
                // each IsValid check runs the full validation. DataContext must be set, because
                // its Localizer is read.
                this.EntityObject.Validate(out errors, out validationRules, this.dataContext.Localizer);

                if (errors.Count > 0)
                {
                    var errorRule = validationRules.First();

                    // The localized text of the first failing rule is preferred over the raw error
                    // text.
                    if (errorRule != null)
                    {
                        return this.DataContext.Localizer.GetLocalizedMessage(errorRule, Thread.CurrentThread.CurrentUICulture);
                    }
                    else
                    {
                        return errors.First();
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DependencyEntityObject"/> holds valid data
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Null or empty error text counts as valid.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        /// <summary>
        /// Gets the <see cref="MemberAccessPermissions"/>
        /// </summary>
        public virtual MemberAccessPermissions MemberAccessPermissions
        {
            get
            {
                return this.GetMemberAccessPermissions<MemberAccessPermissions>();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="MemberAccessPermissions"/>
        /// </summary>
        protected MemberAccessPermissions MemberAccessPermissionsInternal
        {
            get
            {
                return this.memberAccessPermissions;
            }

            set
            {
                this.memberAccessPermissions = value;
            }
        }

        /// <summary>
        /// Gets the <see cref="MemberAccessPermissions"/> lock
        /// </summary>
        protected object MemberAccessPermissionsLock
        {
            get
            {
                return this.memberAccessPermissionsLock;
            }
        }
        #endregion

        #region IDataErrorInfo interface

        /// <summary>
        /// Gets an error message indicating what is wrong with the specified property.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                string error = string.Empty;

                // Names found in the content map are replaced by the element's prefixed name, so
                // validation always receives the prefixed form. Names not found are passed on
                // unchanged.
                int index = this.EntityObject.Entity.ContentMap.TryGetIndex(columnName);

                if (index >= 0)
                {
                    columnName = this.EntityObject.Entity.ContentMap.ModelElements[index].PrefixedName;
                }

                ValidationRule validationRule = null;

                this.EntityObject.Validate(columnName, out error, out validationRule, this.DataContext.Localizer);

                // A matching rule wins over the plain error text, as in Error.
                if (validationRule != null)
                {
                    return this.DataContext.Localizer.GetLocalizedMessage(validationRule, Thread.CurrentThread.CurrentUICulture);
                }

                return error;
            }
        }

        #endregion IDataErrorInfo Members

        #region Methods

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="entityObject">The <see cref="Data.EntityObject"/> this instance should wrap around</param>
        /// <param name="context">The <see cref="IDataContext"/> used by this instance</param>
        /// <returns>The newly created instance of this class</returns>
        public static DependencyEntityObject Create(EntityObject entityObject, IDataContext context)
        {
            // Goes through the property setters, so the new instance already listens to the
            // record's changes.
            return new DependencyEntityObject { EntityObject = entityObject, DataContext = context };
        }

        /// <summary>
        /// Receives weak events
        /// </summary>
        /// <param name="managerType">The type of the calling event manager</param>
        /// <param name="sender">The sender</param>
        /// <param name="e">The <see cref="System.EventArgs"/> of this event</param>
        /// <returns>A <see cref="bool"/> value that indicates whether this instance was succesfully executed.</returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Every event delivered here is handled as a property change of the wrapped record.
            this.EntityObject_PropertyChanged(sender, e as PropertyChangedEventArgs);
            return true;
        }

        /// <summary>
        /// Returns a value of given member
        /// </summary>
        /// <param name="name">The name of the accessed member.</param>
        /// <returns>The value of member</returns>
        public override object GetMember(string name)
        {
            // Intercepted so the dynamic member resolves to this wrapper's permission object
            // rather than to a record member of that name.
            if (name == "MemberAccessPermissions")
            {
                return this.MemberAccessPermissions;
            }

            return this.EntityObject.GetMember(name);
        }

        /// <summary>
        /// Sets a value to given member
        /// </summary>
        /// <param name="name">The name of the member which shoud set.</param>
        /// <param name="value">The value which shoud set to the member.</param>
        public override void SetMember(string name, object value)
        {
            object compareValueOld = this.EntityObject.GetMember(name);
            object compareValueNew = value;
            var objectEntityOld = this.EntityObject.GetMember(name) as EntityObject;
            var objectEntityNew = value as EntityObject;

            // Related records are compared by their ObjectUuid text, so assigning another instance
            // of the same record counts as no change.
            if (objectEntityOld != null)
            {
                compareValueOld = objectEntityOld.ObjectUuid.ToString();
            }

            if (objectEntityNew != null)
            {
                compareValueNew = objectEntityNew.ObjectUuid.ToString();
            }

            // Nothing is written and nothing is raised when both values are null or equal.
            if ((compareValueOld != null) || (compareValueNew != null))
            {
                // A null on only one side counts as a change. The Equals call is reached only when
                // both sides are non-null.
                if (((compareValueOld != null) && (compareValueNew == null))
                    || ((compareValueOld == null) && (compareValueNew != null))
                    || (!compareValueOld.Equals(compareValueNew)))
                {
                    try
                    {
                        this.EntityObject.SetMember(name, value);
                    }
                    catch (MemberNullException ex)
                    {
                        // The exception is replaced by one with a localized message only when a
                        // localizer exists and the member is in the content map. The original
                        // stays as the inner exception.
                        if ((this.DataContext != null) && (this.DataContext.Localizer != null))
                        {
                            int index = this.EntityObject.Entity.ContentMap.TryGetIndex(name);

                            if (index > -1)
                            {
                                ModelElementInformation modelElementInformation = this.EntityObject.Entity.ContentMap.ModelElements[index];

                                // wrap Error Message with translated Text
                                throw new MemberNullException(this.DataContext.Localizer.GetLocalizedMemberNullMessage(modelElementInformation.ModelElement, this.EntityObject.Entity), ex);
                            }
                        }

                        // if we could not resolve the given Member, just rethrow the original Exception
                        throw;
                    }

                    // Both the full and the non-prefixed element name are raised, so bindings
                    // using either name refresh. Members not in the content map get no
                    // notification here.
                    if (this.EntityObject.Entity.ContentMap.ContainsKey(name))
                    {
                        int index = this.EntityObject.Entity.ContentMap[name];
                        ModelElementInformation modelElementInformation = this.EntityObject.Entity.ContentMap.ModelElements[index];
                        this.OnPropertyChanged(modelElementInformation.ModelElement.Name);
                        this.OnPropertyChanged(modelElementInformation.ModelElement.NonPrefixedName);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="MemberAccessPermissions"/> instance
        /// </summary>
        /// <typeparam name="T">The type of the <see cref="MemberAccessPermissions"/>.</typeparam>
        /// <returns>The <see cref="MemberAccessPermissions"/> instance</returns>
        public MemberAccessPermissions GetMemberAccessPermissions<T>() where T : MemberAccessPermissions
        {
            // Performance reason
            if (this.MemberAccessPermissionsInternal == null)
            {
                // The outer test skips the lock once the instance exists. The inner test stops two
                // threads that both saw null from creating two instances.
                lock (this.MemberAccessPermissionsLock)
                {
                    // Performance reason
                    if (this.MemberAccessPermissionsInternal == null)
                    {
                        // T needs a public constructor that takes the EntityObject, otherwise
                        // Activator throws. Whichever T is requested first decides the instance,
                        // and later calls return it regardless of T.
                        this.MemberAccessPermissionsInternal = Activator.CreateInstance(typeof(T), new object[] { this.EntityObject }) as T;
                    }
                }
            }

            return this.MemberAccessPermissionsInternal;
        }

        /// <summary>
        /// Merge the Entity and its child if the child-property is selected.
        /// </summary>
        /// <param name="entityObject">The source to merge from.</param>
        public void MergeFrom(EntityObject entityObject)
        {
            // Members are copied by name, so both records must come from the same model entity.
            if (this.EntityObject.Entity.ElementGuid != entityObject.Entity.ElementGuid)
            {
                throw new InvalidOperationException("Cannot merge instances of different model entities.");
            }

            // Properties are merged before relations. Each copy goes through SetMember, so values
            // that are already equal raise nothing.
            foreach (var property in this.EntityObject.Entity.Properties.Select(p => p.Name))
            {
                // Merge all properties if there are not changed (else undo is not possible)
                this.CopyValueAndSetStatus(entityObject, property);
            }

            foreach (var relation in this.EntityObject.Entity.Relations.Select(p => p.Name))
            {
                // Merge all relations if there are not changed (else undo is not possible)
                this.CopyValueAndSetStatus(entityObject, relation);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event
        /// </summary>
        /// <param name="propertyName">The name of the property whose value was changed</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Handles the property changed event of an entity object
        /// </summary>
        /// <param name="sender">The sender of this event</param>
        /// <param name="e">Contains the parameters used for the event <see cref="PropertyChanged"/></param>
        private void EntityObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Status and wrapper-level names are not treated as data changes. No dependents,
            // permissions or Error/IsValid/Me notifications follow from them.
            if (!new[] { "IsChanged", "IsDeleted", "Error", "IsValid", "Me", "IsReadOnly" }.Contains(e.PropertyName))
            {
                // Shared by both dependency walks, so within them each dependent name is raised at
                // most once per change.
                var notifiedProperties = new HashSet<string>();

                this.NotifyCalculatedProperties(e.PropertyName, notifiedProperties);
                this.NotifyMembersOfValidationRules(e.PropertyName, notifiedProperties);

                // Permissions are recomputed before their notifications are raised, so listeners
                // read the new state. Without a DataContext they are not recomputed but are still
                // notified.
                if (this.DataContext != null)
                {
                    PermissionEvaluator.RefreshPermissions(this.EntityObject, this.DataContext.Environment);
                }

                this.NotifyPropertyPermissions(e.PropertyName);

                // The changed member itself is raised after its dependents, followed by the
                // whole-record validation state and Me.
                this.OnPropertyChanged(e.PropertyName);
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("IsValid");
                this.OnPropertyChanged("Me");
            }
        }

        /// <summary>
        /// Gets the calculted props relying on the given member and notifies it for changes.
        /// </summary>
        /// <param name="memberName">The member name.</param>
        /// <param name="notifiedProperties">The notified properties.</param>
        private void NotifyCalculatedProperties(string memberName, HashSet<string> notifiedProperties)
        {
            foreach (var calcprop in this.EntityObject.Entity.Properties.OfType<CalculatedProperty>())
            {
                var participatingProperties = calcprop.CompiledFormula.MemberAccesses;

                // A formula depends on the member when the first segment of an access's relation
                // path matches it, or, for an access without a path, its member name matches. An
                // access through relation R therefore depends on a change of R, whatever it reads
                // behind R.
                if (participatingProperties.Any(p => p.RelationReferencePath != null && p.RelationReferencePath.Length != 0 ? p.RelationReferencePath[0] == memberName : p.Member == memberName)
                    && !notifiedProperties.Contains(calcprop.Name))
                {
                    // Marked before recursing, so calculated properties that read each other
                    // cannot recurse forever.
                    notifiedProperties.Add(calcprop.Name);

                    this.NotifyParticipatingProperties(memberName, notifiedProperties, participatingProperties);

                    // Calculated properties that read this one are raised too, transitively.
                    this.NotifyCalculatedProperties(calcprop.Name, notifiedProperties);
                    this.OnPropertyChanged(calcprop.Name);
                    this.OnPropertyChanged(calcprop.NonPrefixedName);
                }
            }

            // Runs for the original member and again for each calculated property reached by
            // recursion, so rules that read a calculated value are covered.
            this.NotifyMembersOfValidationRules(memberName, notifiedProperties);
        }

        /// <summary>
        /// Gets the validation rules relying on the given member and notifies it for changes.
        /// </summary>
        /// <param name="memberName">The member name.</param>
        /// <param name="notifiedProperties">The notified properties.</param>
        private void NotifyMembersOfValidationRules(string memberName, HashSet<string> notifiedProperties)
        {
            foreach (var rule in this.EntityObject.Entity.ValidationRules)
            {
                var participatingProperties = rule.CompiledCondition.MemberAccesses;

                // Same dependency test as for calculated properties.
                if (participatingProperties.Any(p => p.RelationReferencePath != null && p.RelationReferencePath.Length != 0 ? p.RelationReferencePath[0] == memberName : p.Member == memberName))
                {
                    // Notify also for the other members the rule is based on
                    this.NotifyParticipatingProperties(memberName, notifiedProperties, participatingProperties);
                }
            }
        }

        /// <summary>
        /// Notifies the participating properties for a change.
        /// </summary>
        /// <param name="memberName">The name of the member of the entity being changed.</param>
        /// <param name="notifiedProperties">The properties having been notified so far.</param>
        /// <param name="participatingProperties">The nodes of a calculated properties formula that designate members being accessed.</param>
        private void NotifyParticipatingProperties(string memberName, HashSet<string> notifiedProperties, IEnumerable<IAstMemberAccessNode> participatingProperties)
        {
            foreach (var participatingProperty in participatingProperties)
            {
                // The changed member itself is skipped here, because the caller raises it last.
                if (memberName != participatingProperty.Member
                    && !notifiedProperties.Contains(participatingProperty.Member))
                {
                    var participatingPropertyName = string.Empty;

                    // Consider only the first relation path segment (in case there are more than one relation path segment)
                    if ((participatingProperty.RelationReferencePath != null) && (participatingProperty.RelationReferencePath.Length != 0))
                    {
                        participatingPropertyName = participatingProperty.RelationReferencePath[0];
                    }
                    else
                    {
                        // In case of a property path like A.B we need to note B, but also the properties of those entities that are indicating B.
                        // Eg. B is an attribute and A is the Of used in the path. Then we have to note A + every indicating in A for B.
                        participatingPropertyName = participatingProperty.Member;

                        this.NotifyPropertiesRecursively(participatingProperty.Member, notifiedProperties);
                    }

                    // Checked again because a relation segment can differ from the member name
                    // tested above.
                    if (!notifiedProperties.Contains(participatingPropertyName) && memberName != participatingPropertyName)
                    {
                        notifiedProperties.Add(participatingPropertyName);

                        this.OnPropertyChanged(participatingPropertyName);
                    }
                }
            }
        }

        /// <summary>
        /// Notifies the properties which indicates the given member recursively.
        /// </summary>
        /// <param name="memberName">The name of the changed member.</param>
        /// <param name="notifiedProperties">The notified properties.</param>
        private void NotifyPropertiesRecursively(string memberName, HashSet<string> notifiedProperties)
        {
            ModelProperty property = null;
            // Names that are not properties of this entity are ignored.
            if (this.EntityObject.Entity.Properties.TryGetValue(memberName, out property))
            {
                var calcProperty = property as CalculatedProperty;

                if (calcProperty != null)
                {
                    // A calculated property is expanded to the members its formula reads instead
                    // of being raised here.
                    foreach (var childProp in calcProperty.CompiledFormula.MemberAccesses)
                    {
                        if (!notifiedProperties.Contains(childProp.Member))
                        {
                            // Marked before recursing, so the recursive call never raises a plain
                            // member itself. The member is raised on the next line, after anything
                            // it expands to.
                            notifiedProperties.Add(childProp.Member);
                            this.NotifyPropertiesRecursively(childProp.Member, notifiedProperties);
                            this.OnPropertyChanged(childProp.Member);
                        }
                    }
                }
                else
                {
                    if (!notifiedProperties.Contains(memberName))
                    {
                        notifiedProperties.Add(memberName);
                        this.OnPropertyChanged(memberName);
                    }
                }
            }
        }

        /// <summary>
        /// Notifies the property permissions for the given modified property
        /// </summary>
        /// <param name="memberName">The name of the modified property</param>
        private void NotifyPropertyPermissions(string memberName)
        {
            // Runs only when permissions already exist. Reading the field rather than the property
            // avoids creating them just to notify.
            if (this.memberAccessPermissions != null)
            {
                // A set, so a member reached through several permissions with the same access type
                // is notified once.
                HashSet<Tuple<string, PermissionType>> permissionsModified = new HashSet<Tuple<string, PermissionType>>();

                // Check property based permissions
                foreach (var property in this.EntityObject.Entity.Properties)
                {
                    foreach (var permission in property.Permissions)
                    {
                        // A permission is affected when its condition reads the changed member.
                        if (permission.CompiledCondition.Properties.Contains(memberName))
                        {
                            permissionsModified.Add(new Tuple<string, PermissionType>(property.Name, permission.AccessType));
                        }
                    }
                }

                // Check relation based permissions
                foreach (var relation in this.EntityObject.Entity.Relations)
                {
                    foreach (var permission in relation.Permissions)
                    {
                        if (permission.CompiledCondition.Properties.Contains(memberName))
                        {
                            permissionsModified.Add(new Tuple<string, PermissionType>(relation.Name, permission.AccessType));
                        }
                    }
                }

                // Notify permissions for changed members
                permissionsModified
                    .ToList()
                    .ForEach(p =>
                    {
                        // Both the permission object and the member are raised, so bindings on
                        // either refresh.
                        this.MemberAccessPermissions.OnPropertyChanged(p.Item1, p.Item2);
                        this.OnPropertyChanged(p.Item1);
                    });
            }
        }

        /// <summary>
        /// Copies the value and <see cref="MemberStatus"/>
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        /// <param name="name">The name of the member to copy.</param>
        private void CopyValueAndSetStatus(EntityObject entityObject, string name)
        {
            // Locally changed members are left alone, so their edits can still be undone.
            if (this.EntityObject.GetMemberStatus(name) != MemberStatus.Changed)
            {
                // The status is read before the write and restored afterwards. The merged value
                // therefore keeps the status the member had, whatever SetMember leaves.
                var memberStatus = this.EntityObject.GetMemberStatus(name);
                this.SetMember(name, entityObject.GetMember(name));
                this.entityObject.SetMemberStatus(name, memberStatus);
            }
        }
        #endregion
    }
}
