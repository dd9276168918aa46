/*
 * Holds a data model as a set of owned collections: entities of every ownership, actions, entity
 * views, named set definitions, permissions and cultures. InitializeObject creates these
 * collections and hooks their change handlers, and the default constructor, the deep-copy
 * constructor and OnDeserializing all call it before anything is added. When entities are added,
 * their ownership is pushed down to their members and their sync behavior is set. After loading,
 * EndInit resolves names stored on relations, typed parameters and type conditions into entity
 * references. Change tracking feeds a pending operation queue that Freeze requires to be empty,
 * and helper lookups find elements by GUID, match cultures and order entities by their relation
 * dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Dynamic;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Sync;
using DaldaVia.Data.Security;
using DaldaVia.Common;
using Newtonsoft.Json;
using DaldaVia.Data.DataModel.Triggers;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Dataobject <c>Model</c>.
    /// </summary>
    [DataContract(Name = "Model")]
    [KnownType(typeof(EntityView))]
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class Model : ModelElement, ISupportInitialize
    {
        /// <summary>
        /// Single backing collection for entities of all ownerships; SystemEntities,
        /// ApplicationSpecificEntities and UserEntities are filtered views over it rather than
        /// separate stores.
        /// </summary>
        private ModelCollection<ModelEntityBase> modelEntities;
        private ModelCollection<ModelEntityBase> modelSystemEntities;
        /// <summary>
        /// The field initializers here are replaced by InitializeObject, which every constructor
        /// runs, so the instances created on these lines are never the ones exposed.
        /// </summary>
        private ModelCollection<ModelAction> modelActions = new ModelCollection<ModelAction>();
        private ModelCollection<EntityView> modelEntityViews = new ModelCollection<EntityView>();
        private ModelCollection<NamedSetDefinition> modelNamedSetDefinitions;
        private ModelCollection<Security.Permission> modelPermissions;
        /// <summary>
        /// Cultures is created here and recreated in InitializeObject, so a deserializer that
        /// skips field initializers still gets a collection before any member touches it.
        /// </summary>
        private ModelCollection<Culture> cultures = new ModelCollection<Culture>();
        /// <summary>
        /// Receives operations from EnqueueOperation only while TrackChanges is true; Freeze
        /// refuses to run while it holds anything.
        /// </summary>
        private ModelOperationQueue pendingOperations;
        private Boolean trackChanges;
        private Boolean isFrozen;
        private Boolean isSystemMode;
        /// <summary>
        /// Readonly, so ModelLockObject returns the same instance for the whole lifetime of this
        /// model.
        /// </summary>
        private readonly object modelLockObject = new object();
        /// <summary>
        /// Static, so one value is shared by every Model instance in the process.
        /// </summary>
        public static Boolean SkipEntityMemberNameValidation { get; set; }

        /// <summary>
        /// Gets or sets the Entities in the model
        /// </summary>
        [DataMember]
        [JsonProperty]
        public ModelCollection<ModelEntityBase> Entities
        {
            // There is no setter; contents change only by editing the collection itself, which
            // raises EntitiesCollectionChanged.
            get { return this.modelEntities; }
        }

        /// <summary>
        /// Entities belonging to the core DaldaVia.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ModelEntityBase> SystemEntities
        {
            // The Where is deferred, so each enumeration reflects entities added or removed since
            // the property was read.
            get { return this.modelEntities.Where(e => e.Ownership == Ownership.System); }
        }

        /// <summary>
        /// Entities defined by the implementor.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ModelEntityBase> ApplicationSpecificEntities
        {
            get { return this.modelEntities.Where(e => e.Ownership == Ownership.ApplicationSpecific); }
        }

        /// <summary>
        /// Entities defined by the user.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<ModelEntityBase> UserEntities
        {
            get { return this.modelEntities.Where(e => e.Ownership == Ownership.User); }
        }

        /// <summary>
        /// Gets or sets the Actions in the model
        /// </summary>
        [DataMember]
        [JsonProperty]
        public ModelCollection<ModelAction> Actions
        {
            get { return this.modelActions; }
        }

        /// <summary>
        /// Gets or sets the entity views in the model
        /// </summary>
        [DataMember]
        [JsonIgnore]
        [Obsolete("Use EntityViews instead")]
        public ModelCollection<EntityView> ModelEntityViews
        {
            // Returns the same collection instance as EntityViews, so both properties always show
            // identical contents.
            get { return this.modelEntityViews; }
        }

        /// <summary>
        /// Gets or sets the entity views in the model
        /// </summary>
        public ModelCollection<EntityView> EntityViews
        {
            get { return this.modelEntityViews; }
        }

        /// <summary>
        /// Gets or sets the named set definitions in the model
        /// </summary>
        [JsonProperty]
        public ModelCollection<NamedSetDefinition> NamedSetDefinitions
        {
            get { return this.modelNamedSetDefinitions; }
        }

        /// <summary>
        /// Gets or sets the permissions in the model
        /// </summary>
        [JsonProperty]
        public ModelCollection<Security.Permission> Permissions
        {
            get { return this.modelPermissions; }
        }

        /// <summary>
        /// Gets or sets the cultures in the model
        /// </summary>
        [JsonProperty]
        public ModelCollection<Culture> Cultures
        {
            get { return this.cultures; }
        }

        /// <summary>
        /// Gets if the model is frozen.
        /// </summary>
        [JsonIgnore]
        public Boolean IsFrozen
        {
            get { return this.isFrozen; }
        }

        /// <summary>
        /// Gets or sets if the local model has enabled change tracking.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public Boolean TrackChanges 
        {
            get { return this.trackChanges; }

            internal set
            {
                // Enabling tracking on a frozen model throws, but disabling is allowed in every
                // state.
                if (value && this.IsFrozen)
                {
                    throw new InvalidOperationException("Enabling change tracking on frozen models is not supported.");
                }

                if (this.trackChanges != value)
                {
                    this.trackChanges = value;
                }
            }
        }

        /// <summary>
        /// Gets the local version of the model
        /// </summary>
        [JsonIgnore]
        public Int32 LocalModelVersion { get; internal set; }

        /// <summary>
        /// Gets or sets the operation queue for the model
        /// </summary>
        [DataMember]
        [JsonIgnore]
        internal ModelOperationQueue PendingOperations
        {
            get { return this.pendingOperations; }
            // InitializeObject assigns the backing field directly, so this private setter is not
            // involved there.
            private set { this.pendingOperations = value; }
        }

        /// <summary>
        /// Gets the model lock object
        /// </summary>
        internal Object ModelLockObject
        {
            get { return this.modelLockObject; }
        }

        /// <summary>
        /// Executes the system as super user if turned on.
        /// </summary>
        internal Boolean IsSystemMode
        {
            get { return this.isSystemMode; }
            // InitializeObject resets this flag to false, so every new, copied or deserialized
            // model starts outside system mode.
            set { this.isSystemMode = value; }
        }

        /// <summary>
        /// Gets or sets whether the model is used in sync mode.
        /// </summary>
        internal Boolean IsSyncMode { get; set; }

        /// <summary>
        /// Gets or sets whether CLR properties are generated.
        /// </summary>
        internal Boolean GenerateClrProperties { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Model"/> class.
        /// </summary>
        public Model()
        {
            // Creates the empty collections and hooks their change handlers before the instance is
            // used.
            this.InitializeObject();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Model"/> class.
        /// </summary>
        /// <param name="element">
        /// The element from which the constructor will create a deep copy of the hierarchy of model elements.
        /// </param>
        public Model(Model element)
            : base(element)
        {
            // Runs first so the collections exist and their handlers are attached before copied
            // children are added; copied entities therefore pass through EntitiesCollectionChanged
            // just like new ones.
            this.InitializeObject();

            this.GenerateClrProperties = element.GenerateClrProperties;
            // isFrozen is copied before TrackChanges is set. Because Freeze clears trackChanges, a
            // frozen source always carries false, so the setter's frozen check does not throw
            // here.
            this.isFrozen = element.IsFrozen;
            this.IsSyncMode = element.IsSyncMode;
            this.LocalModelVersion = element.LocalModelVersion;
            this.TrackChanges = element.TrackChanges;

            // All entities are added before any relation is resolved, because a relation may
            // target an entity that appears later in the list.
            this.Entities.AddRange(element.Entities.Select(entity => new ModelEntity(entity as ModelEntity)));
            // Each relation is pointed at the entity with the same TargetName in this model's
            // Entities, so the copy's relations reference the copy's entities.
            foreach (var entityRelation in Entities.SelectMany(e => e.Relations))
            {
                entityRelation.SetTarget(this.Entities[entityRelation.TargetName], false);
            }
            foreach (var entityRelation in Entities.SelectMany(e => e.LogicalRelations))
            {
                entityRelation.Target = this.Entities[entityRelation.TargetName];
                // CorrespondingRelation is resolved by name among the target entity's Relations,
                // and only when a name is set; a logical relation without one keeps its copied
                // state.
                if (entityRelation.CorrespondingRelationName != null)
                {
                    entityRelation.CorrespondingRelation = this.Entities[entityRelation.TargetName].Relations[entityRelation.CorrespondingRelationName];
                }
            }

            foreach (var action in element.Actions)
            {
                this.Actions.Add(new ModelAction(action));
            }

            // Views are rebuilt against this model's entity of the same name; a view with no
            // target entity is copied with a null target.
            foreach (var view in element.EntityViews)
            {
                if(view.TargetEntity == null)
                    this.EntityViews.Add(new EntityView(view, null));
                else
                    this.EntityViews.Add(new EntityView(view, this.Entities[view.TargetEntity.Name]));
            }

            foreach (var namedSetDefinition in element.NamedSetDefinitions)
            {
                this.NamedSetDefinitions.Add(new NamedSetDefinition(namedSetDefinition));
            }

            foreach (var permission in element.Permissions)
            {
                this.Permissions.Add(new Security.Permission(permission));
            }

            // Cultures are copied into a name-keyed dictionary first so that fallback links can
            // point at the copies. ToDictionary throws on duplicate culture names, and a fallback
            // whose name is not among the copied cultures throws KeyNotFoundException.
            var dic = element.Cultures.Select(c => new Culture(c)).ToDictionary(c => c.Name);
            foreach (var culture in dic)
            {
                if (culture.Value.FallbackCulture != null)
                {
                    culture.Value.SetFallbackCulture(dic[culture.Value.FallbackCulture.Name]);
                }
            }

            // Added only after all fallbacks are linked, so CulturesCollectionChanged sees fully
            // wired cultures.
            this.Cultures.AddRange(dic.Values);
        }

        /// <summary>
        /// Accepts a visitor of type <see cref="ModelElementVisitor"/> to traverse all model elements.
        /// </summary>
        /// <param name="visitor">
        /// An instance of this <see cref="ModelElementVisitor"/> that will be accepted.
        /// </param>
        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Gets the defaultCulture for this model.
        /// </summary>
        /// <returns>The default culture or null.</returns>
        public Culture GetDefaultCulture()
        {
            // SingleOrDefault returns null when no culture is marked default and throws
            // InvalidOperationException when more than one is.
            return this.Cultures.SingleOrDefault(c => c.IsDefaultCulture);
        }

        /// <summary>
        /// Gets a specific version of the desired culture or a fallback culture if no exact matches can be obtained.
        /// <remarks>
        /// Drops the suffix if a match on the entire culture string is not found.
        /// </remarks>
        /// </summary>
        /// <param name="desiredCulture">The desired culture.</param>
        /// <returns>The found culture or the default culture should no specific culture be found.</returns>
        public Culture GetDesiredCultureOrDefault(CultureInfo desiredCulture)
        {
            Culture result = null;
            // Tries the full name first. For "de-CH", an exact "de-CH" culture wins; otherwise the
            // neutral parent "de" is tried; if neither exists, the model's default culture is
            // returned, which can be null. desiredCulture must not be null, because its Name is
            // read at once.
            this.Cultures.TryGetValueInReverseOrder(desiredCulture.Name, out result);
            if (result == null)
            {
                CultureInfo parent = desiredCulture.Parent;
                if (parent.Parent != null)
                {
                    this.Cultures.TryGetValueInReverseOrder(parent.Name, out result);
                    if (result == null)
                    {
                        result = this.GetDefaultCulture();
                    }
                }
                else
                {
                    result = this.GetDefaultCulture();
                }
            }
            return result;
        }

        /// <summary>
        /// Determines if the model has any cultures.
        /// </summary>
        /// <returns>True if any culture is specified, otherwise false.</returns>
        public Boolean HasCultures()
        {
            // Guards against a null field as well as an empty collection.
            return this.cultures != null && this.cultures.Any();
        }

        /// <summary>
        /// Sets the default culture and sets all other cultures to NOT be default.
        /// </summary>
        /// <param name="proposedDefaultCulture">The culture to set to default culture.</param>
        public void SetDefaultCulture(Culture proposedDefaultCulture)
        {
            Culture culture = null;
            // Matches by name, so the argument need not be the instance held by the model; only
            // the model's own instance gets the default flag. An unknown name throws
            // ArgumentException.
            this.cultures.TryGetValue(proposedDefaultCulture.Name, out culture);
            if (culture == null)
            {
                throw new ArgumentException("The proposed default culture does not exist in the model.");
            }

            culture.SetIsDefaultCulture(true);
            // Clears the flag on every other culture so that at most one is default, which is what
            // GetDefaultCulture's SingleOrDefault requires.
            foreach (Culture cult in this.Cultures.Where(c => c.ElementGuid != culture.ElementGuid))
            {
                if (cult.ElementGuid != proposedDefaultCulture.ElementGuid)
                {
                    cult.SetIsDefaultCulture(false);
                }
            }
        }

        /// <summary>
        /// Signals the object that initialization is starting.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            // No initialization necessary...
        }

        /// <summary>
        /// Signals the object that initialization is complete.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            // Binds relations
            IEnumerable<Relation> actionRelations =
                this.Actions.Where(a => a.Parameter is PredefinedAnonymousParameter).SelectMany(m =>
                     (m.Parameter as PredefinedAnonymousParameter).ModelEntity.Relations.Where(r => r.TargetName != null));

            // Collects relations with a TargetName from every entity, plus those on entities
            // embedded in PredefinedAnonymousParameter actions; Union drops any relation reached
            // both ways. A null lookup result is treated as an unknown name and throws
            // ArgumentNullException.
            foreach (var relation in this.Entities.SelectMany(d => d.Relations.Where(r => r.TargetName != null)).Union(actionRelations))
            {
                ModelEntityBase target = this.Entities[relation.TargetName];

                if (target == null)
                {
                    throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, "The specified target of the relation {0} is not valid.", relation.Name), "ModelRelation.TargetName");
                }

                relation.Target = target;
                // Clearing TargetName after binding means a later EndInit pass skips relations
                // that are already bound instead of resolving them again.
                relation.TargetName = null;
            }

            // Binds typed paramters
            foreach (TypedParameter parameter in this.Actions.Where(a => a.Parameter is TypedParameter).Select(a => a.Parameter as TypedParameter))
            {
                // Unlike relations, the parameter keeps its ModelEntityName after binding, so each
                // EndInit call looks it up again.
                ModelEntityBase target = this.Entities[parameter.ModelEntityName];

                if (target == null)
                {
                    throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, "The specified target of the parameter {0} is not valid.", parameter.ModelEntityName), "TypedParameter.ModelEntityName");
                }

                parameter.ModelEntity = target;
            }

            // Binds EntityTypeConditions
            IEnumerable<ModelEntityTypeCondition> typeConditions = this.Actions.SelectMany(a => a.Conditions.OfType<ModelEntityTypeCondition>().Where(c => !string.IsNullOrEmpty(c.ModelEntityName)));

            // Conditions with a null or empty ModelEntityName were filtered out above and stay
            // unbound; those with a name that matches no entity throw.
            foreach (ModelEntityTypeCondition condition in typeConditions)
            {
                ModelEntityBase target = this.Entities[condition.ModelEntityName];

                if (target == null)
                {
                    throw new ArgumentNullException(string.Format(CultureInfo.InvariantCulture, "The specified model entity of the condition {0} is not valid.", condition.ModelEntityName), "Condition.ModelEntityName");
                }

                condition.ModelEntity = target;
            }
        }

        /// <summary>
        /// Gets a dynamic object to access the model as a dynamic object.
        /// </summary>
        /// <param name="parameter">
        /// The expression parameter.
        /// </param>
        /// <returns>
        /// A dynamic representation of the MetaModel.
        /// </returns>
        public override System.Dynamic.DynamicMetaObject GetMetaObject(Expression parameter)
        {
            // Dynamic member access on the model is routed through ModelMetaObject, which also
            // reports the member names available.
            return new ModelMetaObject(this, parameter);
        }

        /// <summary>
        /// Gets a member value from the meta model
        /// </summary>
        /// <param name="name">Name of the member</param>
        /// <returns>The member value</returns>
        public override object GetMember(string name)
        {
            // Entity names are checked first, so an entity whose name matches one of the culture
            // method names below hides that method from dynamic callers.
            if (this.Entities.Contains(name))
            {
                return this.Entities[name];
            }

            //default culture
            if (name == "SetDefaultCulture")
            {
                // Returns a delegate bound to this model, so a dynamic caller can invoke it like a
                // method.
                return new Action<Culture>(culture => { SetDefaultCulture(culture); });
            }

            if (name == "GetDefaultCulture")
            {
                return new Func<Culture>(() => GetDefaultCulture());
            }

            return base.GetMember(name);
        }

        /// <summary>
        /// Freezes the model so that it is readonly.
        /// </summary>
        public void Freeze()
        {
            // A second call on a model that is already frozen does nothing, even if operations
            // have been queued since.
            if (!this.IsFrozen)
            {
                // The operation queue must be empty before freezing; otherwise this throws and the
                // model stays unfrozen.
                if (this.PendingOperations.PendingOperations.Count > 0)
                {
                    throw new InvalidOperationException("Cannot freeze object that has pending operations.");
                }

                this.isFrozen = true;
                // Written through the field; once frozen, the TrackChanges setter refuses to turn
                // tracking back on.
                this.trackChanges = false;
            }
        }

        #region serialization support

        /// <summary>
        /// A method to be called when the model is being deserialized.
        /// </summary>
        /// <param name="context">
        /// The streaming context
        /// </param>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer creates the object without running constructors or field
            // initializers, so this call supplies the collections and handlers before members are
            // filled in.
            this.InitializeObject();
        }

        #endregion serialization support

        /// <summary>
        /// Searches in a fixed order: entities first, then each entity's properties, property
        /// permissions, relations, validation rules, triggers, interfaces and entity permissions,
        /// and then the actions, action permissions, view permissions, views, named sets, cultures
        /// and model permissions. Within any one group, a match counts only if exactly one element
        /// has the GUID, so duplicates in a group are passed over and the search continues. Returns
        /// null when nothing matches.
        /// </summary>
        public ModelElement GetModelElementByUuid(Guid guid)
        {
            var matchingEntities = this.Entities.Where(e => e.ElementGuid == guid);
            if (matchingEntities.Count() == 1)
            {
                return matchingEntities.First();
            }

            // Member groups are checked entity by entity, so the first entity with a unique match
            // in any of its groups decides the result.
            foreach (var element in this.Entities)
            {
                var matchingProperties = element.Properties.Where(e => e.ElementGuid == guid);
                if (matchingProperties.Count() == 1)
                {
                    return matchingProperties.First();
                }

                var matchingPropertyPermissions = element.Properties.SelectMany(p => p.Permissions).Where(p => p.ElementGuid == guid);
                if (matchingPropertyPermissions.Count() == 1)
                {
                    return matchingPropertyPermissions.First();
                }

                var matchingRelations = element.AllRelations.Where(e => e.ElementGuid == guid);
                if (matchingRelations.Count() == 1)
                {
                    return matchingRelations.First();
                }
                
                var matchingValidationRules = element.ValidationRules.Where(e => e.ElementGuid == guid);
                if (matchingValidationRules.Count() == 1)
                {
                    return matchingValidationRules.First();
                }

                var matchingTriggers = element.Triggers.Where(e => e.ElementGuid == guid);
                if (matchingTriggers.Count() == 1)
                {
                    return matchingTriggers.First();
                }

                var matchingInterfaces = element.ImplementedInterfaces.Where(e => e.ElementGuid == guid);
                if (matchingInterfaces.Count() == 1)
                {
                    return matchingInterfaces.First();
                }

                var matchingEntityPermissions = element.Permissions.Where(p => p.ElementGuid == guid);
                if (matchingEntityPermissions.Count() == 1)
                {
                    return matchingEntityPermissions.First();
                }
            }

            var matchingActions = this.Actions.Where(e => e.ElementGuid == guid);
            if (matchingActions.Count() == 1)
            {
                return matchingActions.First();
            }

            var matchingActionPermissions = this.Actions.SelectMany(p => p.Permissions).Where(p => p.ElementGuid == guid);
            if (matchingActionPermissions.Count() == 1)
            {
                return matchingActionPermissions.First();
            }

            var matchingViewPermissions = EntityViews.SelectMany(v => v.Permissions).Where(p => p.ElementGuid == guid);
            if (matchingViewPermissions.Count() == 1)
            {
                return matchingViewPermissions.First();
            }

            var matchingViews = EntityViews.Where(e => e.ElementGuid == guid);
            if (matchingViews.Count() == 1)
            {
                return matchingViews.First();
            }
          
            var matchingNamedSets = NamedSetDefinitions.Where(e => e.ElementGuid == guid);
            if (matchingNamedSets.Count() == 1)
            {
                return matchingNamedSets.First();
            }

            var matchingCultures = Cultures.Where(e => e.ElementGuid == guid);
            if (matchingCultures.Count() == 1)
            {
                return matchingCultures.First();
            }

            var matchingModelPermissions = Permissions.Where(p => p.ElementGuid == guid);
            if (matchingModelPermissions.Count() == 1)
            {
                return matchingModelPermissions.First();
            }

            return null;
        }

        /// <summary>
        /// Returns the argument itself when it is a Model, otherwise the nearest Model ancestor,
        /// and null for a null argument.
        /// </summary>
        internal static Model GetModel(ModelElement modelElement)
        {
            if (modelElement is Model)
            {
                return modelElement as Model;
            }
            else if (modelElement != null)
            {
                return modelElement.FindAncestor<Model>();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Orders entities so that each one follows the targets of its relations. Each pass adds
        /// every entity not yet placed whose relations, counting only targets inside the filtered
        /// set and ignoring relations to itself, all point at entities already placed. Passes
        /// repeat until one adds nothing. If A relates to B and B has no relations, the first pass
        /// adds B, the second adds A, and the third stops with [B, A]. Entities whose relations
        /// form a cycle across two or more entities never qualify and are left out. Relation
        /// targets must already be bound, because r.Target is read.
        /// </summary>
        internal static List<ModelEntityBase> GetModelEntitiesInOrder(IEnumerable<ModelEntityBase> modelEntities, Func<ModelEntityBase, Boolean> modelEntityFilter)
        {
            modelEntities = modelEntities.Where(m => modelEntityFilter(m));
            // The count only sizes the list; the filter is deferred, so modelEntityFilter runs
            // again on every later enumeration.
            List<ModelEntityBase> result = new List<ModelEntityBase>(modelEntities.Count());

            Boolean madeProgress;
            do
            {
                madeProgress = false;

                foreach (var entity in modelEntities.Where(e => result.Count(me => me.ElementGuid == e.ElementGuid) == 0))
                {
                    // Membership in the filtered set is tested by ElementGuid, but the
                    // already-placed check compares the target by reference.
                    if (entity.Relations.Where(r => modelEntities.Count(me => me.ElementGuid == r.Target.ElementGuid) > 0 && r.Target.ElementGuid != entity.ElementGuid && result.Count(me => me == r.Target) == 0).Count() == 0)
                    {
                        result.Add(entity);
                        madeProgress = true;
                    }
                }
            } while (madeProgress);

            return result;
        }

        /// <summary>
        /// Resolves the type to its SYS_ system entity; if that entity is absent and the lookup
        /// yields null, reading ElementGuid throws.
        /// </summary>
        internal Guid GetElementUuidForModelElementType(Type modelElementType)
        {
            return this.GetElementForModelElementType(modelElementType).ElementGuid;
        }

        internal ModelElement GetElementForModelElementUuid(Guid elementUuid)
        {
            // Each fixed GUID identifies one model element type and is mapped to that type's
            // system entity through GetElementForModelElementType. The Guid constructor parses hex
            // case-insensitively, so the mixed-case literals below compare normally. An
            // unrecognized GUID is logged and raises ArgumentException.
            if (elementUuid.CompareTo(new Guid("80a4ad0e-5ff8-46c5-8680-563a4c2f3894")) == 0)
            {
                return this.GetElementForModelElementType(typeof(ModelEntity));
            }
            else if (elementUuid.CompareTo(new Guid("83f49144-7ddf-4efb-9eef-7f4ecaf18ee8")) == 0)
            {
                return this.GetElementForModelElementType(typeof(ModelProperty));
            }
            else if (elementUuid.CompareTo(new Guid("76621f91-15fb-4da6-be1a-7eb566bf9bcc")) == 0)
            {
                return this.GetElementForModelElementType(typeof(Relation));
            }
            else if (elementUuid.CompareTo(new Guid("a9f5ce7b-60c9-4deb-ad0b-33c2becc042b")) == 0)
            {
                return this.GetElementForModelElementType(typeof(ValidationRule));
            }
            else if (elementUuid.CompareTo(new Guid("ea9af0e0-afdd-401f-9b42-294ce28cfe49")) == 0)
            {
                return this.GetElementForModelElementType(typeof(ModelEntityInterface));
            }
            else if (elementUuid.CompareTo(new Guid("c85c6805-fb84-4dce-a697-8a780e61392c")) == 0)
            {
                return this.GetElementForModelElementType(typeof(ModelAction));
            }
            else if (elementUuid.CompareTo(new Guid("7fca5e64-0fd5-4f05-92c4-a783192cf356")) == 0)
            {
                return this.GetElementForModelElementType(typeof(EntityView));
            }
            else if (elementUuid.CompareTo(new Guid("6E590EA0-5EC7-49db-83EF-2AA22CA8E377")) == 0)
            {
                return this.GetElementForModelElementType(typeof(Security.Permission));
            }
            else if (elementUuid.CompareTo(new Guid("B3977B6D-85AC-4AA8-983F-92C3C31B2660")) == 0)
            {
                return this.GetElementForModelElementType(typeof(NamedSetDefinition));
            }
            else if (elementUuid.CompareTo(new Guid("3C447BF4-4DA9-491D-A027-278F7380DE6B")) == 0)
            {
                return this.GetElementForModelElementType(typeof(Trigger));
            }
            else if (elementUuid.CompareTo(new Guid("A9A12C2B-EE27-44C3-8D38-7EA43F088455")) == 0)
            {
                return this.GetElementForModelElementType(typeof(Culture));
            }
            else
            {
                string errorMessage = string.Format(CultureInfo.InvariantCulture, "{0} is not a known model element type", elementUuid.ToString());
                DaldaVia.Common.Logger.Write(LogLevel.Error, errorMessage);
                throw new ArgumentException(errorMessage);
            }
        }

        internal ModelElement GetElementForModelElementType(Type modelElementType)
        {
            // IsAssignableFrom makes subclasses map too, and the first matching branch wins, so
            // the order of these checks decides the result for a type that derives from more than
            // one listed base.
            if (typeof(ModelEntity).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_Entity"];
            }
            else if (typeof(ModelProperty).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_Property"];
            }
            else if (typeof(RelationBase).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_Relation"];
            }
            else if (typeof(ValidationRule).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_ValidationRule"];
            }
            else if (typeof(ModelEntityInterface).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_ModelEntityInterface"];
            }
            else if (typeof(ModelAction).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_ModelAction"];
            }
            else if (typeof(EntityView).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_EntityView"];
            }
            else if (typeof(Security.Permission).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_Permission"];
            }
            else if (typeof(NamedSetDefinition).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_NamedSetDefinition"];
            }
            else if (typeof(Trigger).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_Trigger"];
            }
            else if (typeof(Culture).IsAssignableFrom(modelElementType))
            {
                return this.Entities["SYS_Culture"];
            }
            else
            {
                // Types outside the list are logged at error level and rejected with
                // ArgumentException rather than returning null.
                string errorMessage = string.Format(CultureInfo.InvariantCulture, "{0} is not a known model element type", modelElementType.FullName);

                Logger.Write(LogLevel.Error, errorMessage);
                throw new ArgumentException(errorMessage);
            }
        }

        /// <summary>
        /// Gets all entities in the model in an ordered fashion that guarantees that entities appear after all targets of relations have been met.
        /// </summary>
        /// <param name="modelEntityFilter">A filter for the model entities</param>
        /// <returns>Entities as a list, in the proper order</returns>
        internal List<ModelEntityBase> GetModelEntitiesInOrder(Func<ModelEntityBase, Boolean> modelEntityFilter)
        {
            return Model.GetModelEntitiesInOrder(this.Entities, modelEntityFilter);
        }

        /// <summary>
        /// Gets all entities in the model in an ordered fashion that guarantees that entities appear after all targets of relations have been met.
        /// </summary>
        /// <returns>Entities as a list, in the proper order</returns>
        internal List<ModelEntityBase> GetModelEntitiesInOrder()
        {
            // The filter accepts every entity, so all entities are ordered.
            return Model.GetModelEntitiesInOrder(this.Entities, _ => true);
        }

        /// <summary>
        /// Adds an operation to the operation queue
        /// </summary>
        /// <param name="op">The operation to be added</param>
        internal void EnqueueOperation(Operation op)
        {
            // Operations are dropped silently while tracking is off, so nothing is queued for a
            // model that is untracked or frozen.
            if (this.TrackChanges)
            {
                this.PendingOperations.EnqueueOperation(op);
            }
        }

        /// <summary>
        /// Creates create operations for the model
        /// </summary>
        internal void EnqueueModelCreateOperations()
        {
            // Queues every entity together with its properties, property permissions, interfaces,
            // validation rules and entity permissions before any relation is queued. Each call
            // goes through EnqueueOperation, so nothing is queued unless TrackChanges is true.
            foreach (var entity in this.Entities)
            {
                EnqueueOperation(new CreateOperation(entity));
                foreach (var prop in entity.Properties)
                {
                    EnqueueOperation(new CreateOperation(prop));
                    foreach (var permission in prop.Permissions)
                    {
                        EnqueueOperation(new CreateOperation(permission));
                    }
                }
                foreach (var impl in entity.ImplementedInterfaces)
                {
                    EnqueueOperation(new CreateOperation(impl));
                }
                foreach (var val in entity.ValidationRules)
                {
                    EnqueueOperation(new CreateOperation(val));
                }
                foreach (var permission in entity.Permissions)
                {
                    EnqueueOperation(new CreateOperation(permission));
                }
            }

            // Relations and logical relations go in a second pass, so the create operations for
            // both ends of every relation are already queued ahead of them.
            foreach (var entity in this.Entities)
            {
                foreach (var relation in entity.Relations)
                {
                    EnqueueOperation(new CreateOperation(relation));
                }
                foreach (var relation in entity.LogicalRelations)
                {
                    EnqueueOperation(new CreateOperation(relation));
                }
            }

            // Actions with their permissions, and then named set definitions, are queued after all
            // entity structure.
            foreach (var action in this.Actions)
            {
                EnqueueOperation(new CreateOperation(action));
                foreach (var permission in action.Permissions)
                {
                    EnqueueOperation(new CreateOperation(permission));
                }
            }

            foreach (var namedSetDefinition in NamedSetDefinitions)
            {
                EnqueueOperation(new CreateOperation(namedSetDefinition));
            }
        }

        protected internal override void Attach(ModelElement newParent)
        {
            // A model is always the root of the element tree, so attaching it to a parent always
            // throws.
            throw new InvalidOperationException("A model cannot be attached to a parent model element.");
        }

        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, Boolean validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            // Reports only when there are two or more cultures and none is default; a single
            // culture without the default flag passes. With several cultures flagged default,
            // GetDefaultCulture throws here instead of adding a message.
            if (this.Cultures != null && this.Cultures.Count() > 1 && GetDefaultCulture() == null)
            {
                messages.Add(
                    new PropertyValidationMessage()
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Cultures",
                        ErrorMessage =
                            string.Format(CultureInfo.InvariantCulture, "You have defined more than on cultures but no of them is marked as default culture.")
                    });
            }
        }

        /// <summary>
        /// Runs whenever the entity collection changes. Only Add actions get the ownership and sync
        /// handling below; every change, whatever its action, reaches UpdateChildren.
        /// </summary>
        private void EntitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Overwrites the ownership of every member with the entity's own ownership, replacing
            // any value set on the member.
            Action<ModelEntityBase> ownEntities = item =>
                {
                    item.Properties.ToList().ForEach(p => p.Ownership = item.Ownership);
                    item.Relations.ToList().ForEach(r => r.Ownership = item.Ownership);
                    item.ImplementedInterfaces.ToList().ForEach(i => i.Ownership = item.Ownership);
                    item.ValidationRules.ToList().ForEach(v => v.Ownership = item.Ownership);
                    item.Permissions.ToList().ForEach(p => p.Ownership = item.Ownership);
                    item.Triggers.ToList().ForEach(t => t.Ownership = item.Ownership);
                };

            // Fills in ownership only on members still marked None, so members given an explicit
            // ownership keep it.
            Action<ModelEntityBase> inheritOwnershipForAllMembersWithoutOwnership = item =>
                {
                    item.Properties.Where(x => x.Ownership == Ownership.None).ToList().ForEach(p => p.Ownership = item.Ownership);
                    item.Relations.Where(x => x.Ownership == Ownership.None).ToList().ForEach(r => r.Ownership = item.Ownership);
                    item.ImplementedInterfaces.Where(x => x.Ownership == Ownership.None).ToList().ForEach(i => i.Ownership = item.Ownership);
                    item.ValidationRules.Where(x => x.Ownership == Ownership.None).ToList().ForEach(v => v.Ownership = item.Ownership);
                    item.Permissions.Where(x => x.Ownership == Ownership.None).ToList().ForEach(p => p.Ownership = item.Ownership);
                    item.Triggers.Where(x => x.Ownership == Ownership.None).ToList().ForEach(t => t.Ownership = item.Ownership);
                };

            Action<ModelEntityBase, SyncContent> setModelEntitySyncBehavior = (item, syncContent) =>
                {
                    // Changes SyncBehavior only for an entity with no versions yet (both
                    // CreationVersion and LastUpdateVersion are 0) whose behavior is still None;
                    // an explicit or versioned setting is left as is.
                    if (item.CreationVersion == 0 && item.LastUpdateVersion == 0 && item.SyncBehavior == SyncContent.None)
                    {
                        item.SyncBehavior = syncContent;
                    }
                };

            // set entity ownership (bottom up: entity, entity members) to make sure that entity members are generated during SQL creation
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                foreach (var entity in e.NewItems.Cast<ModelEntityBase>())
                {
                    // System entities force their ownership onto members with no sync change.
                    // Application-specific entities get ModelAndData sync and fill only unowned
                    // members. User entities get ModelAndData sync and force ownership onto all
                    // members.
                    switch (entity.Ownership)
                    {
                        case Ownership.System:
                            ownEntities(entity);
                            break;
                        case Ownership.ApplicationSpecific:
                            setModelEntitySyncBehavior(entity, SyncContent.ModelAndData);
                            inheritOwnershipForAllMembersWithoutOwnership(entity);
                            break;
                        case Ownership.User:
                            setModelEntitySyncBehavior(entity, SyncContent.ModelAndData);
                            ownEntities(entity);
                            break;
                        default:
                            setModelEntitySyncBehavior(entity, SyncContent.None);
                            break;
                    }
                }
            }

            //Updates the parent references
            this.UpdateChildren(e);
        }

        private void ActionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Actions, views, named sets, permissions and cultures get no extra processing; their
            // handlers only pass the change on to UpdateChildren.
            this.UpdateChildren(e);
        }
        private void ModelEntityViewCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateChildren(e);
        }
        private void NamedSetDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateChildren(e);
        }
        private void PermissionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateChildren(e);
        }
        private void CulturesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateChildren(e);
        }

        /// <summary>
        /// Initializes the model
        /// </summary>
        private void InitializeObject()
        {
            // Replaces every collection, so anything held before this call is discarded. isFrozen
            // and LocalModelVersion are not touched here, which is why the copy constructor sets
            // them afterwards.
            this.pendingOperations = new ModelOperationQueue();
            this.modelEntities = new ModelCollection<ModelEntityBase>();
            this.modelSystemEntities = new ModelCollection<ModelEntityBase>();
            this.modelActions = new ModelCollection<ModelAction>();
            this.modelEntityViews = new ModelCollection<EntityView>();
            this.modelNamedSetDefinitions = new ModelCollection<NamedSetDefinition>();
            this.modelPermissions = new ModelCollection<Security.Permission>();
            this.cultures = new ModelCollection<Culture>();
            this.trackChanges = false;
            this.isSystemMode = false;
            this.IsSyncMode = false;
            // CLR property generation is on by default for every new, copied or deserialized
            // model.
            this.GenerateClrProperties = true;
            // Handlers are attached to the newly created collections, so calling this method again
            // subscribes fresh instances rather than adding duplicate handlers to the old ones.
            this.Entities.CollectionChanged += EntitiesCollectionChanged;
            this.Actions.CollectionChanged += ActionsCollectionChanged;
            this.modelEntityViews.CollectionChanged += ModelEntityViewCollectionChanged;
            this.modelNamedSetDefinitions.CollectionChanged += NamedSetDefinitionsCollectionChanged;
            this.modelPermissions.CollectionChanged += PermissionsCollectionChanged;
            this.cultures.CollectionChanged += CulturesCollectionChanged;
        }

        /// <summary>
        /// Represents a model and makes it available as a dynamic object.
        /// </summary>
        private class ModelMetaObject : DynamicObject.DynamicMetaObject
        {
            /// <summary>
            /// Keeps a typed reference to the model so that member-name listing can read its
            /// entities.
            /// </summary>
            public ModelMetaObject(Model model, Expression parameter)
                : base(model, parameter)
            {
                this.Model = model;
            }

            private Model Model { get; set; }

            public override IEnumerable<string> GetDynamicMemberNames()
            {
                // Lists the model's public CLR property names, plus every entity's Name and
                // NonPrefixedName; Union removes duplicates, so a name that appears in more than
                // one source is listed once.
                return this.Model.GetType()
                    .GetProperties()
                    .Select(p => p.Name)
                    .Union(this.Model.Entities.Select(e => e.Name))
                    .Union(this.Model.Entities.Select(e => e.NonPrefixedName))
                    .ToArray();
            }
        }
    }
}
