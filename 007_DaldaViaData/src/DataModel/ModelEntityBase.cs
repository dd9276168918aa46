/*
 * Defines the abstract base for a model entity: a record type made of properties, physical and
 * logical relations, validation rules, implemented interfaces, permissions and triggers.
 * InitializeObject creates these collections and hooks change handlers. The handlers clear caches
 * and call RebuildContentMap, which gives every property and relation a numeric index that entity
 * objects use. CreateEntityObject turns the description into an EntityObject: it builds or reuses
 * a generated CLR type, sets per-member permissions from the ContentMap, then fills in default
 * values. Validate reports problems as messages, and several internal methods walk cascade-delete
 * relations across the Model to find dependent entities.
 */
namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Windows.Markup;

    using global::Antlr.Runtime.Tree;

    using Newtonsoft.Json;

    using DaldaVia.Common;
    using DaldaVia.Data.DataModel.Triggers;
    using DaldaVia.Data.DataModel.View;
    using DaldaVia.Data.Extensibility;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.Security;
    using DaldaVia.Data.Sync;
    using Environment = DaldaVia.Data.Environment;

    /// <summary>
    /// Marks Properties as the XAML content property, so child elements written inside an entity
    /// element in XAML go into Properties. DataContract serialization pairs with OnDeserializing
    /// below, which recreates the collections.
    /// </summary>
    [ContentProperty("Properties")]
    [DataContract]
    public abstract class ModelEntityBase : ModelElement
    {
        /// <summary>
        /// Names of the two Guid properties that IsGenericRelationEntity adds.
        /// AddGenericLogicalRelations writes these same names into its join conditions, so a change
        /// here alters both the stored properties and the generated condition text.
        /// </summary>
        internal static readonly string GenericRelationModelEntityPropertyName = "ModelEntityUuid";

        internal static readonly string GenericRelationEntityObjectPropertyName = "EntityObjectUuid";

        internal static readonly string GenericRelationName = "GenericRelation";

        /// <summary>
        /// Generated CLR type for entity objects. CreateEntityObject builds it lazily, and
        /// ImplementedInterfaces_CollectionChanged resets it to null, so the next creation builds a
        /// type for the new interface set.
        /// </summary>
        private Type entityObjectType;

        private ModelCollection<ModelProperty> properties;

        private ModelCollection<Relation> relations;

        /// <summary>
        /// Combined view over relations and logicalRelations, built in InitializeObject from those
        /// exact collection instances. GetMember, RebuildContentMap and
        /// GetMissingInterfaceProperties look relations up through it.
        /// </summary>
        [JsonIgnore]
        private CombinedModelCollectionView<RelationBase, Relation, LogicalRelation> allRelations;

        private ModelCollection<LogicalRelation> logicalRelations;

        private ModelCollection<ValidationRule> validationRules;

        private ModelCollection<ModelEntityInterface> implementedInterfaces;

        private ModelCollection<Permission> permissions;

        private ModelCollection<Trigger> triggers;

        /// <summary>
        /// Cache of the permissions whose IsDisabled is false. It is built on the first read of
        /// EnabledPermissions and cleared by Permissions_CollectionChanged.
        /// </summary>
        private List<Permission> enabledPermissions;

        /// <summary>
        /// Cache of the PersistedProperty members whose PersistBehavior is Full. Null means it must
        /// be rebuilt; Member_CollectionChanged and the PersistBehavior setter both reset it.
        /// </summary>
        private List<PersistedProperty> persistedProperties;

        /// <summary>
        /// Compiled functions from Evaluate, keyed by expression text. The copy constructor assigns
        /// the source's dictionary, so a copy and its source share one cache.
        /// </summary>
        private ConcurrentDictionary<string, Func<EntityObject, Environment, IEnumerable<QueryParameter>, object>> expressionCache;

        /// <summary>
        /// Read-only rule text. The ReadOnlyExpression setter clears both compiled forms below
        /// whenever the text changes, and CompiledReadOnlyExpression and ReadOnlyFunction recompile
        /// on demand.
        /// </summary>
        private string readOnlyExpression;

        private CompiledExpression<bool> compiledReadOnlyExpression;

        private Func<EntityObject, bool> readOnlyFunction;

        [DataMember]
        [JsonIgnore]
        private string defaultDisplayPropertyName;

        private SyncContent syncContent;

        private string defaultListName;

        private string defaultFormName;

        private string defaultRelationListName;

        private AuditMode auditMode;

        private bool isGenericRelationEntity;

        /// <summary>
        /// Every constructor calls InitializeObject first, so the collections and their change
        /// handlers exist before anything else touches them.
        /// </summary>
        protected ModelEntityBase()
        {
            this.InitializeObject();
        }

        /// <summary>
        /// Copies the source entity by building a new child from each source child.
        /// InitializeObject runs first, so each add below fires the collection handlers and the
        /// ContentMap is rebuilt from the copied members.
        /// </summary>
        protected ModelEntityBase(ModelEntityBase element)
            : base(element)
        {
            this.InitializeObject();

            foreach (var impInterface in element.ImplementedInterfaces)
            {
                this.ImplementedInterfaces.Add(new ModelEntityInterface(impInterface));
            }

            foreach (var p in element.Permissions)
            {
                this.Permissions.Add(new Permission(p));
            }

            foreach (var v in element.ValidationRules)
            {
                this.ValidationRules.Add(new ValidationRule(v));
            }

            // Each property is copied through the constructor of its own runtime type that takes
            // one argument of that same type, searched among public and non-public instance
            // constructors. A subclass such as GuidProperty therefore stays a GuidProperty in the
            // copy.
            this.Properties.AddRange(element.Properties.Select(property => { var propertyType = property.GetType(); var constructor = propertyType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new[] { propertyType }, null); var args = new object[] { property }; return constructor.Invoke(args) as ModelProperty; }));

            // Relations are copied the same way, and each copy gets TargetName set from the Name
            // of the source relation's Target.
            this.Relations.AddRange(element.Relations.Select(relation => { var type = relation.GetType(); var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new[] { type }, null); var args = new object[] { relation }; var rel = constructor.Invoke(args) as Relation; rel.TargetName = relation.Target.Name; return rel; }));

            this.LogicalRelations.AddRange(element.LogicalRelations.Select(relation => { var rel = new LogicalRelation(relation); rel.TargetName = relation.Target.Name; return rel; }));

            foreach (var trigger in element.Triggers)
            {
                this.Triggers.Add(new Trigger(trigger));
            }

            this.DefaultFormName = element.DefaultFormName;
            this.DefaultListName = element.DefaultListName;
            this.DefaultRelationListName = element.DefaultRelationListName;

            // The copy takes the source's cache instance in place of the empty one that
            // InitializeObject created.
            this.expressionCache = element.ExpressionCache;

            // These go through their property setters. ReadOnlyExpression also resets the compiled
            // read-only forms, and SyncBehavior applies its range check and its system-entity
            // check.
            this.ReadOnlyExpression = element.ReadOnlyExpression;
            this.SyncBehavior = element.SyncBehavior;
            this.CreationVersion = element.CreationVersion;
            this.LastUpdateVersion = element.LastUpdateVersion;
            this.isGenericRelationEntity = element.isGenericRelationEntity;
            this.auditMode = element.auditMode;
        }

        /// <summary>
        /// Construction from key/value pairs is left to the base class; only the empty collections
        /// from InitializeObject are set up here.
        /// </summary>
        protected ModelEntityBase(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
            this.InitializeObject();
        }

        /// <summary>
        /// RebuildContentMap raises this with the previous and the new map. A rebuild follows every
        /// change to properties, relations, logical relations or validation rules.
        /// </summary>
        internal event EventHandler<ContentMapChangedEventArgs> ContentMapChanged;

        [JsonIgnore]
        public string DefaultDisplayPropertyName
        {
            // The name is recomputed from Properties on every read, and the stored field is
            // overwritten with the result. The first property flagged IsDefaultDisplayProperty
            // wins; if none is flagged, the first property in the collection is used. Example: for
            // Id, Title (flagged), Code the result is Title; with no flag it is Id. With no
            // properties the result is null.
            get
            {
                if (this.Properties != null && this.Properties.Count > 0)
                {
                    var list = this.Properties.Where(p => p.IsDefaultDisplayProperty);
                    if (list != null && list.Count() > 0) // if there are Default Display Properties
                    {
                        this.defaultDisplayPropertyName = list.First().Name;
                        return this.defaultDisplayPropertyName;
                    }

                    this.defaultDisplayPropertyName = this.Properties.First().Name;
                    return this.defaultDisplayPropertyName;
                }

                return null;
            }

            set
            {
                // A null value changes nothing but still raises PropertyChanged. A name not found
                // in Properties throws ArgumentException. Otherwise the flag is cleared on every
                // property and set on the named one, so exactly one property carries it
                // afterwards.
                if (value != null)
                {
                    if (!this.Properties.Contains(value))
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} does not contain a property {1}", this.Name, value));
                    }

                    foreach (var p in this.Properties.ToList())
                    {
                        p.IsDefaultDisplayProperty = false;
                    }

                    this.Properties[value].IsDefaultDisplayProperty = true;

                    this.defaultDisplayPropertyName = value;
                }

                this.OnPropertyChanged("DefaultDisplayPropertyName");
            }
        }

        [DataMember]
        [JsonProperty]
        public string ReadOnlyExpression
        {
            get
            {
                return this.readOnlyExpression;
            }

            set
            {
                // Compiled forms are dropped only when the text really changes, so assigning the
                // same text keeps the cached compilation.
                if (value != this.readOnlyExpression)
                {
                    this.readOnlyExpression = value;
                    this.compiledReadOnlyExpression = null;
                    this.readOnlyFunction = null;
                }

                this.OnPropertyChanged("ReadOnlyExpression");
            }
        }

        [JsonProperty]
        public string DefaultListName
        {
            get
            {
                return this.defaultListName;
            }

            set
            {
                this.defaultListName = value;
                this.OnPropertyChanged("DefaultListName");
            }
        }

        [JsonProperty]
        public string DefaultFormName
        {
            get
            {
                return this.defaultFormName;
            }

            set
            {
                this.defaultFormName = value;
                this.OnPropertyChanged("DefaultFormName");
            }
        }

        [JsonProperty]
        public string DefaultRelationListName
        {
            get
            {
                return this.defaultRelationListName;
            }

            set
            {
                this.defaultRelationListName = value;
                this.OnPropertyChanged("DefaultRelationListName");
            }
        }

        public AuditMode AuditMode
        {
            get
            {
                return this.auditMode;
            }

            set
            {
                // Only values from zero through AuditMode.DeleteAll are accepted; anything else
                // throws ArgumentOutOfRangeException.
                if (value < 0 || value > AuditMode.DeleteAll)
                {
                    throw new ArgumentOutOfRangeException();
                }

                this.auditMode = value;

                this.OnPropertyChanged("AuditMode");
            }
        }

        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [JsonProperty]
        public ModelCollection<ModelProperty> Properties
        {
            get
            {
                return this.properties;
            }
        }

        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [JsonProperty]
        public ModelCollection<Relation> Relations
        {
            get
            {
                return this.relations;
            }
        }

        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [JsonProperty]
        public ModelCollection<LogicalRelation> LogicalRelations
        {
            get
            {
                return this.logicalRelations;
            }
        }

        [JsonIgnore]
        public CombinedModelCollectionView<RelationBase, Relation, LogicalRelation> AllRelations
        {
            get
            {
                return this.allRelations;
            }
        }

        [JsonIgnore]
        public Relation[] CyclicRelations
        {
            get
            {
                // Builds a new array on each read. It holds only relations whose IsCyclicRelation
                // flag is set; logical relations are not included.
                return this.relations.Where(r => r.IsCyclicRelation).ToArray();
            }
        }

        [DataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [JsonProperty]
        public ModelCollection<ValidationRule> ValidationRules
        {
            get
            {
                return this.validationRules;
            }
        }

        [DataMember]
        [JsonProperty]
        public ModelCollection<ModelEntityInterface> ImplementedInterfaces
        {
            get
            {
                return this.implementedInterfaces;
            }
        }

        [JsonProperty]
        public ModelCollection<Permission> Permissions
        {
            get
            {
                return this.permissions;
            }
        }

        public SyncContent SyncBehavior
        {
            get
            {
                return this.syncContent;
            }

            set
            {
                // Values outside zero through SyncContent.DataOnly are rejected.
                if (value < 0 || value > SyncContent.DataOnly)
                {
                    throw new ArgumentOutOfRangeException();
                }

                // Once a system element holds ModelAndData, setting any other value throws.
                // Setting ModelAndData again is allowed, and non-system elements may change
                // freely.
                if (this.IsSystemElement && this.syncContent == SyncContent.ModelAndData && this.syncContent != value)
                {
                    throw new InvalidOperationException("The SyncBehavior property of a system entity cannot be changed once it has been set to SyncContent.ModelAndData");
                }

                this.syncContent = value;

                this.OnPropertyChanged("SyncBehavior");
            }
        }

        [JsonIgnore]
        public bool IsDataSynced
        {
            get
            {
                // True for ModelAndData and DataOnly. IsModelSynced below is true for ModelAndData
                // and ModelOnly. Validate compares both against each relation target.
                return this.SyncBehavior == SyncContent.ModelAndData || this.SyncBehavior == SyncContent.DataOnly;
            }
        }

        [JsonIgnore]
        public bool IsModelSynced
        {
            get
            {
                return this.SyncBehavior == SyncContent.ModelAndData || this.SyncBehavior == SyncContent.ModelOnly;
            }
        }

        public override PersistBehavior PersistBehavior
        {
            get
            {
                return base.PersistBehavior;
            }

            set
            {
                // The new behavior is pushed to every relation and property. The
                // persisted-properties cache is then dropped, because PersistedProperties filters
                // on PersistBehavior.Full. Logical relations, rules and interfaces are not
                // touched.
                base.PersistBehavior = value;

                foreach (var relation in this.Relations)
                {
                    relation.PersistBehavior = value;
                }

                foreach (var modelProperty in this.Properties)
                {
                    modelProperty.PersistBehavior = value;
                }

                this.persistedProperties = null;
            }
        }

        [JsonIgnore]
        public IEnumerable<PersistedProperty> PersistedProperties
        {
            get
            {
                // The list is built once and reused until a member collection change or the
                // PersistBehavior setter clears it.
                if (this.persistedProperties == null)
                {
                    this.persistedProperties = this.Properties.OfType<PersistedProperty>()
                                          .Where(p => p.PersistBehavior == PersistBehavior.Full)
                                          .ToList();
                }

                return this.persistedProperties;
            }
        }

        [JsonIgnore]
        public IEnumerable<Dependency> DependentModelEntities
        {
            get
            {
                // Builds the cascade-delete dependency tree and flattens it. The Parent must be a
                // Model, since the hierarchy walk reads that model's Entities.
                return this.GetDependencyHierarchy(this.Parent as Model, e => e.Relations.Any(r => r.OnDeleteAction == OnDeleteAction.Cascade)).FlattenDependencyHierarchy();
            }
        }

        [JsonIgnore]
        public IEnumerable<IEnumerable<Relation>> DependentRelationPaths
        {
            get
            {
                // Returns every cascade-delete path that leads to this entity. See
                // TraverseDependentRelationPaths for the order of the paths and for the cases that
                // throw.
                var model = Model.GetModel(this);
                return this.GetDependentRelationPaths(model);
            }
        }

        [DataMember]
        [JsonProperty]
        public bool IsGenericRelationEntity
        {
            get
            {
                return this.isGenericRelationEntity;
            }

            set
            {
                // Setting true adds the two non-nullable Guid properties used by generic relation
                // conditions. Each is added only if no property of that name exists, and each
                // copies this entity's Ownership and PersistBehavior. It also creates the index
                // set that AddGenericLogicalRelations fills. Setting false only stores the flag;
                // the added properties and the index set remain.
                this.isGenericRelationEntity = value;

                if (value)
                {
                    if (!this.Properties.Contains(GenericRelationModelEntityPropertyName))
                    {
                        this.Properties.Add(
                            new GuidProperty
                            {
                                InvariantFriendlyName = GenericRelationModelEntityPropertyName, 
                                IsDefaultDisplayProperty = false, 
                                IsNullable = false, 
                                Name = GenericRelationModelEntityPropertyName, 
                                Ownership = this.Ownership, 
                                PersistBehavior = this.PersistBehavior 
                            });
                    }

                    if (!this.Properties.Contains(GenericRelationEntityObjectPropertyName))
                    {
                        this.Properties.Add(
                            new GuidProperty
                            {
                                InvariantFriendlyName = GenericRelationEntityObjectPropertyName, 
                                IsDefaultDisplayProperty = false, 
                                IsNullable = false, 
                                Name = GenericRelationEntityObjectPropertyName, 
                                Ownership = this.Ownership, 
                                PersistBehavior = this.PersistBehavior 
                            });
                    }

                    if (this.GenericLogicalRelationsIndices == null)
                    {
                        this.GenericLogicalRelationsIndices = new HashSet<int>();
                    }
                }
            }
        }

        public ModelCollection<Trigger> Triggers 
        {
            get
            {
                return this.triggers ;
            }

            set
            {
                this.triggers = value;
            }
        }

        [JsonIgnore]
        public IEnumerable<Trigger> PreSaveTriggers 
        {
            get
            {
                // The filter runs each time the result is enumerated, so it always reflects the
                // current triggers. PostSaveTriggers does the same for AfterSave.
                return this.triggers.Where(t => t.TriggerType == TriggerType.BeforeSave);
            }
        }

        [JsonIgnore]
        public IEnumerable<Trigger> PostSaveTriggers
        {
            get
            {
                return this.triggers.Where(t => t.TriggerType == TriggerType.AfterSave);
            }
        }

        [JsonIgnore]
        internal CompiledExpression<bool> CompiledReadOnlyExpression
        {
            get
            {
                // Compiles on first use and keeps the result. A failed compile leaves the field
                // null, so the next read compiles again and throws again. Validate reads this to
                // check the expression's type and syntax tree.
                if (this.compiledReadOnlyExpression == null)
                {
                    this.compiledReadOnlyExpression = ExpressionCompiler.CompileExpression<bool>(this.readOnlyExpression, this, true);
                }

                return this.compiledReadOnlyExpression;
            }
        }

        [JsonIgnore]
        internal IEnumerable<BinaryProperty> BinaryBlobProperties
        {
            get
            {
                // Only binary properties whose StorageType is BlobStore are returned, filtered on
                // each enumeration.
                return this.Properties.OfType<BinaryProperty>().Where(p => p.StorageType == StorageType.BlobStore);
            }
        }

        internal ContentMap ContentMap { get; set; }

        [JsonIgnore]
        internal Func<EntityObject, bool> ReadOnlyFunction
        {
            get
            {
                // Recompiles when either cached form is missing. That happens after the
                // ReadOnlyExpression setter cleared both, or after CompiledReadOnlyExpression
                // compiled without setting the function. A SemanticException passes through
                // unchanged. Any other compile failure is wrapped in an ArgumentException that
                // keeps the original as its inner exception.
                if (this.compiledReadOnlyExpression == null || this.readOnlyFunction == null)
                {
                    try
                    {
                        this.compiledReadOnlyExpression = ExpressionCompiler.CompileExpression<bool>(this.readOnlyExpression, this, true);

                        this.readOnlyFunction = this.compiledReadOnlyExpression.Function;
                    }
                    catch (SemanticException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException(
                            string.Format(
                                CultureInfo.InvariantCulture, "The expression {0} must return either boolean true or false.", this.readOnlyExpression), 
                            ex);
                    }
                }

                return this.readOnlyFunction;
            }
        }

        internal ConcurrentDictionary<string, Func<EntityObject, Environment, IEnumerable<QueryParameter>, object>> ExpressionCache
        {
            get
            {
                return this.expressionCache;
            }
        }

        internal List<Permission> EnabledPermissions
        {
            get
            {
                // The filtered list is kept until Permissions_CollectionChanged clears it.
                if (this.enabledPermissions != null)
                {
                    return this.enabledPermissions;
                }

                this.enabledPermissions = this.Permissions.Where(p => !p.IsDisabled).ToList();

                return this.enabledPermissions;
            }
        }

        /// <summary>
        /// ContentMap indices of generic logical relations, added by AddGenericLogicalRelations. It
        /// stays null until IsGenericRelationEntity is set to true.
        /// </summary>
        internal HashSet<int> GenericLogicalRelationsIndices { get; set; }

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Data-contract deserialization skips constructors, so the collections and handlers are
        /// created here before member data is read in.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            this.InitializeObject();
        }

        /// <summary>
        /// Resolves a member name for dynamic access in a fixed order: properties, then relations
        /// and logical relations, then validation rules, then four named operations returned as
        /// delegates, and last the base class. A property therefore hides a relation or rule with
        /// the same name.
        /// </summary>
        public override object GetMember(string name)
        {
            if (this.Properties.Contains(name))
            {
                return this.Properties[name];
            }

            if (this.AllRelations.Contains(name))
            {
                return this.AllRelations[name];
            }

            if (this.ValidationRules.Contains(name))
            {
                return this.ValidationRules[name];
            }

            if (name == "AddImplementedInterface") 
            {
                return new Action<string>(this.AddImplementedInterface);
            }

            if (name == "RemoveImplementedInterface")
            {
                return new Action<string>(this.RemoveImplementedInterface);
            }

            if (name == "CreateEntityObject")
            {
                // Returns a delegate, so the object is created only when the caller invokes it.
                // The CreateAuditTrailMessage delegate below passes a null username.
                return (Func<EntityObject>)(() => { return this.CreateEntityObject<EntityObject>(); });
            }

            if (name == "CreateAuditTrailMessage")
            {
                return (Func<EntityObject>)(() => { return this.CreateAuditTrailMessage(); });
            }

            return base.GetMember(name);
        }

        public void AddImplementedInterface(string typeName)
        {
            // Resolves the interface type by name through DynamicTypeProvider and gives the entry
            // this entity's PersistBehavior. Adding it clears entityObjectType, so objects created
            // afterwards use a type built with the new interface.
            var ifaceType = DynamicTypeProvider.GetInterfaceType(typeName);
            var iface = new ModelEntityInterface { InterfaceType = ifaceType };
            iface.PersistBehavior = this.PersistBehavior;
            this.ImplementedInterfaces.Add(iface);
        }

        public T Evaluate<T>(string expression)
        {
            // Evaluates with no environment, no parameters and no current object.
            return this.Evaluate<T>(expression, null, null, null);
        }

        public T Evaluate<T>(string expression, Environment environment, IEnumerable<QueryParameter> parameters = null, EntityObject current = null)
        {
            try
            {
                // Each distinct expression text is compiled once and cached. The cache key is the
                // text alone, so later calls with the same text reuse the function compiled with
                // the first call's parameters and model. The model comes from the environment's
                // parent context; a null environment passes null.
                var func = this.ExpressionCache.GetOrAdd(
                    expression, 
                    k =>
                    ExpressionCompiler.CompileEnvironmentExpression<object>(
                        expression, 
                        this, 
                        false, 
                        parameters, 
                        environment?.ParentContext?.Model).Function);
                // The result is cast to T. A value of another type throws InvalidCastException,
                // which, like compile and run failures, is logged with the expression text and
                // rethrown.
                return (T)func(current, environment, parameters);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Expression '{0}' could not be evaluated.", new object[] { expression });
                throw;
            }
        }

        public void RemoveImplementedInterface(string typeName)
        {
            // Unlike AddImplementedInterface, the type is resolved with Type.GetType, which throws
            // when the name cannot be resolved. The entry is removed by the identifier derived
            // from the type's full name.
            var ifaceType = Type.GetType(typeName, true);

            this.ImplementedInterfaces.Remove(ModelEntityInterface.GetInterfaceIdentifier(ifaceType.FullName));
        }

        public EntityObject NewInstance()
        {
            return this.CreateEntityObject<EntityObject>();
        }

        public T CreateEntityObject<T>()
        where T : class
        {
            // These overloads fill in Guid.Empty for the object id and null for the initial values
            // where none is given, and all lead to the full CreateEntityObject overload.
            return this.CreateEntityObject<T>(Guid.Empty, null);
        }

        public T CreateEntityObject<T>(Environment environment)
            where T : class
        {
            return this.CreateEntityObject<T>(Guid.Empty, null, true, false, false, environment);
        }

        public T CreateEntityObject<T>(bool validateModelEntity)
        where T : class
        {
            return this.CreateEntityObject<T>(Guid.Empty, null, validateModelEntity);
        }

        public T CreateEntityObject<T>(IEnumerable<KeyValuePair<object, object>> properties)
        where T : class
        {
            return this.CreateEntityObject<T>(Guid.Empty, properties);
        }

        public T CreateEntityObject<T>(IEnumerable<KeyValuePair<object, object>> properties, bool validateModelEntity)
        where T : class
        {
            return this.CreateEntityObject<T>(Guid.Empty, properties, validateModelEntity);
        }

        public T CreateEntityObject<T>(Guid objectUuid, IEnumerable<KeyValuePair<object, object>> properties)
        where T : class
        {
            return this.CreateEntityObject<T>(objectUuid, properties, true);
        }

        public T CreateEntityObject<T>(Guid objectUuid)
        where T : class
        {
            return this.CreateEntityObject<T>(objectUuid, null, true);
        }

        public EntityObject CreateAuditTrailMessage(string username)
        {
            // Requires this entity to sit directly in a Model, and that model must contain an
            // entity named AuditTrail. The message records this entity's ElementGuid and Name and
            // the given username, which may be null.
            Model model = this.Parent as Model;

            if (model == null)
            {
                throw new InvalidOperationException("Current entity is not attached to a model");
            }

            var msgObj = model.Entities["AuditTrail"].CreateEntityObject<EntityObject>();

            msgObj.SetMember("EntityUuid", this.ElementGuid);
            msgObj.SetMember("EntityName", this.Name);
            msgObj.SetMember("Username", username);
            return msgObj;
        }

        public EntityObject CreateAuditTrailMessage()
        {
            return this.CreateAuditTrailMessage(null);
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Creates an entity object in a fixed order: get the CLR type, construct the object, apply
        /// the supplied values, set permissions, and fill defaults unless cloning or deserializing.
        /// Then the supplied keys are marked Changed and the persisted flag is set. Supplied values
        /// go in before defaults, so a default only fills a member that is still null or DBNull.
        /// </summary>
        public T CreateEntityObject<T>(Guid objectUuid, IEnumerable<KeyValuePair<object, object>> properties, bool validateModelEntity, bool isClone = false, bool isDeserialization = false, Environment environment = null)
            where T : class
        {
            // if the element does not implement interfaces (like the enabled interface), then a simple obj has to be created manually
            if (this.entityObjectType == null)
            {
                // A null result from ClrTypeBuilder leaves the field null, so the builder is
                // called again on every later creation until it returns a type.
                this.entityObjectType = ClrTypeBuilder.CreateEntityObjectType<EntityObject>(this);
            }

            EntityObject newObj;
            if (this.entityObjectType == null) // type still null, create simple obj
            {
                newObj = new EntityObject(this, objectUuid, isClone);
                if (properties != null)
                {
                    newObj.SetMember(properties);
                }
            }
            else // type found, create specialized instance
            {
                // The generated type is constructed with the same three arguments as the plain
                // EntityObject: this entity, the object id and the clone flag.
                newObj = Activator.CreateInstance(this.entityObjectType, this, objectUuid, isClone) as EntityObject;
                if (properties != null)
                {
                    newObj.SetMember(properties);
                }
            }

            // Runs before the defaults are written. The default setters below pass
            // ignorePermissions, so member permissions do not block them.
            SetPermissions(newObj, environment);

            if (!isDeserialization && !isClone)
            {
                // Plain CLR defaults are collected here and applied in one batch after the
                // expression defaults.
                var defaultValues = new Dictionary<object, object>();

                // set default values for all unspecified nonnullable properties, but skip calculated ones, since they dont need default values
                foreach (var property in newObj.Entity.Properties.Where(p => !p.IsNullable && !(p is CalculatedProperty) && string.IsNullOrEmpty(p.DefaultValueExpression)))
                {
                    // Non-nullable, non-calculated properties without a default expression get
                    // their ClrDefaultValue if they are still null or DBNull. Example: an unset
                    // non-nullable number is queued with its type's ClrDefaultValue.
                    var propertyValue = newObj.GetMember(property.Name);
                    if (propertyValue == null || propertyValue == DBNull.Value)
                    {
                        defaultValues.Add(property.Name, property.ClrDefaultValue);
                    }
                }

                // set default property values through default expressions
                foreach (var property in newObj.Entity.Properties.Where(p => !(p is CalculatedProperty) && p.HasDefaultValueExpression))
                {
                    // Default expressions run only for members still null or DBNull. They receive
                    // the object itself and the environment, so a value set here is visible to
                    // later expressions in the same loop.
                    var propertyValue = newObj.GetMember(property.Name, ignorePermissions: true);
                    if (propertyValue == null || propertyValue == DBNull.Value)
                    {
                        newObj.SetMember(property.Name, newObj.Entity.Properties[property.Name].DefaultValueFunction.Invoke(newObj, environment, null), ignorePermissions: true);
                    }
                }

                // set default relation values through default expressions
                foreach (var relation in newObj.Entity.Relations.Where(r => r.HasDefaultValueExpression))
                {
                    // Relations with a default expression are filled the same way, by name through
                    // the relation's DefaultValueFunction.
                    var propertyValue = newObj.GetMember(relation.Name, ignorePermissions: true);
                    if (propertyValue == null || propertyValue == DBNull.Value)
                    {
                        newObj.SetMember(relation.Name, newObj.Entity.Relations[relation.Name].DefaultValueFunction.Invoke(newObj, environment, null), ignorePermissions: true);
                    }
                }

                if (defaultValues.Count > 0)
                {
                    newObj.SetMember(defaultValues);
                }

                if (properties != null)
                {
                    // The supplied keys are marked Changed after the defaults are written.
                    // Caller-given members are flagged as changes here; default-filled ones are
                    // not.
                    foreach (var property in properties)
                    {
                        newObj.SetMemberStatus(property.Key.ToString(), MemberStatus.Changed);
                    }
                }
            }

            T t = newObj as T;
            // The created object must be assignable to T; otherwise ArgumentException is thrown.
            if (t == null)
            {
                throw new ArgumentException("Could not cast created object to specified type.");
            }

            // Only deserialized objects count as already persisted; all others, clones included,
            // start as not persisted.
            newObj.HasBeenPersisted = isDeserialization;
            return t;
        }

        /// <summary>
        /// Gathers the names of relations reached by this entity's expressions. The sources are
        /// conditions of enabled validation rules, default and evaluate-default expressions of
        /// persisted properties, formulas of calculated properties, and conditions of enabled
        /// permissions.
        /// </summary>
        public List<string> GetAutoIncludedRelations()
        {
            var autoIncludedRelations = new List<string>();
            // find all relations used in validation rules
            foreach (var vr in this.ValidationRules.Where(v => !v.IsDisabled))
            {
                autoIncludedRelations.AddRange(ExpressionCompiler.GetParticipatingRelations(vr.Condition, this));
            }

            autoIncludedRelations.Distinct();
            autoIncludedRelations.OrderBy(x => x);
            
            // get all relations used in property's default value expressions
            foreach (var property in this.PersistedProperties.Where(p => !string.IsNullOrEmpty(p.DefaultValueExpression)))
            {
                autoIncludedRelations.AddRange(ExpressionCompiler.GetParticipatingRelations(property.DefaultValueExpression, this));
            }

            autoIncludedRelations.Distinct();
            autoIncludedRelations.OrderBy(x => x);

            // get all relations used in property's evaluate default value expressions
            foreach (var property in this.PersistedProperties.Where(p => !string.IsNullOrEmpty(p.EvaluateDefaultValueExpression)))
            {
                autoIncludedRelations.AddRange(ExpressionCompiler.GetParticipatingRelations(property.EvaluateDefaultValueExpression, this));
            }

            autoIncludedRelations.Distinct();
            autoIncludedRelations.OrderBy(x => x);

            // get all relations from calculated properties
            foreach (var calcProperty in this.Properties.Where(p => p is CalculatedProperty))
            {
                autoIncludedRelations.AddRange(ExpressionCompiler.GetParticipatingRelations(((CalculatedProperty)calcProperty).Formula, this));
            }

            autoIncludedRelations.Distinct();
            autoIncludedRelations.OrderBy(x => x);

            // find all relations used in conditions of enabled permissions
            foreach (var permission in this.EnabledPermissions)
            {
                autoIncludedRelations.AddRange(ExpressionCompiler.GetParticipatingRelations(permission.Condition, this));
            }

            // Duplicates are removed and the names sorted before returning. Example: [Owner,
            // Address, Owner] becomes [Address, Owner].
            autoIncludedRelations = autoIncludedRelations.Distinct().OrderBy(x => x).ToList();

            return autoIncludedRelations;
        }

        /// <summary>
        /// Same as the public overload, but it also sets the ElementGuid and returns the new entry.
        /// </summary>
        internal ModelEntityInterface AddImplementedInterface(string typeName, Guid guid)
        {
            var ifaceType = DynamicTypeProvider.GetInterfaceType(typeName);
            var iface = new ModelEntityInterface { InterfaceType = ifaceType };
            iface.ElementGuid = guid;
            iface.PersistBehavior = this.PersistBehavior;
            this.ImplementedInterfaces.Add(iface);
            return iface;
        }

        internal bool HasRelationWithBackReferenceName(string relationTargetName, string backReferenceName)
        {
            // Matches the target by name, not by ElementGuid, and needs both names equal. Returns
            // false when there are no relations.
            return this.Relations != null && this.Relations.Count > 0 && this.Relations.Any(r => r.Target.Name == relationTargetName && r.BackReferenceName == backReferenceName);
        }

        internal void AttachRelations()
        {
            // Relations and logical relations are attached here, apart from the other children, so
            // that Attach(newParent, false) can leave them for a later call.
            foreach (var r in this.Relations)
            {
                r.Attach(this);
            }

            foreach (var r in this.LogicalRelations)
            {
                r.Attach(this);
            }
        }

        /// <summary>
        /// Searches the relations of every entity in the model, this one included, for a relation
        /// that targets this entity by ElementGuid and has the given back reference name. It
        /// returns the first match in model order, or null when no model or no match is found.
        /// </summary>
        internal Relation FindRelationByBackReference(string backReferenceName)
        {
            Model model = Model.GetModel(this);

            if (model != null)
            {
                foreach (var entity in model.Entities)
                {
                    foreach (var r in entity.Relations)
                    {
                        if (r.Target.ElementGuid == this.ElementGuid && r.BackReferenceName == backReferenceName)
                        {
                            return r;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the name-to-index map that entity objects use. Every property and relation gets
        /// a consecutive index, and relations also get a relation index that counts relations only.
        /// Example: properties Name and Code and relation Owner, all with equal Ownership, get
        /// indices 0, 1 and 2, and Owner gets relation index 0.
        /// </summary>
        internal void RebuildContentMap()
        {
            var previousContentMap = this.ContentMap;
            var contentMap = new ContentMap();

            var index = 0;
            var relationIndex = 0;

            // Properties come before relations, then a stable sort puts higher Ownership first.
            // Union drops any member equal to one already listed, so no element gets two indices.
            var allMembers = this.Properties.Cast<ModelElement>().Union(this.AllRelations.Cast<ModelElement>()).OrderByDescending(c => c.Ownership).ToList();

            var mei = new ModelElementInformation[allMembers.Count];

            foreach (var member in allMembers)
            {
                var modelInformation = new ModelElementInformation
                    {
                        PrefixedName = member.Name, 
                        NonPrefixedName = member.NonPrefixedName,
                        Index = index,
                        ModelElement = member
                    };

                if (member is RelationBase)
                {
                    // Each member is registered under its prefixed Name and, if that key is still
                    // free, under its NonPrefixedName. Members with higher Ownership come first,
                    // so they claim a shared non-prefixed name.
                    contentMap.Add(member.Name, index, true, relationIndex, member.Name);
                    if (!contentMap.ContainsKey(member.NonPrefixedName))
                    {
                        contentMap.Add(member.NonPrefixedName, index, true, relationIndex, member.Name);
                    }

                    modelInformation.RelationIdentifierIndex = relationIndex;
                    modelInformation.IsRelation = true;
                    relationIndex++;
                }
                else
                {
                    contentMap.Add(member.Name, index, false, -1, member.Name);
                    if (!contentMap.ContainsKey(member.NonPrefixedName))
                    {
                        contentMap.Add(member.NonPrefixedName, index, false, -1, member.Name);
                    }
                }

                // ModelElements[i] describes the member at content index i, because the array is
                // filled with the same counter.
                mei[index] = modelInformation;
                index++;
            }

            contentMap.ModelElements = mei;
            this.ContentMap = contentMap;

            // Raised only after ContentMap has been replaced, so handlers see the new map on the
            // entity and the old one in the event args.
            if (this.ContentMapChanged != null)
            {
                this.ContentMapChanged.Invoke(this, new ContentMapChangedEventArgs(previousContentMap, this.ContentMap));
            }
        }

        /// <summary>
        /// Adds one logical relation for each linked entity that has no logical relation yet named
        /// after its NonPrefixedName, and records the new relation's ContentMap index.
        /// GenericLogicalRelationsIndices must exist first; setting IsGenericRelationEntity to true
        /// creates it.
        /// </summary>
        internal void AddGenericLogicalRelations(IEnumerable<ModelEntityBase> linkedEntities)
        {
            var unusedEntities = linkedEntities.Where(e => !this.LogicalRelations.Contains(e.NonPrefixedName)).ToArray();
            // The doubled braces produce literal braces around the guid. For a linked entity named
            // Task with guid g, the condition reads Current.ModelEntityUuid = {g} And
            // Current.EntityObjectUuid = Target.TaskUuid.
            var logicalRelations = unusedEntities.Select(linkedEntity => new LogicalRelation(PersistBehavior.None)
            {
                Name = linkedEntity.NonPrefixedName, 
                InvariantFriendlyName = linkedEntity.NonPrefixedName, 
                Condition =
                    string.Format(
                        "Current.{0} = {{{1}}} And Current.{2} = Target.{3}Uuid",
                        GenericRelationModelEntityPropertyName,
                        linkedEntity.ElementGuid,
                        GenericRelationEntityObjectPropertyName,
                        linkedEntity.Name),
                Target = linkedEntity,
                CorrespondingRelation = null
            }).ToArray();

            this.LogicalRelations.AddRange(logicalRelations);

            foreach (var linkedEntity in unusedEntities)
            {
                // The lookup needs ContentMap to list the new relations already, which
                // Member_CollectionChanged provides by rebuilding on collection changes. A
                // negative index throws InvalidOperationException.
                var index = this.ContentMap.TryGetIndex(linkedEntity.NonPrefixedName);
                if (index < 0)
                {
                    throw new InvalidOperationException(string.Format(
                            "Could not determine index of generic logical relation '{0}'.",
                            linkedEntity.NonPrefixedName));
                }

                this.GenericLogicalRelationsIndices.Add(index);
            }
        }

        internal IEnumerable<PropertyInfo> GetMissingInterfaceProperties()
        {
            // Lists interface properties that this entity does not cover, across implemented
            // interfaces and the interfaces they inherit. A model property covers one with the
            // same non-prefixed name and data type; an EntityObject-typed one is also covered by a
            // relation of that name. The result is a lazy query that is re-evaluated on each
            // enumeration.
            var interfaceProperties = this.ImplementedInterfaces.Select(i => i.InterfaceType)
                .Union(this.ImplementedInterfaces.SelectMany(i => i.InterfaceType.GetInterfaces())).Distinct()
                .SelectMany(i => i.GetProperties()).Where(ip =>
                    !this.Properties.Any(p => p.NonPrefixedName == ip.Name && p.DataType == ip.PropertyType) &&
                    !(AllRelations.Any(p => p.NonPrefixedName == ip.Name) && ip.PropertyType == typeof(EntityObject)));
            return interfaceProperties;
        }

        internal IEnumerable<KeyValuePair<ModelEntityBase, List<Relation>>> FindDependentModelEntities(Func<ModelEntityBase, bool> predicate)
        {
            // Collects every entity that depends on this one, directly or through other
            // dependents, via relations whose source entity passes the predicate. It yields each
            // with its relations, in the reverse of Model.GetModelEntitiesInOrder. As an iterator,
            // it reads the model only when enumerated.
            var model = Model.GetModel(this);
            var dependentEntities = this.FindDependentModelEntities(model, predicate);
            var entityOrder = Model.GetModelEntitiesInOrder(dependentEntities.Select(f => f.Key), e => true);
            entityOrder.Reverse();
            foreach (var item in entityOrder)
            {
                // Single finds the entry by ElementGuid and throws unless exactly one entry
                // matches.
                yield return dependentEntities.Single(i => i.Key.ElementGuid == item.ElementGuid);
            }
        }

        internal DependencyHierarchy GetDependencyHierarchy(Model model, Func<ModelEntityBase, bool> predicate, DependencyHierarchy parentHierarchy = null, int level = 0)
        {
            // Builds a tree of cascade-delete dependents. Each relation that targets this entity
            // with OnDeleteAction.Cascade gets a Dependency at the current level, and its source
            // entity's own tree is built one level deeper. TargetModelEntity and SourceModelEntity
            // are overwritten for each matching entity, so they end on the last match in model
            // order.
            var dependencyHierarchy = new DependencyHierarchy();
            dependencyHierarchy.RelationDependencyHierarchy = parentHierarchy;

            foreach (var entity in model.Entities)
            {
                var relations = new List<Relation>();
                foreach (var r in entity.Relations.Where(r => r.Target.ElementGuid == this.ElementGuid && r.OnDeleteAction == OnDeleteAction.Cascade))
                {
                    relations.Add(r);
                }

                if (relations.Count > 0)
                {
                    dependencyHierarchy.TargetModelEntity = this;
                    dependencyHierarchy.SourceModelEntity = entity;

                    foreach (var rel in relations)
                    {
                        var dependency = new Dependency(entity);
                        dependency.HierarchyLevel = level;
                        dependency.ParentDependencyHierarchy = dependencyHierarchy;
                        dependencyHierarchy.DependentModelEntities.Push(new KeyValuePair<Relation, Dependency>(rel, dependency));
                        
                        // The child tree receives this hierarchy as its parent, so every level
                        // links back up to the one above.
                        var subDepHierarchy = entity.GetDependencyHierarchy(model, predicate, dependency.ParentDependencyHierarchy, level + 1);

                        dependency.DependencyHierarchy = subDepHierarchy;
                    }
                }
            }

            return dependencyHierarchy;
        }

        internal IEnumerable<IEnumerable<Relation>> GetDependentRelationPaths(Model model)
        {
            // Fills a fresh list through a depth-first walk that shares one relation stack across
            // all levels.
            var dependentRelationPaths = new List<IEnumerable<Relation>>();
            var relationStack = new Stack<Relation>();
            this.TraverseDependentRelationPaths(model, dependentRelationPaths, relationStack);
            return dependentRelationPaths;
        }

        internal void TraverseDependentRelationPaths(Model model, List<IEnumerable<Relation>> dependentRelationPaths, Stack<Relation> relationStack)
        {
            // Before walking, any entity on a relation cycle is rejected, judged over all its
            // relations, not only cascading ones.
            if (this.FindRelationCircles() != null)
            {
                throw new InvalidOperationException(string.Format("Cannot create dependency relation path for entity '{0}', because it is part of a cyclic relations.", this));
            }

            foreach (var entity in model.Entities)
            {
                foreach (var r in entity.Relations.Where(r => r.Target.ElementGuid == this.ElementGuid && r.OnDeleteAction == OnDeleteAction.Cascade))
                {
                    // A cascade relation whose source is this entity itself throws, since
                    // following it would revisit the same entity.
                    if (r.Parent.ElementGuid == this.ElementGuid)
                    {
                        throw new InvalidOperationException(string.Format("Cannot create dependency relation path for entities that target themselves ({0} <--> {0}).", r.Target));
                    }

                    relationStack.Push(r);
                    (r.Parent as ModelEntityBase).TraverseDependentRelationPaths(model, dependentRelationPaths, relationStack);
                    // Paths are recorded after the recursive call, so longer paths come before
                    // their prefixes, and ToList lists the most recently pushed relation first.
                    // Example: rCB from C to B and rBA from B to A, starting at A, yield [rCB,
                    // rBA] and then [rBA].
                    dependentRelationPaths.Add(relationStack.ToList());
                    relationStack.Pop();
                }
            }
        }

        protected internal void Attach(ModelElement newParent, bool attachRelations)
        {
            // The base is attached first, then every child collection to this entity. Relations
            // are attached only when attachRelations is true.
            base.Attach(newParent);

            foreach (var member in this.Properties)
            {
                member.Attach(this);
            }

            foreach (var member in this.ValidationRules)
            {
                member.Attach(this);
            }

            foreach (var permission in this.Permissions)
            {
                permission.Attach(this);
            }

            foreach (var trigger in this.Triggers)
            {
                trigger.Attach(this);
            }

            if (attachRelations)
            {
                this.AttachRelations();
            }

            foreach (var iface in this.ImplementedInterfaces)
            {
                iface.Attach(this);
            }
        }

        protected internal override void Attach(ModelElement newParent)
        {
            // The plain override always attaches the relations too.
            this.Attach(newParent, true);
        }

        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            // Appends to messages instead of throwing, after base validation. The checks cover the
            // read-only expression, back reference names, ownership of children, sync settings
            // against relation targets, relation cycles, default view names and interface members.
            // Checks that need the model are skipped when none is found.
            base.Validate(ref messages, validateRecursively);
            var model = Model.GetModel(this);
            var messageList = messages;

            // validate ownership from entity
            void ValidateOwnership(Func<ModelElement, bool> pred, string errorMessage)
            {
                // Reports all offending children in one message, their names joined by commas. The
                // local function writes to messageList, because it cannot capture the ref
                // parameter messages.
                var badElements = this.Children.Where(pred);
                if (badElements != null && badElements.Count() > 0)
                {
                    messageList.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "Children", ErrorMessage = string.Format(CultureInfo.InvariantCulture, errorMessage, this.Name, string.Join(", ", badElements.Select(c => c.Name))) });
                }
            }

            if (!string.IsNullOrEmpty(this.ReadOnlyExpression))
            {
                try
                {
                    // Reading CompiledReadOnlyExpression compiles the text. Compile errors arrive
                    // as the exceptions caught below and become messages.
                    var type = this.CompiledReadOnlyExpression.DataType;
                    var ast = this.CompiledReadOnlyExpression.Ast;
                    var expectedType = typeof(bool);
                    // The type passes if it is assignable to or from bool, so an object-typed
                    // expression also passes.
                    if (!expectedType.IsAssignableFrom(type) && !type.IsAssignableFrom(expectedType))
                    {
                        messages.Add(new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name, 
                                PropertyName = "ReadOnlyExpression", 
                                ErrorMessage =
                                    string.Format(
                                        CultureInfo.InvariantCulture, 
                                        "The expression '{2}' provided does not have the correct data type. Expected: {0} Actual: {1}", 
                                        expectedType, 
                                        type, 
                                        this.ReadOnlyExpression)
                            });
                    }

                    // ensure expression is not just a member and points to a not nullable property
                    if (ast.Children[0] is AstMemberAccess)
                    {
                        // When the root node is a lone member access, each participating property
                        // must be non-nullable or have a default expression. Example: a rule made
                        // only of a nullable flag with no default produces a message.
                        foreach (var member in ExpressionCompiler.GetParticipatingMembers(ast))
                        {
                            // GetParticipatingMembers includes relations, so make sure the particpating member is a property
                            if (this.Properties.Contains(member))
                            {
                                var property = this.Properties[member];
                                if (property.IsNullable && string.IsNullOrEmpty(property.DefaultValueExpression))
                                {
                                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "If a property is the only one in a read-only expression it must be a not-nullable property. To explicitely use a nullable property, use the :Iif function to handle possible null values.") });
                                }
                            }
                        }
                    }

                    // A read-only rule runs as a function of the entity object alone, so it may
                    // not use Environment or a Set.
                    if ((ast.Children[0] as DaldaViaCommonTree).NeedsEnvironment())
                    {
                        messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{0}' provided must not contain 'Environment' or a Set.", this.ReadOnlyExpression) });
                    }
                }
                catch (AbstractSyntaxException ex)
                {
                    // Each kind of compile failure maps to its own message. FriendlyMessge, when
                    // not empty, is appended after a colon.
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{1}' provided has syntax errors{0}", string.IsNullOrEmpty(ex.FriendlyMessge) ? string.Empty : " : " + ex.FriendlyMessge, this.ReadOnlyExpression) });
                }
                catch (SemanticException ex)
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{1}' provided is not valid: {0}", ex.Message, this.ReadOnlyExpression) });
                }
                catch (MissingEnvironmentException)
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{0}' provided must not contain 'Environment' or a Set.", this.ReadOnlyExpression) });
                }
                catch (NotSupportedException ex)
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{1}' provided is not valid: {0}", ex.Message, this.ReadOnlyExpression) });
                }
                catch (InvalidOperationException)
                {
                    // Reported as an expression that does not return True or False.
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "ReadOnlyExpression", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The expression '{0}' does not return 'True' or 'False'", this.ReadOnlyExpression) });
                }
            }

            // check if there are relations with empty back reference names
            foreach (var r in this.Relations)
            {
                // Every relation needs a BackReferenceName; each empty one gets its own message.
                if (string.IsNullOrEmpty(r.BackReferenceName))
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "BackReferenceName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "Relation '{0}' in entity '{1}' has no BackReferenceName set.", r.Name, this.Name) });
                }
            }

            // find duplicate back reference names in realtions
            if (model != null)
            {
                // Relations are grouped by back reference name joined with target name. Example:
                // two relations to Order with back reference Items both give ItemsOrder, so one
                // message is added for the entity.
                var sameBackReferences = this.Relations.GroupBy(r => r.BackReferenceName + r.Target.Name).Where(g => g.Count() > 1).Select(r => r.Key).Distinct();

                if (sameBackReferences != null && sameBackReferences.Count() > 0)
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "BackReferenceName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "Entity '{0}' has relations that target the same entity and have equal back reference names.", this.Name) });
                }
            }

            // User entities may have only User children, ApplicationSpecific entities may have no
            // System children, and System entities may have only System children. Other ownership
            // values are not checked.
            switch (this.Ownership)
            {
                case Ownership.User:
                    ValidateOwnership(c => c.Ownership != Ownership.User, "The ownership of the entity '{0}' is 'User' but it contains non-user children: {1}");
                    break;
                case Ownership.ApplicationSpecific:
                    ValidateOwnership(c => c.Ownership == Ownership.System, "The ownership of the entity '{0}' is 'ApplicationSpecific' but it contains system children: {1}");
                    break;
                case Ownership.System:
                    ValidateOwnership(c => c.Ownership != Ownership.System, "The ownership of the entity '{0}' is 'System' but it contains non-system children: {1}");
                    break;
            }

            // sync-vaildation
            if (this.SyncBehavior == SyncContent.ModelAndData || this.SyncBehavior == SyncContent.DataOnly || this.SyncBehavior == SyncContent.ModelOnly)
            {
                // Only relations to non-system targets are checked. A message is added when this
                // entity syncs data or model and its target does not, naming data, model or both.
                // Example: this entity ModelAndData with a ModelOnly target gives
                // entityNotDataSynced true, and the message says data.
                foreach (var r in this.Relations)
                {
                    if (r.Target.Ownership != Ownership.System)
                    {
                        var entityNotDataSynced = this.IsDataSynced && !r.Target.IsDataSynced;
                        var entityNotModelSynced = this.IsModelSynced && !r.Target.IsModelSynced;

                        if (entityNotModelSynced || entityNotDataSynced)
                        {
                            var syncToString = "data and model";

                            if (entityNotDataSynced && !entityNotModelSynced)
                            {
                                syncToString = "data";
                            }
                            else if (!entityNotDataSynced && entityNotModelSynced)
                            {
                                syncToString = "model";
                            }

                            messages.Add(
                                new PropertyValidationMessage
                                {
                                    TypeName = this.GetType().Name,
                                    PropertyName = "Relations",
                                    ErrorMessage =
                                        string.Format(
                                            CultureInfo.InvariantCulture,
                                            "Entity '{0}' has a relation '{2}' to the entity '{1}' who's {3} is not synced. This could result in foreign key issues.",
                                            this.Name,
                                            r.Target.Name,
                                            r.Name,
                                            syncToString)
                                });
                        }
                    }
                }
            }

            // cycle check
            var relationCircles = this.FindRelationCircles();
            // The cycle is shown as names joined by arrows, for example A->B->C->A.
            if (relationCircles != null)
            {
                messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "Relations", ErrorMessage = "circular relations: " + string.Join("->", relationCircles) });
            }

            // A value starting with = is an expression: it skips the lookup and is validated as a
            // string expression with the = removed. Any other value must name an entity view whose
            // configuration is a Form.
            if (model != null && !string.IsNullOrEmpty(this.DefaultFormName))
            {
                EntityView defaultForm = null;
                model.EntityViews.TryGetValue(this.DefaultFormName, out defaultForm);
                if (defaultForm == null || !(defaultForm.Configuration is Form))
                {
                    if (!this.DefaultFormName.StartsWith("="))
                    {
                        messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "DefaultFormName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "Entity '{0}' has a default form name that either does not exist, or is no Form.", this.Name) });
                    }
                }

                if (this.DefaultFormName.StartsWith("=")) 
                {
                    ExpressionCompiler.Validate<CompiledExpression<object>, object>(ref messages, "DefaultFormName", this.DefaultFormName.TrimStart('='), this, typeof(string), true);
                }
            }

            // List names have no expression form: each must name an existing view whose
            // configuration is a List.
            if (model != null && !string.IsNullOrEmpty(this.DefaultListName))
            {
                EntityView defaultList = null;
                model.EntityViews.TryGetValue(this.DefaultListName, out defaultList);
                if (defaultList == null || !(defaultList.Configuration is List))
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "DefaultListName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "Entity '{0}' has a default list name that either does not exist, or is no List.", this.Name) });
                }
            }

            if (model != null && !string.IsNullOrEmpty(this.DefaultRelationListName))
            {
                EntityView defaultList = null;
                model.EntityViews.TryGetValue(this.DefaultRelationListName, out defaultList);
                if (defaultList == null || !(defaultList.Configuration is List))
                {
                    messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "DefaultRelationListName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "Entity '{0}' has a default relation list name that either does not exist, or is no List.", this.Name) });
                }
            }

            // Each missing member is listed on its own line with its name and full type name.
            var interfaceProperties = this.GetMissingInterfaceProperties();
            if (interfaceProperties.Any())
            {
                messages.Add(new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name, 
                        PropertyName = "ImplementedInterfaces", 
                        ErrorMessage =
                            string.Format(
                                CultureInfo.InvariantCulture, 
                                "Entity '{0}' does not implement all members (properties/relations) necessary for the implemented interfaces. Missing member(s): \r\n{1}", 
                                this.Name,
                                string.Join(
                                    "\r\n",
                                    interfaceProperties.Select(m => string.Format(CultureInfo.InvariantCulture, "{0} (Type: {1})", m.Name, m.PropertyType.FullName))))
                    });
            }
        }

        private static IEnumerable<string> FindRelationCyclesRecursive(ModelEntityBase currentNode, Stack<string> nodeStack)
        {
            // Depth-first search over relation targets, keeping the names on the current path in
            // nodeStack. It returns the first cycle found as a list of names, or null after all
            // neighbours are explored. Nodes are compared by Name.
            nodeStack.Push(currentNode.Name);

            foreach (var neighbor in currentNode.Relations.Select(t => t.Target))
            {
                // ElementAt(0) on a stack is the most recently pushed name, the current node, so a
                // relation from an entity to itself does not count as a cycle.
                if (nodeStack.ElementAt(0) == neighbor.Name)
                {
                    // ignore self references
                    continue;
                }

                if (nodeStack.Contains(neighbor.Name))
                {
                    // The cycle is built by popping back to the repeated name. Example: with path
                    // A, B, C and C pointing to A, the list becomes [A, C, B, A], which reverses
                    // to [A, B, C, A].
                    var cycleList = new List<string>();
                    cycleList.Add(neighbor.Name);
                    string next;
                    do
                    {
                        next = nodeStack.Pop();
                        cycleList.Add(next);
                    }
                    while (next != neighbor.Name);
                    cycleList.Reverse();
                    return cycleList;
                }

                var cyclicElements = FindRelationCyclesRecursive(neighbor, nodeStack);

                if (cyclicElements != null)
                {
                    return cyclicElements;
                }
            }

            // Popping on the way out leaves the stack as the caller had it. The cycle branch
            // returns without restoring it, since the search ends there.
            nodeStack.Pop();
            return null;
        }

        private static void SetPermissions(EntityObject newObj, Environment environment)
        {
            // set default permissions
            newObj.InitialPermission = PermissionType.Write;
            // The whole object starts with Write. Then each member listed in the object's
            // ContentMap gets a permission from its own enabled permissions, relations first and
            // then properties.
            newObj.Permission = PermissionType.Write;

            if (newObj.ContentMap.ModelElements != null)
            {
                foreach (var relation in newObj.ContentMap.ModelElements.Where(m => m.IsRelation))
                {
                    var rel = relation.ModelElement as RelationBase;

                    SetPermissions(newObj, relation, rel.EnabledPermissions, environment);
                }

                foreach (var member in newObj.ContentMap.ModelElements.Where(m => !m.IsRelation))
                {
                    var rel = member.ModelElement as ModelProperty;

                    SetPermissions(newObj, member, rel.EnabledPermissions, environment);
                }
            }       
        }

        private static void SetPermissions(EntityObject newObj, ModelElementInformation modelElement, IEnumerable<Permission> permissions, Environment environment)
        {
            // first set permissions for all type-wise effective permissions (e.g. Current = ...)
            try
            {
                // With no enabled permissions, both initial and current member permissions are
                // Write. MemberPermissions always ends as Write; only InitialMemberPermissions can
                // differ.
                if (permissions.Any())
                {
                    // now all remaining permissions
                    var evaluatablePermissions = permissions.Where(p => !(((DaldaViaCommonTree)p.CompiledCondition.Ast.Children[0]).IsEvaluatable())).ToList();
                    // The filtered list holds permissions whose condition root is not evaluatable.
                    // If any exist, the initial permission stays Write; PermissionEvaluator runs
                    // only when every condition is evaluatable. Example: a member with two
                    // permissions, one not evaluatable, gets Write.
                    if (evaluatablePermissions != null && evaluatablePermissions.Count > 0)
                    {
                        newObj.InitialMemberPermissions[modelElement.Index] = PermissionType.Write;
                    }
                    else
                    {
                        newObj.InitialMemberPermissions[modelElement.Index] = PermissionEvaluator.GetReadWritePermissions(newObj, environment, permissions.ToList());
                    }

                    newObj.MemberPermissions[modelElement.Index] = PermissionType.Write;
                }
                else
                {
                    newObj.InitialMemberPermissions[modelElement.Index] = PermissionType.Write;
                    newObj.MemberPermissions[modelElement.Index] = PermissionType.Write;
                }
            }
            catch
            {
                // Any failure falls back to Write and logs a warning. A failure while logging is
                // itself logged as an error and not passed on.
                newObj.InitialMemberPermissions[modelElement.Index] = PermissionType.Write;
                newObj.MemberPermissions[modelElement.Index] = PermissionType.Write;

                try
                {
                    Logger.Write(LogLevel.Warning, string.Format("Could not get permission for '{0}'. Please review all permissions for the element.", modelElement.PrefixedName));
                }
                catch (Exception ex) 
                {
                    Logger.Write(LogLevel.Error, "SetPermissions: {0}\r\n{1}", ex.Message, ex.StackTrace);
                }
            }
        }

        private IEnumerable<string> FindRelationCircles()
        {
            // Starts a fresh stack from this entity and returns null when no cycle is reachable.
            var visited = new Stack<string>();

            return FindRelationCyclesRecursive(this, visited);
        }

        private Dictionary<ModelEntityBase, List<Relation>> FindDependentModelEntities(Model model, Func<ModelEntityBase, bool> predicate)
        {
            // Maps each dependent entity to the relations that make it depend on this one. Lists
            // are merged when an entity is reached more than once, for example directly and
            // through another dependent. The predicate is tested on the source entity, so an
            // entity that fails it adds no relations and is not explored further.
            var dependentEntities = new Dictionary<ModelEntityBase, List<Relation>>();
            List<Relation> rels = null;

            foreach (var entity in model.Entities)
            {
                var relations = new List<Relation>();
                foreach (var r in entity.Relations.Where(r => r.Target.ElementGuid == this.ElementGuid && predicate.Invoke(entity)))
                {
                    relations.Add(r);
                }

                if (relations.Count > 0)
                {
                    if (dependentEntities.TryGetValue(entity, out rels))
                    {
                        rels.AddRange(relations);
                    }
                    else
                    {
                        dependentEntities.Add(entity, relations);
                    }

                    // now find all depended entities of this particular entity and merge them into the existing list
                    foreach (var f in entity.FindDependentModelEntities(model, predicate))
                    {
                        // TryGetValue sets rels to null when the key is absent, which leads to the
                        // add branch.
                        dependentEntities.TryGetValue(f.Key, out rels);
                        if (rels != null)
                        {
                            rels.AddRange(f.Value);
                        }
                        else
                        {
                            dependentEntities.Add(f.Key, f.Value);
                        }
                    }
                }
            }

            return dependentEntities;
        }

        private void Member_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Shared by properties, relations, logical relations and validation rules. Any change
            // clears the persisted-properties cache, updates the children and rebuilds ContentMap,
            // which may renumber every member.
            this.persistedProperties = null;
            this.UpdateChildren(e);
            this.RebuildContentMap();
        }

        private void ImplementedInterfaces_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Clearing the generated type makes the next CreateEntityObject build one that matches
            // the new interface set.
            this.entityObjectType = null;
            this.UpdateChildren(e);
        }

        private void Permissions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any change to the permissions of a system element throws unless the entity is one of
            // the four named system entities. The check runs on every kind of change, removals
            // included, and the error is logged before it is thrown.
            if (this.IsSystemElement && this.Name != "SYS_UIModule" && this.Name != "SYS_NavigationSection" && this.Name != "SYS_NavigationCommand" && this.Name != "SYS_AuditTrail")
            {
                string message = "Cannot add permissions to system entities other than sys_uimodule, sys_navigationsection, sys_navigationcommand or sys_audittrail";
                Logger.Write(LogLevel.Error, message);
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, message, new object[0]));
            }

            this.enabledPermissions = null;

            this.UpdateChildren(e);
        }

        private void Trigger_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateChildren(e);
        }

        private void InitializeObject()
        {
            // Creates empty collections and hooks each to its change handler. It runs from every
            // constructor and from OnDeserializing. The AllRelations view wraps these exact
            // relation instances.
            this.ContentMap = new ContentMap();

            this.properties = new ModelCollection<ModelProperty>();
            this.relations = new ModelCollection<Relation>();
            this.logicalRelations = new ModelCollection<LogicalRelation>();
            this.allRelations = new CombinedModelCollectionView<RelationBase, Relation, LogicalRelation>(this.relations, this.logicalRelations);

            this.validationRules = new ModelCollection<ValidationRule>();
            this.implementedInterfaces = new ModelCollection<ModelEntityInterface>();
            this.permissions = new ModelCollection<Permission>();
            this.triggers = new ModelCollection<Trigger>();

            this.expressionCache = new ConcurrentDictionary<string, Func<EntityObject, Environment, IEnumerable<QueryParameter>, object>>();

            this.ImplementedInterfaces.CollectionChanged += this.ImplementedInterfaces_CollectionChanged;

            this.Properties.CollectionChanged += this.Member_CollectionChanged;
            this.Relations.CollectionChanged += this.Member_CollectionChanged;
            this.LogicalRelations.CollectionChanged += this.Member_CollectionChanged;
            this.ValidationRules.CollectionChanged += this.Member_CollectionChanged;
            this.Permissions.CollectionChanged += this.Permissions_CollectionChanged;
            this.Triggers.CollectionChanged += this.Trigger_CollectionChanged;
        }
    }
}
