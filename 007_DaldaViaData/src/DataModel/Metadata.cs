/*
 * Describes one property of a model entity: its data type, conversion and validation of values,
 * nullability, default aggregate, permissions and an optional default value expression. The
 * default value expression and its re-evaluation condition are kept as text and compiled lazily
 * into cached delegates. Changing either text clears that expression's caches. Validate also
 * stores the compiled results in the same caches. The Permissions collection is created by
 * InitializeObject, which every constructor and OnDeserializing call. A change handler on that
 * collection blocks edits on system elements and resets the cached enabled, read and write
 * permission lists, which are rebuilt on next access. ShallowCopy clones the element and can drop
 * permissions or default expressions on the copy.
 */
namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Odbc;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text.RegularExpressions;
    using System.Xml.XPath;

    using Newtonsoft.Json;

    using DaldaVia.Data.Database;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Common;
    using System.Collections.Specialized;
    using DaldaVia.Data.Security;
    using Environment = DaldaVia.Data.Environment;

    /// <summary>
    /// Abstract base class for <see cref="ModelProperty"/> objects.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DateTimeProperty))]
    [KnownType(typeof(DateProperty))]
    [KnownType(typeof(TextProperty))]
    [KnownType(typeof(NumericProperty))]
    [KnownType(typeof(EntityObjectCollectionProperty))]
    [KnownType(typeof(GuidProperty))]
    [KnownType(typeof(BooleanProperty))]
    [KnownType(typeof(CalculatedProperty))]
    [KnownType(typeof(BinaryProperty))]
    [KnownType(typeof(FileProperty))]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModelProperty : ModelElement, INullable
    {
        [JsonIgnore]
        private bool isDefaultDisplayProperty = false;

        /// <summary>
        /// Cached delegate taken from compiledDefaultValue. It is reset to null whenever
        /// DefaultValueExpression changes, so the next DefaultValueFunction access compiles again.
        /// </summary>
        [JsonIgnore]
        private Func<EntityObject, Environment, IEnumerable<QueryParameter>, object> defaultValueFunction;
        /// <summary>
        /// Cached delegate for the re-evaluation condition, reset together with
        /// compiledEvaluateDefaultValue when EvaluateDefaultValueExpression changes.
        /// </summary>
        [JsonIgnore]
        private Func<EntityObject, bool> evaluateDefaultValueFunction;

        [DataMember(EmitDefaultValue = true)]
        [JsonIgnore]
        private string defaultValueExpression;

        [DataMember(EmitDefaultValue = true)]
        [JsonIgnore]
        private string evaluateDefaultValueExpression;

        /// <summary>
        /// Compiled form of defaultValueExpression. It is filled lazily by DefaultValueFunction or
        /// CompiledDefaultValue, or directly by Validate.
        /// </summary>
        private CompiledEnvironmentExpression<object> compiledDefaultValue;
        private CompiledExpression<bool> compiledEvaluateDefaultValue;
        private ModelCollection<Permission> permissions;
        /// <summary>
        /// Lazily built subsets of Permissions. Permissions_CollectionChanged sets all three back
        /// to null, so a changed collection is never read through a stale list.
        /// </summary>
        private List<Permission> enabledPermissions;
        private List<Permission> enabledReadPermissions;
        private List<Permission> enabledWritePermissions;

        [JsonIgnore]
        private bool isNullable = true;
        private DefaultAggregateFunction defaultAggregateFunction;

        /// <summary>
        /// Returns the <see cref="Type"/> of the property.
        /// </summary>
        [JsonIgnore]
        public abstract Type DataType { get; }

        /// <summary>
        /// When overridden in a derived class, returns the clr default value of the property.
        /// </summary>
        [JsonIgnore]
        public abstract object ClrDefaultValue { get; }

        /// <summary>
        /// When overridden in a derived class, converts a value into the type of the property.
        /// </summary>
        public abstract object Convert(object value);

        /// <summary>
        /// When overridden in a derived class, checks whether a value is valid for the property.
        /// </summary>
        public abstract bool ValidateValue(object value, out string errorMessage);

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        protected ModelProperty()
            : base()
        {
            // Creates the Permissions collection and attaches its change handler; later code reads
            // Permissions without checking for null.
            this.InitializeObject();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        protected ModelProperty(ModelProperty element)
            : base(element)
        {
            // Runs first so this instance has its own Permissions collection before the source's
            // permissions are copied into it.
            this.InitializeObject();

            this.DefaultValueExpression = element.DefaultValueExpression;
            this.EvaluateDefaultValueExpression = element.EvaluateDefaultValueExpression;
            this.IsNullable = element.IsNullable;
            this.DefaultAggregateFunction = element.DefaultAggregateFunction;
            this.isDefaultDisplayProperty = element.isDefaultDisplayProperty;

            // Each permission is copied with new Permission(permission), so the two properties do
            // not share permission objects. Every Add passes through
            // Permissions_CollectionChanged.
            foreach (Permission permission in element.Permissions)
            {
                this.Permissions.Add(new Permission(permission));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelProperty"/> class.
        /// </summary>
        protected ModelProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
            this.InitializeObject();
        }

        /// <summary>
        /// Gets the invariant type name of the property.
        /// </summary>
        [JsonProperty]
        public string InvariantFriendlyTypeName
        {
            get
            {
                // Reads FriendlyTypeNameAttribute from the runtime type only, not from base types.
                // A TextProperty yields "Text"; a type without the attribute yields its class
                // name.
                return this.GetType().GetCustomAttributes(typeof(FriendlyTypeNameAttribute), false)
                       .Cast<FriendlyTypeNameAttribute>()
                       .FirstOrDefault()?.FriendlyTypeName ?? GetType().Name;
            }
        }

        #region Properties Implementing INullable

        /// <summary>
        /// Gets or sets a value indicating whether <b>null</b> value is allowed for the property.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public bool IsNullable
        {
            get
            {
                return isNullable;
            }

            set
            {
                isNullable = value;
                this.OnPropertyChanged("IsNullable");
            }
        }
        #endregion

        #region IsDefaultDisplayProperty
        /// <summary>
        /// Gets or sets a value inidicating whether this property is the default display property of this entity.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public bool IsDefaultDisplayProperty
        {
            get
            {
                return isDefaultDisplayProperty;
            }

            set
            {
                isDefaultDisplayProperty = value;
                this.OnPropertyChanged("IsDefaultDisplayProperty");
            }
        }
        #endregion

        #region DefaultValueExpression
        /// <summary>
        /// Gets or sets string containing an expression to be used to set the default value of a property.
        /// </summary>
        [JsonProperty]
        public string DefaultValueExpression
        {
            get
            {
                return this.defaultValueExpression;
            }

            set
            {
                // Only a real change clears the compiled caches and raises PropertyChanged.
                // Assigning the same text keeps the existing compiled expression.
                if (this.defaultValueExpression != value)
                {
                    this.defaultValueExpression = value;
                    this.compiledDefaultValue = null;
                    this.defaultValueFunction = null;
                    this.OnPropertyChanged("DefaultValueExpression");
                }
            }
        }
        #endregion

        #region EvaluateDefaultValueExpression
        /// <summary>
        /// Gets or sets string containing an expression that is true if property value should be re-evaluated to default value and false if property value should never be re-evaluated.
        /// </summary>
        [JsonProperty]
        public string EvaluateDefaultValueExpression
        {
            get
            {
                return this.evaluateDefaultValueExpression;
            }

            set
            {
                if (this.evaluateDefaultValueExpression != value)
                {
                    this.evaluateDefaultValueExpression = value;
                    this.compiledEvaluateDefaultValue = null;
                    this.evaluateDefaultValueFunction = null;
                    this.OnPropertyChanged("EvaluateDefaultValueExpression");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this property has an associated expression to calculate the property value.
        /// </summary>
        [JsonIgnore]
        public bool HasDefaultValueExpression
        {
            get
            {
                // An empty string counts the same as null: neither is treated as a default value
                // expression.
                return !string.IsNullOrEmpty(this.DefaultValueExpression);
            }
        }

        [JsonIgnore]
        public Func<EntityObject, Environment, IEnumerable<QueryParameter>, object> DefaultValueFunction
        {
            get
            {
                // The expression is compiled when either cache is empty. For DateTimeProperty it
                // is compiled again on every access, so a new delegate is returned each time.
                if (compiledDefaultValue == null || defaultValueFunction == null || this is DateTimeProperty /* Workaround for changing expression into "Today" and setting entities dirty as late as possible */)
                {
                    compiledDefaultValue = ExpressionCompiler.CompileEnvironmentExpression<object>(defaultValueExpression, this, true, null);
                    defaultValueFunction = compiledDefaultValue.Function;
                }

                return defaultValueFunction;
            }
        }

        [JsonIgnore]
        public Func<EntityObject, bool> EvaluateDefaultValueFunction
        {
            get
            {
                if (compiledEvaluateDefaultValue == null || evaluateDefaultValueFunction == null)
                { 
                    compiledEvaluateDefaultValue = ExpressionCompiler.CompileExpression<bool>(evaluateDefaultValueExpression, this, true);
                    evaluateDefaultValueFunction = compiledEvaluateDefaultValue.Function;
                }

                return evaluateDefaultValueFunction;
            }
        }

        [JsonIgnore]
        public bool EvaluateDefaultValue
        {
            get
            {
                // With no condition text, re-evaluation is always allowed. Otherwise the condition
                // is evaluated with a null entity object, so it cannot depend on a particular
                // object's values.
                return string.IsNullOrEmpty(evaluateDefaultValueExpression) || EvaluateDefaultValueFunction(null);
            }
        }

        [JsonIgnore]
        public object DefaultValue
        {
            get
            {
                // Compares the exact runtime type, so only CalculatedProperty itself returns null
                // here; a subclass of it would not.
                if (this.GetType() == typeof(CalculatedProperty))
                {
                    // CalculatedProperty doesn't support default values
                    return null;
                }

                // The fallback value comes from the DefaultValueAttribute on the concrete property
                // class; for example, TextProperty declares [DefaultValue("")].
                DefaultValueAttribute attribute =
                  this.GetType().GetCustomAttributes(typeof(DefaultValueAttribute), false).Cast<DefaultValueAttribute>().FirstOrDefault();

                if (string.IsNullOrEmpty(this.defaultValueExpression))
                {
                    // Without an expression the attribute value is returned as it is. The
                    // expression branches below always return an invariant-culture string.
                    return attribute.DefaultValue;
                }

                // The expression is evaluated without an entity object, environment or query
                // parameters. A null result falls back to the attribute value converted to a
                // string.
                object result = this.DefaultValueFunction(null, null, null);
                if (result == null)
                {
                    return System.Convert.ToString(attribute.DefaultValue, CultureInfo.InvariantCulture);
                }

                return System.Convert.ToString(result, CultureInfo.InvariantCulture);
            }
        }
        #endregion


        #region Permissions
        /// <summary>
        /// Gets a <see cref="ModelCollection{Permission}"/> of <see cref="Permission"/> elements associated with the property.
        /// </summary>
        [JsonProperty]
        public ModelCollection<Permission> Permissions
        {
            get
            {
                return this.permissions;
            }
        }

        /// <summary>
        /// Gets or sets the default aggregate function associated with the property.
        /// </summary>
        [JsonProperty]
        public DefaultAggregateFunction DefaultAggregateFunction
        {
            get
            {
                return this.defaultAggregateFunction;
            }

            set
            {
                // Accepts enum values from 0 through CountDistinct. An out-of-range integer cast
                // to the enum throws ArgumentOutOfRangeException.
                if (value < 0 || value > DefaultAggregateFunction.CountDistinct)
                {
                    throw new ArgumentOutOfRangeException();
                }

                if (this.defaultAggregateFunction != value)
                {
                    this.defaultAggregateFunction = value;
                    this.OnPropertyChanged("DefaultAggregateFunction");
                }
            }
        }
        #endregion

        internal CompiledEnvironmentExpression<object> CompiledDefaultValue
        {
            get
            {
                // Unlike DefaultValueFunction, this only checks the compiled object, so a result
                // stored earlier by Validate or DefaultValueFunction is reused.
                if (compiledDefaultValue == null)
                {
                    compiledDefaultValue = ExpressionCompiler.CompileEnvironmentExpression<object>(defaultValueExpression, this, true, null);
                }

                return compiledDefaultValue;
            }
        }

        internal CompiledExpression<bool> CompiledEvaluateDefaultValue
        {
            get
            {
                if (compiledEvaluateDefaultValue == null)
                {
                    compiledEvaluateDefaultValue = ExpressionCompiler.CompileExpression<bool>(evaluateDefaultValueExpression, this, true);
                }

                return compiledEvaluateDefaultValue;
            }
        }

        internal List<Permission> EnabledPermissions
        {
            get
            {
                if (enabledPermissions != null)
                {
                    return enabledPermissions;
                }

                // Disabled permissions are filtered out once. The list is kept until the
                // Permissions collection raises a change.
                this.enabledPermissions = this.Permissions.Where(p => !p.IsDisabled).ToList();
                return this.enabledPermissions;
            }
        }

        internal List<Permission> EnabledReadPermissions
        {
            get
            {
                if (enabledReadPermissions != null)
                {
                    return enabledReadPermissions;
                }

                // Built from EnabledPermissions, so read permissions also exclude disabled
                // entries.
                this.enabledReadPermissions = this.EnabledPermissions.Where(p => p.AccessType == PermissionType.Read).ToList();
                return this.enabledReadPermissions;
            }
        }

        internal List<Permission> EnabledWritePermissions
        {
            get
            {
                if (enabledWritePermissions != null)
                {
                    return enabledWritePermissions;
                }

                this.enabledWritePermissions = this.EnabledPermissions.Where(p => p.AccessType == PermissionType.Write).ToList();
                return this.enabledWritePermissions;
            }
        }

        /// <summary>
        /// Checks whether a change of the given member may change the value of this property.
        /// </summary>
        public bool IsValueAffectedByPropertyChange(EntityObject entityObject, string memberName)
        {
            // DefaultValue Expression Evaluation
            if (this.HasDefaultValueExpression)
            {
                // Lists every model element that the compiled default expression reads, as seen
                // from the object's entity.
                IEnumerable<ModelElement> accessedElements = this.CompiledDefaultValue.FindAccessedElements(entityObject.Entity, true, null);
                ModelElement element = null;
                ModelProperty property;
                RelationBase relation;

                // The member name is looked up first among the entity's properties, then among all
                // its relations. If it matches neither, element stays null.
                if (entityObject.Entity.Properties.TryGetValue(memberName, out property))
                {
                    element = property;
                }
                else if (entityObject.Entity.AllRelations.TryGetValue(memberName, out relation))
                {
                    element = relation;
                }
                
                if (accessedElements.Contains(element)) 
                {
                    // A match alone is not enough: the value counts as affected only when a
                    // re-evaluation condition exists and is true for this object. Example: default
                    // "A + B", member "A" and a condition that is true returns true; with no
                    // condition it returns false.
                    return !string.IsNullOrEmpty(this.EvaluateDefaultValueExpression) && this.EvaluateDefaultValueFunction(entityObject);
                }
            }

            return false;
        }

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        #region ShallowCopy
        /// <summary>
        /// Makes a shallow copy of the <see cref="ModelProperty"/>.
        /// </summary>
        public ModelProperty ShallowCopy(string name, PersistBehavior persistBehavior, Ownership ownership, bool ignorePermissions = false, bool ignoreDefaultValues = false)
        {
            // MemberwiseClone copies field references. Without ignorePermissions, the clone shares
            // the source's Permissions collection, its change handler and the cached lists.
            ModelProperty clone = this.MemberwiseClone() as ModelProperty;
            clone.SetName(name);
            clone.SetOwnership(ownership);
            clone.SetPersistBehavior(persistBehavior);

            if (ignorePermissions)
            {
                // A fresh collection is created with the same change handler that InitializeObject
                // attaches.
                clone.permissions = new ModelCollection<Permission>();
                // The new collection's handler is bound to the clone, so permission changes on the
                // copy reset the copy's caches and check the copy's system-element flag.
                clone.permissions.CollectionChanged += new NotifyCollectionChangedEventHandler(clone.Permissions_CollectionChanged);
                // An empty list rather than null: EnabledPermissions returns it as it is until the
                // clone's Permissions collection changes.
                clone.enabledPermissions = new List<Permission>();
                clone.enabledReadPermissions = null;
                clone.enabledWritePermissions = null;
            }

            if (ignoreDefaultValues)
            {
                // The expression texts and the compiled caches copied from the source are
                // cleared together.
                clone.defaultValueExpression = null;
                clone.evaluateDefaultValueExpression = null;
                clone.compiledDefaultValue = null;
                clone.defaultValueFunction = null;
                clone.compiledEvaluateDefaultValue = null;
                clone.evaluateDefaultValueFunction = null;
            }

            return clone;
        }

        /// <summary>
        /// Makes a shallow copy of the <see cref="ModelProperty"/>.
        /// </summary>
        public ModelProperty ShallowCopy()
        {
            // Keeps name, persist behavior and ownership, and keeps permissions and default
            // expressions as shared references.
            return ShallowCopy(this.Name, this.PersistBehavior, this.Ownership);
        }
        #endregion

        /// <summary>
        /// Called before an instance is deserialized.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // Runs before members are filled in, so the Permissions collection and its handler
            // exist when deserialized data is added.
            this.InitializeObject();
        }

        protected internal override void Attach(ModelElement newParent)
        {
            base.Attach(newParent);

            // Each permission is attached to this property after the base attach, so permissions
            // follow the property when it is moved to a new parent.
            foreach (Permission permission in this.Permissions)
            {
                permission.Attach(this);
            }
        }

        /// <summary>
        /// Performs validation of the property.
        /// </summary>
        /// <param name="messages">A list of validation messages for the property.</param>
        /// <param name="validateRecursively">True if the called object should recursively validate all its subobjects, else false.</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            // A property may not share its declaring entity's name.
            // Model.SkipEntityMemberNameValidation turns this check off.
            if (Name != null && Parent != null && Name == Parent.Name && !Model.SkipEntityMemberNameValidation)
            {
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = this.GetType().Name,
                    PropertyName = Name,
                    ErrorMessage = String.Format(CultureInfo.InvariantCulture, "Properties must not have the same name as the declaring entity type: '{0}'", Name)
                });
            }

            // Validate default value expression.
            if (!string.IsNullOrEmpty(this.DefaultValueExpression))
            {
                // The compiled result is stored in the cache field, so later CompiledDefaultValue
                // calls reuse it instead of compiling again.
                this.compiledDefaultValue = ExpressionCompiler.Validate<CompiledEnvironmentExpression<object>, object>(
                    ref messages,
                    "DefaultValueExpression",
                    this.DefaultValueExpression,
                    this,
                    this.DataType,
                    true);
            }

            // Validate evaluate default value expression.
            if (!string.IsNullOrEmpty(this.EvaluateDefaultValueExpression))
            {
                this.compiledEvaluateDefaultValue = ExpressionCompiler.Validate<CompiledExpression<bool>, bool>(
                    ref messages,
                    "EvaluateDefaultValueExpression",
                    this.EvaluateDefaultValueExpression,
                    this,
                    typeof(bool),
                    false);

                // Checked only when a re-evaluation condition exists: its default expression then
                // must not contain any environment access node.
                if (compiledDefaultValue != null && compiledDefaultValue.Ast.FindElements<AstEnvironmentAccess>().Count > 0)
                {
                    messages.Add(new PropertyValidationMessage()
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = Name,
                        ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The property '{0}' must not contain a default value expression that accesses Environment when it allows to re-evaluate the default value expression.", Name)
                    });
                }
            }
        }

        protected string GetHumanReadableMemberPath()
        {
            // Parents with no name, or with a name that matches the filter-entity pattern, are
            // left out; otherwise the result is "Parent.Name".
            if (this.Parent == null || string.IsNullOrWhiteSpace(this.Parent.Name) || filterEntityRegex.IsMatch(this.Parent.Name))
            {
                return Name;
            }

            return $"{this.Parent.Name}.{Name}";
        }

        private void Permissions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // System properties reject every change to their permission collection, removals
            // included. The change is logged and then thrown as an InvalidOperationException.
            if (this.IsSystemElement)
            {
                string msg = "Cannot add permissions to system properties";
                Logger.Write(LogLevel.Error, msg);
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, msg));
            }

            // Clearing the three cached lists forces EnabledPermissions, EnabledReadPermissions
            // and EnabledWritePermissions to rebuild from the changed collection.
            this.enabledPermissions = null;
            this.enabledReadPermissions = null;
            this.enabledWritePermissions = null;

            // The collection change event is passed on to UpdateChildren.
            this.UpdateChildren(e);
        }

        private void InitializeObject()
        {
            this.permissions = new ModelCollection<Permission>();
            this.Permissions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Permissions_CollectionChanged);
        }

        /// <summary>
        /// Matches names made of "USR_FilterEntity_" followed by a GUID in 8-4-4-4-12 hexadecimal
        /// groups, case-insensitive in the hex digits. GetHumanReadableMemberPath uses it to hide
        /// such entity names.
        /// </summary>
        private static readonly Regex filterEntityRegex = new Regex("^USR_FilterEntity_[A-Fa-f0-9]{8}(?:-[A-Fa-f0-9]{4}){3}-[A-Fa-f0-9]{12}$", RegexOptions.Compiled);
    }
}
