/*
 * One record of a model entity. Its members (the entity's properties and relations) live in an
 * array indexed by the entity's content map; each member has a status (not initialized, initialized
 * from the store, changed) and a read/write permission. A relation slot holds the loaded related
 * object; its Guid alone is kept by RelationIdentifiers. Writes that are not initialization mark
 * the member and the object changed and raise PropertyChanged with the previous and current value,
 * which the ChangeTracker turns into undoable operations.
 */
namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SqlTypes;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Xml;
    using System.Xml.Linq;

    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Localization;
    using DaldaVia.Data.Properties;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.Security;

    /// <summary>
    /// A dynamic object holding the values of one record of a <see cref="ModelEntityBase"/>.
    /// </summary>
    [DataContract]
    public class EntityObject : DynamicObject, IEntityObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Sized in the constructor to the content map's element count. Its length therefore
        /// matches states, MemberPermissions and InitialMemberPermissions, and every index taken
        /// from the map is valid in all four.
        /// </summary>
        private readonly object[] content;

        /// <summary>
        /// Not readonly, because the States setter replaces the whole array. RestoreMemberStates
        /// copies into it instead, and that throws if the given array is longer than this one.
        /// </summary>
        private MemberStatus[] states;

        /// <summary>
        /// The three CRUD flags have backing fields so that SetCrudStatus can write them directly,
        /// bypassing SetCrudFlag and its old/new-value events.
        /// </summary>
        private bool isNew;

        private bool isChanged;

        private bool isDeleted;

        public EntityObject(ModelEntityBase entity, Guid objectUuid, bool isClone)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            this.Entity = entity;
            // The first object of an entity builds the content map. Later objects reuse the same
            // map instance, so all objects of the entity share one name-to-index layout.
            if (entity.ContentMap == null)
            {
                entity.RebuildContentMap();
            }

            this.ContentMap = entity.ContentMap;
            // A map without elements gives zero-length arrays. Every name then falls through to
            // the dynamic base.
            int count = this.ContentMap.ModelElements == null ? 0 : this.ContentMap.ModelElements.Length;
            this.content = new object[count];
            this.states = new MemberStatus[count];
            this.MemberPermissions = new PermissionType[count];
            this.InitialMemberPermissions = new PermissionType[count];
            this.IsCloned = isClone;

            // An object created without an id is a new record; one created with a given id
            // stands for a stored record until it is marked new.
            this.isNew = objectUuid == Guid.Empty;
            this.ObjectUuid = this.isNew ? Guid.NewGuid() : objectUuid;
            // The object's id is written into its uuid member only when the entity has one, for
            // example slot OrderUuid for an entity named Order. The member is marked Initialized,
            // so it never appears among the changed members after construction.
            int uuidIndex = this.ContentMap.TryGetIndex(entity.Name + "Uuid");
            if (uuidIndex >= 0)
            {
                this.content[uuidIndex] = this.ObjectUuid;
                this.states[uuidIndex] = MemberStatus.Initialized;
            }

            // Created after the content arrays exist, because it receives this object.
            this.RelationIdentifiers = new RelationIdentifiers(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ModelEntityBase Entity { get; private set; }

        public string ModelEntityName
        {
            get { return this.Entity.Name; }
        }

        public Guid ObjectUuid { get; private set; }

        public RelationIdentifiers RelationIdentifiers { get; private set; }

        public LocalizedTextPropertyCollection LocalizedPropertyValues { get; set; }

        public ulong CreationVersion { get; set; }

        public ulong LastUpdateVersion { get; set; }

        public Guid? CurrentSyncSource { get; set; }

        public bool HasBeenPersisted { get; set; }

        public bool IsCloned { get; private set; }

        public PermissionType Permission { get; set; }

        public PermissionType InitialPermission { get; set; }

        public PermissionType[] MemberPermissions { get; private set; }

        public PermissionType[] InitialMemberPermissions { get; set; }

        /// <summary>
        /// Setting a flag to the value it already has does nothing. A real change raises
        /// PropertyChanged with the previous and new flag.
        /// </summary>
        public bool IsNew
        {
            get { return this.isNew; }
            set { this.SetCrudFlag(ref this.isNew, value, "IsNew"); }
        }

        public bool IsChanged
        {
            get { return this.isChanged; }
            set { this.SetCrudFlag(ref this.isChanged, value, "IsChanged"); }
        }

        public bool IsDeleted
        {
            get { return this.isDeleted; }
            set { this.SetCrudFlag(ref this.isDeleted, value, "IsDeleted"); }
        }

        /// <summary>
        /// Gets a value indicating whether the entity's read-only expression holds for this object.
        /// </summary>
        public bool IsReadOnly
        {
            // When the entity has no read-only expression, the object is never read-only and
            // ReadOnlyFunction is not called.
            get { return !string.IsNullOrEmpty(this.Entity.ReadOnlyExpression) && this.Entity.ReadOnlyFunction(this); }
        }

        internal ContentMap ContentMap { get; private set; }

        /// <summary>
        /// Gets or sets the member states; read and written by the JSON converter through reflection.
        /// </summary>
        internal MemberStatus[] States
        {
            get { return this.states; }
            set { this.states = value; }
        }

        public object this[string name]
        {
            get { return this.GetMember(name); }
            set { this.SetMember(name, value); }
        }

        /// <summary>
        /// Shared by Serialize and Deserialize. Deserialize looks up the Properties element under
        /// this namespace, so XML written in another namespace yields no members.
        /// </summary>
        private static readonly XNamespace SerializationNamespace = "Daldavia";

        /// <summary>
        /// Reverses Serialize. The entity comes from the Entity attribute, and the object is
        /// created with the stored id. Missing version attributes become 0 and missing CRUD flags
        /// become false.
        /// </summary>
        public static EntityObject Deserialize(string xml, Environment environment, Model model)
        {
            var element = XElement.Parse(xml);
            var entity = model.Entities[(string)element.Attribute("Entity")];
            var eo = entity.CreateEntityObject<EntityObject>(new Guid((string)element.Attribute("ObjectUuid")), null, false, false, true, environment);
            eo.CreationVersion = (ulong?)element.Attribute("CreationVersion") ?? 0;
            eo.LastUpdateVersion = (ulong?)element.Attribute("LastUpdateVersion") ?? 0;
            foreach (var member in element.Element(SerializationNamespace + "Properties").Elements())
            {
                var name = member.Name.LocalName;
                // Every member element is Base64 of UTF-8 text. For a byte[] property,
                // FromXmlValue decodes Base64 a second time, matching ToXmlValue.
                var text = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(member.Value));
                // Relations take the text as a Guid kept by RelationIdentifiers. Properties are
                // converted by their data type. Both are written as initialization, so no
                // permission check, change event or default re-evaluation occurs. Elements naming
                // neither a relation nor a property are skipped.
                if (entity.AllRelations.Contains(name))
                {
                    eo.RelationIdentifiers.SetMember(name, new Guid(text), true);
                }
                else if (entity.Properties.Contains(name))
                {
                    eo.SetMember(name, FromXmlValue(entity.Properties[name].DataType, text), true, true, true);
                }
            }

            // The stored flags are applied after all members, replacing whatever flags the object
            // had after creation.
            eo.SetCrudStatus((bool?)element.Attribute("IsNew") ?? false, (bool?)element.Attribute("IsChanged") ?? false, (bool?)element.Attribute("IsDeleted") ?? false);
            return eo;
        }

        public override object GetMember(string name)
        {
            return this.GetMember(name, false);
        }

        /// <summary>
        /// Names outside the content map are tried in this order: the uuid column name, "Me", a
        /// dotted relation path, and finally the dynamic base.
        /// </summary>
        public object GetMember(string name, bool ignorePermissions)
        {
            int index = this.ContentMap.TryGetIndex(name);
            if (index < 0)
            {
                // the object's own id answers to the name of its uuid column ("SYS_DeadUuid", "DeadUuid")
                if (name == this.Entity.Name + "Uuid" || name == this.Entity.NonPrefixedName + "Uuid")
                {
                    return this.ObjectUuid;
                }

                // The "Me" pseudo-member (as in "Environment.CurrentUser.Me") is the object itself.
                if (name == "Me")
                {
                    return this;
                }

                // "Relation.TargetUuid", which compiled conditions read to compare relations, is the related object's identifier.
                var dot = name.IndexOf('.');
                // Only the part before the first dot is looked up. For example,
                // Customer.TargetUuid reads member Customer, and the text after the dot is not
                // checked. A loaded related object gives its ObjectUuid; any other value is
                // returned as is. The condition dot > 0 rules out a name starting with a dot.
                var relationIndex = dot > 0 ? this.ContentMap.TryGetIndex(name.Substring(0, dot)) : -1;
                if (relationIndex >= 0 && this.ContentMap.ModelElements[relationIndex].IsRelation)
                {
                    var related = this.GetMember(relationIndex, ignorePermissions);
                    return related is EntityObject relatedObject ? relatedObject.ObjectUuid : related;
                }

                return base.GetMember(name);
            }

            return this.GetMember(index, ignorePermissions);
        }

        public object GetMember(int index)
        {
            return this.GetMember(index, false);
        }

        /// <summary>
        /// A relation gives the loaded related object, or else its identifier from <see cref="RelationIdentifiers"/>;
        /// a calculated property not read from the store is computed from its formula.
        /// </summary>
        public object GetMember(int index, bool ignorePermissions)
        {
            // Read permission is checked in GetActualMember unless ignored. The relation fallback
            // and the formula below run only once that check has passed.
            var info = this.ContentMap.ModelElements[index];
            object value = this.GetActualMember(index, ignorePermissions);
            if (info.IsRelation)
            {
                // The loaded object takes precedence. The identifier is read only when the slot is
                // null.
                return value ?? this.RelationIdentifiers.GetMember(info.PrefixedName, true);
            }

            var calculated = info.ModelElement as CalculatedProperty;
            // A calculated property read from the store, and so Initialized, keeps its stored
            // value. In any other status, including Changed after a write, the formula runs on
            // every read and the written value is not returned.
            if (calculated != null && this.states[index] != MemberStatus.Initialized)
            {
                return calculated.Function(this);
            }

            return value;
        }

        public virtual object GetActualMember(string name)
        {
            return this.GetActualMember(name, false);
        }

        public object GetActualMember(string name, bool ignorePermissions)
        {
            int index = this.ContentMap.TryGetIndex(name);
            // Unlike GetMember, there is no uuid, "Me" or dotted-name handling here; every unknown
            // name goes to the dynamic base.
            return index < 0 ? base.GetMember(name) : this.GetActualMember(index, ignorePermissions);
        }

        public override void SetMember(string name, object value)
        {
            this.SetMember(name, value, false);
        }

        /// <summary>
        /// Unknown names go to the dynamic base with no permission check, conversion or change
        /// event.
        /// </summary>
        public void SetMember(string name, object value, bool initialization = false, bool ignoreDefaultValues = false, bool ignorePermissions = false)
        {
            int index = this.ContentMap.TryGetIndex(name);
            if (index < 0)
            {
                base.SetMember(name, value);
                return;
            }

            this.SetMember(index, value, initialization, ignoreDefaultValues, ignorePermissions);
        }

        /// <summary>
        /// Sets the given members as initialized values, keyed by member name.
        /// </summary>
        public void SetMember(IEnumerable<KeyValuePair<object, object>> members)
        {
            // Each key becomes a name through ToString. Every write is an initialization write, so
            // values are stored unconverted and mark the member Initialized.
            foreach (var member in members)
            {
                this.SetMember(member.Key.ToString(), member.Value, true, true, true);
            }
        }

        public void SetMember(int index, object value)
        {
            this.SetMember(index, value, false, false);
        }

        /// <summary>
        /// Order matters here. Permission is checked before anything is written, and the previous
        /// value is read before the slot changes. The change event fires before IsChanged is set
        /// and before defaults are re-evaluated.
        /// </summary>
        public void SetMember(int index, object value, bool initialization, bool ignoreDefaultValues, bool ignorePermissions = false)
        {
            var info = this.ContentMap.ModelElements[index];
            // A new object needs Insert permission on the member, and a stored object needs
            // Update. Initialization writes, an explicit ignorePermissions and a model in system
            // mode skip the check.
            if (!initialization && !ignorePermissions && !this.IsSystemMode()
                && !PermissionEvaluator.HasMemberPermission(this, index, this.IsNew ? PermissionType.Insert : PermissionType.Update))
            {
                throw new SecurityException(string.Format(CultureInfo.CurrentCulture, Resource.EntityObject_NoMemberWritePermission, info.PrefixedName, this.Entity.Name));
            }

            // Read through GetMember with permissions ignored. For a calculated property the
            // previous value is the formula's result, and for a relation known only by id it is
            // that Guid.
            object previous = initialization ? null : this.GetMember(index, true);
            if (info.IsRelation)
            {
                if (value is Guid)
                {
                    // only the identifier is known: the slot is cleared and the Guid kept by RelationIdentifiers
                    this.RelationIdentifiers.SetRelation(index, info.RelationIdentifierIndex, value, true);
                }
                else
                {
                    // Any non-Guid value goes into the slot, including a related object or null;
                    // DBNull becomes null. The relation's kept identifier is then cleared.
                    this.content[index] = value == DBNull.Value ? null : value;
                    this.RelationIdentifiers.ClearRelation(info.RelationIdentifierIndex);
                }
            }
            else
            {
                var property = (ModelProperty)info.ModelElement;
                if (!initialization)
                {
                    // Only ordinary writes are converted and validated. An initialization value is
                    // stored exactly as given, so loaders must supply values already of the
                    // property's type.
                    value = this.CheckValue(property, value);
                }

                // A database null (DBNull, as query results deliver it) is kept as null, as for relations.
                this.content[index] = value == DBNull.Value ? null : value;
            }

            if (initialization)
            {
                // An initialization write stops here: no change event, no IsChanged and no default
                // re-evaluation.
                this.states[index] = MemberStatus.Initialized;
                return;
            }

            this.states[index] = MemberStatus.Changed;
            // The current value is read back rather than taken from value. Handlers therefore get
            // the converted value, or for a relation set by Guid, what GetMember returns
            // afterwards.
            this.OnMemberChanged(info, previous, this.GetMember(index, true));
            this.IsChanged = true;
            if (!ignoreDefaultValues)
            {
                // Re-evaluated defaults are written with ignoreDefaultValues set, so they cannot
                // start another round. For example, changing A re-evaluates B, but B's write does
                // not re-evaluate A.
                this.ReevaluateDefaultValues(info.PrefixedName);
            }
        }

        /// <summary>
        /// Sets a text member, cutting the value to the property's maximum storage size.
        /// </summary>
        public void SetTextMemberTruncated(string name, string value)
        {
            // A non-text property or a MaxStorageSize of 0 or less leaves the value uncut. With a
            // maximum of 10, a 15-character value keeps its first 10 characters.
            var property = this.Entity.Properties[name] as TextProperty;
            if (value != null && property != null && property.MaxStorageSize > 0 && value.Length > property.MaxStorageSize)
            {
                value = value.Substring(0, property.MaxStorageSize);
            }

            // The cut value then takes the normal write path, with its permission check,
            // conversion and change event.
            this.SetMember(name, value);
        }

        public MemberStatus GetMemberStatus(string name)
        {
            // Uses the ContentMap indexer rather than TryGetIndex, so an unknown name behaves as
            // that indexer does instead of returning a default.
            return this.states[this.ContentMap[name]];
        }

        public MemberStatus GetMemberStatus(int index)
        {
            return this.states[index];
        }

        public void SetMemberStatus(string name, MemberStatus status)
        {
            this.states[this.ContentMap[name]] = status;
        }

        /// <summary>
        /// Returns the prefixed names of all members whose status is <see cref="MemberStatus.Changed"/>.
        /// </summary>
        public IEnumerable<string> GetChangedMembers()
        {
            // ToList takes a snapshot, so later state changes do not alter the returned names.
            return this.ContentMap.ModelElements.Where(m => this.states[m.Index] == MemberStatus.Changed).Select(m => m.PrefixedName).ToList();
        }

        public MemberStatus[] CopyMemberStates()
        {
            // The copy is independent of later writes. Passing it to RestoreMemberStates puts the
            // states back as they were.
            return (MemberStatus[])this.states.Clone();
        }

        public void RestoreMemberStates(MemberStatus[] memberStates)
        {
            memberStates.CopyTo(this.states, 0);
        }

        public bool HasReadPermission(string name)
        {
            int index = this.ContentMap.TryGetIndex(name);
            // A name outside the content map counts as readable, since such names go to the
            // dynamic base, which has no member permissions.
            return index < 0 || this.HasReadPermission(this.ContentMap.ModelElements[index]);
        }

        public bool HasEntityPermission(PermissionType permissionType)
        {
            return PermissionEvaluator.HasEntityPermission(this, permissionType);
        }

        /// <summary>
        /// Marks the object new (and not deleted); with <paramref name="markAllMembersChanged"/> every member is written on the next save.
        /// </summary>
        public void MarkAsNew(bool markAllMembersChanged = false)
        {
            // IsDeleted is cleared before IsNew is set. Listeners therefore never see an object
            // that is both deleted and new through these two events.
            this.IsDeleted = false;
            this.IsNew = true;
            if (markAllMembersChanged)
            {
                this.MarkAllMembersChanged();
            }
        }

        /// <summary>
        /// With markAllMembersChanged set, the uuid and calculated members are marked Changed too.
        /// GetChangedMembers then lists every member.
        /// </summary>
        public void MarkAsChanged(bool markAllMembersChanged = false)
        {
            this.IsChanged = true;
            if (markAllMembersChanged)
            {
                this.MarkAllMembersChanged();
            }
        }

        public void MarkAsDeleted()
        {
            this.IsDeleted = true;
        }

        /// <summary>
        /// Same as MarkAsDeleted: only the flag is set, and no member or state is touched.
        /// </summary>
        public void Delete()
        {
            this.MarkAsDeleted();
        }

        /// <summary>
        /// Sets the CRUD flags without raising tracked changes.
        /// </summary>
        public void SetCrudStatus(bool isNew, bool isChanged, bool isDeleted)
        {
            // The fields are written directly, so no event carrying old and new values is raised.
            // All three plain notifications follow, even for a flag that kept its value.
            this.isNew = isNew;
            this.isChanged = isChanged;
            this.isDeleted = isDeleted;
            this.OnPropertyChanged("IsNew");
            this.OnPropertyChanged("IsChanged");
            this.OnPropertyChanged("IsDeleted");
        }

        /// <summary>
        /// Clears the CRUD flags after a save; changed members count as initialized again.
        /// </summary>
        public void ResetCrudStatus()
        {
            for (int i = 0; i < this.states.Length; i++)
            {
                // Only Changed becomes Initialized. A member in any other status keeps it.
                if (this.states[i] == MemberStatus.Changed)
                {
                    this.states[i] = MemberStatus.Initialized;
                }
            }

            this.SetCrudStatus(false, false, false);
        }

        public T Evaluate<T>(string expression)
        {
            // Passes this object as the evaluation context, with no environment and no parameters.
            return this.Entity.Evaluate<T>(expression, null, null, this);
        }

        public T Evaluate<T>(string expression, Environment environment, IEnumerable<QueryParameter> parameters = null)
        {
            return this.Entity.Evaluate<T>(expression, environment, parameters, this);
        }

        public object Evaluate(string expression)
        {
            return this.Evaluate<object>(expression);
        }

        /// <summary>
        /// Validates the object and throws a <see cref="ValidationException"/> naming every broken rule.
        /// </summary>
        public void Validate(NameLocalizer localizer)
        {
            List<string> errors;
            List<ValidationRule> rules;
            // The messages are joined one per line in the order collected: failed rules first,
            // then member errors.
            if (!this.Validate(out errors, out rules, localizer))
            {
                throw new ValidationException(string.Join(System.Environment.NewLine, errors));
            }
        }

        /// <summary>
        /// Checks required members, member values and the entity's enabled validation rules.
        /// Rule violations come first in <paramref name="validationRules"/>, in the order of <paramref name="errors"/>.
        /// </summary>
        public bool Validate(out List<string> errors, out List<ValidationRule> validationRules, NameLocalizer localizer)
        {
            errors = new List<string>();
            validationRules = new List<ValidationRule>();
            // A rule fails only when its function returns exactly false, as IsRuleSatisfied shows.
            // A null or non-bool result passes.
            foreach (var rule in this.Entity.ValidationRules.Where(r => !r.IsDisabled))
            {
                if (!this.IsRuleSatisfied(rule))
                {
                    validationRules.Add(rule);
                    errors.Add(GetMessage(rule, localizer));
                }
            }

            // Every member is checked, not only the changed ones. ValidateMemberValue skips
            // calculated properties and elements that are neither property nor relation.
            foreach (var info in this.ContentMap.ModelElements)
            {
                string error = this.ValidateMemberValue(info);
                if (error != null)
                {
                    errors.Add(error);
                }
            }

            return errors.Count == 0;
        }

        /// <summary>
        /// Validates one member: its value, then the enabled rules whose perpetrator it is.
        /// </summary>
        public bool Validate(string memberName, out string error, out ValidationRule validationRule, NameLocalizer localizer)
        {
            validationRule = null;
            int index = this.ContentMap.TryGetIndex(memberName);
            // An unknown name skips the value check and goes straight to the rules.
            error = index < 0 ? null : this.ValidateMemberValue(this.ContentMap.ModelElements[index]);
            if (error == null)
            {
                // Rules are consulted only when the value itself is valid, and only the first
                // enabled, failing rule whose Perpetrator exactly equals the given name is
                // reported.
                validationRule = this.Entity.ValidationRules.FirstOrDefault(r => !r.IsDisabled && r.Perpetrator == memberName && !this.IsRuleSatisfied(r));
                error = validationRule == null ? null : GetMessage(validationRule, localizer);
            }

            // The error is never null on return; an empty string means the member is valid.
            error = error ?? string.Empty;
            return error.Length == 0;
        }

        /// <summary>
        /// Copies the object. As new, it gets a new id and all its members count as changed; otherwise it keeps id, versions and states.
        /// </summary>
        public EntityObject Clone(bool asNew = true, bool includeRelations = true, Environment environment = null)
        {
            // Guid.Empty asks for a new object, which in the constructor means a fresh, generated
            // id. Otherwise the clone carries this object's id.
            var clone = this.Entity.CreateEntityObject<EntityObject>(asNew ? Guid.Empty : this.ObjectUuid, null, false, true, false, environment);
            string uuidName = this.Entity.Name + "Uuid";
            foreach (var info in this.ContentMap.ModelElements)
            {
                // The uuid slot is skipped so the clone keeps its own id. Calculated properties
                // are skipped, so the clone computes them from its formula. Relations are skipped
                // when not included.
                if (info.PrefixedName == uuidName || (info.IsRelation && !includeRelations) || info.ModelElement is CalculatedProperty)
                {
                    continue;
                }

                // Values are copied by reference, so a byte array or other mutable value is shared
                // between original and clone.
                clone.content[info.Index] = this.content[info.Index];
                // For example, an Initialized member becomes Changed in a clone made as new, so
                // GetChangedMembers on the clone lists it. Otherwise Initialized is kept.
                clone.states[info.Index] = asNew ? MemberStatus.Changed : this.states[info.Index];
            }

            if (includeRelations)
            {
                // Copies the relation identifiers alongside the related objects copied into the
                // slots above.
                clone.RelationIdentifiers.UpdateFrom(this.RelationIdentifiers);
            }

            if (asNew)
            {
                clone.SetCrudStatus(true, false, false);
            }
            else
            {
                // Versions and the persisted flag are copied only when the clone keeps the
                // original's id.
                clone.CreationVersion = this.CreationVersion;
                clone.LastUpdateVersion = this.LastUpdateVersion;
                clone.HasBeenPersisted = this.HasBeenPersisted;
                clone.SetCrudStatus(this.IsNew, this.IsChanged, this.IsDeleted);
            }

            return clone;
        }

        /// <summary>
        /// Writes the object as an EntityObject element (namespace "Daldavia") holding a Properties element with one
        /// element per member, named by its prefixed name, the form in which stored chunks hold their signals;
        /// unless <paramref name="fragment"/> is set, as a whole document.
        /// </summary>
        public void Serialize(XmlWriter writer, bool fragment)
        {
            if (!fragment)
            {
                writer.WriteStartDocument();
            }

            writer.WriteStartElement("EntityObject", SerializationNamespace.NamespaceName);
            writer.WriteAttributeString("Entity", this.Entity.Name);
            writer.WriteAttributeString("ObjectUuid", this.ObjectUuid.ToString());
            // Invariant culture keeps the versions parseable by Deserialize's attribute casts
            // whatever the current culture is.
            writer.WriteAttributeString("CreationVersion", this.CreationVersion.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("LastUpdateVersion", this.LastUpdateVersion.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("IsNew", XmlConvert.ToString(this.IsNew));
            writer.WriteAttributeString("IsChanged", XmlConvert.ToString(this.IsChanged));
            writer.WriteAttributeString("IsDeleted", XmlConvert.ToString(this.IsDeleted));
            writer.WriteStartElement("Properties", SerializationNamespace.NamespaceName);
            foreach (var info in this.ContentMap.ModelElements)
            {
                // Relations write their identifier from RelationIdentifiers, never the loaded
                // object, so the output holds only Guids for them.
                object value = info.IsRelation ? this.RelationIdentifiers.GetMember(info.PrefixedName, true) : this.content[info.Index];
                // A skipped member is absent from the XML. After Deserialize it keeps whatever
                // value the newly created object has rather than being set to null.
                if (info.ModelElement is CalculatedProperty || value == null || value == DBNull.Value)
                {
                    continue;
                }

                // Each value is written as Base64 of its UTF-8 text; a null member is left out.
                writer.WriteElementString(info.PrefixedName, SerializationNamespace.NamespaceName, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(ToXmlValue(value))));
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
            // In fragment mode the caller owns the document, so neither its start nor its end is
            // written here.
            if (!fragment)
            {
                writer.WriteEndDocument();
            }
        }

        public override string ToString()
        {
            // Uses the first property marked as the default display. Without one, without read
            // permission on it, or when its value is null or DBNull, the text is the entity name
            // followed by the object's Guid.
            var display = this.Entity.Properties.FirstOrDefault(p => p.IsDefaultDisplayProperty);
            object value = display == null || !this.HasReadPermission(display.Name) ? null : this.GetMember(display.Name);
            return value == null || value == DBNull.Value ? string.Format(CultureInfo.InvariantCulture, "{0} {1}", this.Entity.Name, this.ObjectUuid) : value.ToString();
        }

        internal bool HasReadPermission(ModelElementInformation info)
        {
            // A model in system mode grants read permission on every member without consulting the
            // evaluator.
            return this.IsSystemMode() || PermissionEvaluator.HasMemberPermission(this, info.Index, PermissionType.Read);
        }

        protected void OnPropertyChanged(string name)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private static string GetMessage(ValidationRule rule, NameLocalizer localizer)
        {
            // Returns the message localized for the current UI culture. It falls back to the
            // rule's own message when there is no localizer or the localizer returns null.
            return localizer != null ? localizer.GetLocalizedMessage(rule, Thread.CurrentThread.CurrentUICulture) ?? rule.Message : rule.Message;
        }

        private static string ToXmlValue(object value)
        {
            // Byte arrays become Base64, which Serialize encodes in Base64 again. A DateTime keeps
            // its Kind through RoundtripKind. Everything else uses invariant-culture text, so
            // FromXmlValue can parse it back regardless of the current culture.
            var bytes = value as byte[];
            if (bytes != null)
            {
                return Convert.ToBase64String(bytes);
            }

            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromXmlValue(Type type, string text)
        {
            // Nullable types are unwrapped, so a bool? property parses like bool. With a null type
            // the text is returned unchanged.
            type = type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(text);
            }

            if (type == typeof(Guid))
            {
                return new Guid(text);
            }

            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }

            // Types that are not IConvertible are kept as the raw text.
            return type != null && typeof(IConvertible).IsAssignableFrom(type) ? Convert.ChangeType(text, type, CultureInfo.InvariantCulture) : text;
        }

        private object GetActualMember(int index, bool ignorePermissions)
        {
            var info = this.ContentMap.ModelElements[index];
            // This is the single place where member reads are checked for read permission.
            if (!ignorePermissions && !this.HasReadPermission(info))
            {
                throw new SecurityException(string.Format(CultureInfo.CurrentCulture, Resource.EntityObject_NoMemberReadPermission, info.PrefixedName, this.Entity.Name));
            }

            return this.content[index];
        }

        private object CheckValue(ModelProperty property, object value)
        {
            // A calculated property's value is stored without conversion or validation.
            if (property is CalculatedProperty)
            {
                return value;
            }

            value = property.Convert(value);
            // Dates earlier than SqlDateTime.MinValue are rejected before validation, with the
            // property name as the exception's parameter name.
            if (value is DateTime && (DateTime)value < SqlDateTime.MinValue.Value)
            {
                throw new ArgumentOutOfRangeException(property.Name, string.Format(CultureInfo.CurrentCulture, Resource.EntityObject_DateTimeTooSmall, value, property.Name));
            }

            string errorMessage;
            if (!property.ValidateValue(value, out errorMessage))
            {
                // For a numeric property, the property's own message is replaced by the truncation
                // message naming the value, entity and property.
                if (property is NumericProperty)
                {
                    errorMessage = string.Format(CultureInfo.CurrentCulture, Resource.EntityObject_NumericTruncation, value, this.Entity.Name, property.Name);
                }

                throw new ArgumentException(errorMessage, property.Name);
            }

            return value;
        }

        private string ValidateMemberValue(ModelElementInformation info)
        {
            var property = info.ModelElement as ModelProperty;
            if (property is CalculatedProperty || (property == null && !info.IsRelation))
            {
                return null;
            }

            // A relation is read through GetMember, so a relation known only by its identifier
            // counts as set.
            object value = info.IsRelation ? this.GetMember(info.Index, true) : this.content[info.Index];
            bool isNullable = property != null ? property.IsNullable : ((RelationBase)info.ModelElement).IsNullable;
            // A logical relation is never required, whatever its IsNullable says.
            if ((value == null || value == DBNull.Value) && !isNullable && !(info.ModelElement is LogicalRelation))
            {
                return string.Format(CultureInfo.CurrentCulture, Resource.EntityObject_RequiredFieldNotSet, info.PrefixedName);
            }

            string error;
            // Only non-null property values are checked by the property. A relation is checked
            // only for being required.
            return property != null && value != null && value != DBNull.Value && !property.ValidateValue(value, out error) ? error : null;
        }

        private bool IsRuleSatisfied(ValidationRule rule)
        {
            // object.Equals is true only for a boxed false. A null or any other result counts as
            // satisfied.
            return !object.Equals(rule.Function(this), false);
        }

        private void MarkAllMembersChanged()
        {
            for (int i = 0; i < this.states.Length; i++)
            {
                this.states[i] = MemberStatus.Changed;
            }
        }

        private bool IsSystemMode()
        {
            // An entity whose parent is not a Model is never in system mode.
            var model = this.Entity.Parent as Model;
            return model != null && model.IsSystemMode;
        }

        /// <summary>
        /// Re-evaluates the default value of every other property whose evaluation expression holds after a change.
        /// </summary>
        private void ReevaluateDefaultValues(string changedMember)
        {
            // Properties whose Name equals the changed member's prefixed name are excluded. The
            // others are taken only when they have both a default value expression and an
            // evaluation expression.
            foreach (var property in this.Entity.Properties.Where(p => p.Name != changedMember && p.HasDefaultValueExpression && !string.IsNullOrEmpty(p.EvaluateDefaultValueExpression)))
            {
                if (property.EvaluateDefaultValueFunction(this))
                {
                    // The default is written as an ordinary change, so it raises its own event and
                    // marks IsChanged. It skips permissions and further default rounds.
                    // DefaultValueFunction receives this object and two nulls.
                    this.SetMember(property.Name, property.DefaultValueFunction(this, null, null), false, true, true);
                }
            }
        }

        /// <summary>
        /// With no subscriber nothing is built. Otherwise the event is raised under the prefixed
        /// name, and again under the non-prefixed name when that differs, for example SYS_X and X.
        /// The second event is flagged IsNonPrefixedName so a listener can tell the two apart.
        /// </summary>
        private void OnMemberChanged(ModelElementInformation info, object previous, object current)
        {
            var handler = this.PropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, new EntityObjectPropertyChangedEventArgs(info.PrefixedName, previous, current));
            if (info.NonPrefixedName != null && info.NonPrefixedName != info.PrefixedName)
            {
                handler(this, new EntityObjectPropertyChangedEventArgs(info.NonPrefixedName, previous, current) { IsNonPrefixedName = true });
            }
        }

        private void SetCrudFlag(ref bool flag, bool value, string name)
        {
            if (flag == value)
            {
                return;
            }

            flag = value;
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                // The old value can be sent as !value because the equality check above guarantees
                // the flag really changed.
                handler(this, new EntityObjectPropertyChangedEventArgs(name, !value, value));
            }
        }
    }
}
