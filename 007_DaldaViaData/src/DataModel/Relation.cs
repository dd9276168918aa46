namespace DaldaVia.Data.DataModel
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;
  using System.Linq;
  using System.Runtime.Serialization;

  using Newtonsoft.Json;

  using DaldaVia.Common;
  using DaldaVia.Data.QueryLanguage;
  using DaldaVia.Data.Security;
  using Environment = DaldaVia.Data.Environment;

  /// <summary>
  /// Represents a relation between two entity object types, e.g., one-to-one, one-to-many or many-to-many.
  /// </summary>
  [DataContract]
  [JsonObject(MemberSerialization.OptIn)]
  public class Relation : RelationBase
  {
    /// <summary>
    /// Backreference name
    /// </summary>
    private string backReferenceName;

    /// <summary>
    /// Backreference friendlyname
    /// </summary>
    private string backReferenceInvariantFriendlyName;

    /// <summary>
    /// Target of the relationship
    /// </summary>
    private ModelEntityBase target;

    /// <summary>
    /// Function returning the default value.
    /// </summary>
    /// <remarks>
    /// This property is to be accessed via the <see cref="DefaultValueFunction" /> property.
    /// </remarks>
    [JsonIgnore]
    private Func<EntityObject, Environment, IEnumerable<QueryParameter>, object> defaultValueFunction;

    /// <summary>
    /// Function evaluating the default value.
    /// </summary>
    /// <remarks>
    /// This property is to be accessed via the <see cref="EvaluateDefaultValueFunction" /> property.
    /// </remarks>
    [JsonIgnore]
    private Func<EntityObject, bool> evaluateDefaultValueFunction;

    /// <summary>
    /// Default value expression
    /// </summary>
    [DataMember(EmitDefaultValue = true)]
    [JsonIgnore]
    private string defaultValueExpression;

    /// <summary>
    /// Evaluate default value expression
    /// </summary>
    [DataMember(EmitDefaultValue = true)]
    [JsonIgnore]
    private string evaluateDefaultValueExpression;

    /// <summary>
    /// Compiled default value expression
    /// </summary>
    /// <remarks>
    /// This field is to be accessed via the <see cref="CompiledDefaultValue" /> property.
    /// </remarks>
    [JsonIgnore]
    private CompiledEnvironmentExpression<object> compiledDefaultValue;

    /// <summary>
    /// Compiled expression for re-evaluating default value
    /// </summary>
    /// <remarks>
    /// This field is to be accessed via the <see cref="CompiledEvaluateDefaultValue" /> property.
    /// </remarks>
    [JsonIgnore]
    private CompiledExpression<bool> compiledEvaluateDefaultValue;

    /// <summary>
    /// StorageColumns for relation
    /// </summary>
    [JsonIgnore]
    private Collection<StorageColumn> storageColumns;

    /// <summary>
    /// On Delete Action
    /// </summary>
    private OnDeleteAction onDeleteAction;

    /// <summary>
    /// Is Nullable
    /// </summary>
    [JsonIgnore]
    private bool isNullable = true;

    /// <summary>
    /// Default constructor
    /// </summary>
    public Relation()
    {
      // InitializeObject subscribes the duplicate-backreference check to PropertyChanged, so every
      // constructor and deserialization path must call it, or the check does not run at all.
      this.InitializeObject();
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <remarks>
    /// This is a deep copy of a related content
    /// </remarks>
    /// <param name="element">
    /// Source relation
    /// </param>
    public Relation(Relation element) : base(element)
    {
      // Runs before any property is copied, so the assignments below already raise PropertyChanged
      // through the duplicate-backreference handler.
      this.InitializeObject();
      // Storage columns are shared with the source, not cloned; the list starts empty so the lazy
      // getter on this instance does not build a column of its own first.
      this.storageColumns = new Collection<StorageColumn>();
      foreach (StorageColumn storageColumn in element.StorageColumns)
      {
        StorageColumns.Add(storageColumn);
      }

      foreach (Permission permission in element.Permissions)
      {
        // Permissions get fresh copies, so editing one relation's permissions never changes the
        // other's.
        Permissions.Add(new Permission(permission));
      }

      // Assigning through the setters clears any compiled expressions, so the copy compiles its
      // own delegates on first use.
      this.DefaultValueExpression = element.DefaultValueExpression;
      this.EvaluateDefaultValueExpression = element.EvaluateDefaultValueExpression;
      this.BackReferenceInvariantFriendlyName = element.BackReferenceInvariantFriendlyName;
      this.BackReferenceName = element.BackReferenceName;
      this.IsNullable = element.IsNullable;
      // Written to the field, so copying raises no OnDeleteAction change notification.
      onDeleteAction = element.onDeleteAction;
    }

    /// <summary>
    /// Constructor using an enumerable dictionary
    /// </summary>
    /// <param name="properties">
    /// Constructor properties.
    /// </param>
    public Relation(IEnumerable<KeyValuePair<object, object>> properties)
      : base(properties)
    {
      this.InitializeObject();
    }

    /// <summary>
    /// Gets or sets the target entity object type for the relation.
    /// </summary>
    /// <value>
    /// The target entity object type.
    /// </value>
    public override ModelEntityBase Target
    {
      get
      {
        return this.target;
      }

      set
      {
        // Always notifies listeners; SetTarget also drops the cached storage columns so they are
        // rebuilt for the new target.
        SetTarget(value, true);
      }
    }

    /// <summary>
    /// Gets the columns needed to store this JRelation, usually one column in the EntityObject table, but could be zero for backreferences.
    /// </summary>
    /// <value>
    /// StorageColumns for relation.
    /// </value>
    [JsonIgnore]
    public virtual Collection<StorageColumn> StorageColumns
    {
      get
      {
        // actually multi-threading locks are not needed here, because the EF metamodel is single-threaded.
        // If it is concurrently accessed, storageColumns will be set multiple times
        // (multiple calls to .Add), but is always the same result Collection<StorageColumn>, so no synchronization
        // is needed for the correct contents.
        // We do perform a lock, mainly to be compatible with possible future changes (disable synchronization/multi-threading), though.
        // Also, the lock is not performed the first usage when is null, we always enter the lock if needed
        // to avoid the lock's performance penalty when already set.
        if (this.storageColumns == null)
        {
          // Double-checked locking: the outer null test skips the lock once the list exists, and
          // the inner test stops a second thread from building it again after waiting.
          lock (this)
          {
            if (this.storageColumns == null)
            {
              var relationColumns = new Collection<StorageColumn>();

              // Exactly one Guid column named "Relation_" plus the relation name, e.g.
              // "Relation_Project" for a relation named Project, holding the key of the target
              // row.
              var relationColumn = new StorageColumn("Relation_" + this.Name, typeof(Guid), this.Ownership, this.Target, false);
              relationColumn.EntityObjectProperties.Add(this.Name);
              relationColumns.Add(relationColumn);

              // Published only after it is fully filled, so a thread that skips the lock never
              // sees a half-built list.
              this.storageColumns = relationColumns;
            }
          }
        }

        return this.storageColumns;
      }
    }

    /// <summary>
    /// Gets or sets the BackReferenceName for the relation.
    /// </summary>
    /// <value>
    /// Backreferencename
    /// </value>
    [DataMember]
    public string BackReferenceName
    {
      get
      {
        // Never returns null, so comparisons and identifier validation can treat an unset name as
        // empty.
        return this.backReferenceName ?? string.Empty;
      }

      set
      {
        if (this.backReferenceName != value)
        {
          this.backReferenceName = value;
          this.OnPropertyChanged("BackReferenceName");
        }
      }
    }

    /// <summary>
    /// Gets or sets the backReferenceinvariantFriendlyName for the relation.
    /// </summary>
    /// <value>
    /// Backreferencename
    /// </value>
    [DataMember]
    public string BackReferenceInvariantFriendlyName
    {
      get
      {
        return this.backReferenceInvariantFriendlyName;
      }

      set
      {
        if (this.backReferenceInvariantFriendlyName != value)
        {
          this.backReferenceInvariantFriendlyName = value;
          this.OnPropertyChanged("BackReferenceInvariantFriendlyName");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the value of this model element may be persisted with <c>null</c>.
    /// </summary>
    /// <value>
    /// <c>True</c> if the value may be null, <c>false</c> otherwise.
    /// </value>
    [JsonProperty]
    public override bool IsNullable
    {
      get { return this.isNullable; }
      set
      {
        // Unlike the other setters this notifies even when the value does not change.
        this.isNullable = value;
        this.OnPropertyChanged("IsNullable");
      }
    }

    /// <summary>
    /// Gets or sets the default value expression. 
    /// </summary>
    /// <value>
    /// The expression used to determine the default value.
    /// </value>
    [JsonProperty]
    public string DefaultValueExpression
    {
      get
      {
        return this.defaultValueExpression;
      }

      set
      {
        if (this.defaultValueExpression != value)
        {
          this.defaultValueExpression = value;

          // Both cached forms are cleared together; the getters recompile when either is null, so
          // a stale delegate can never outlive its expression.
          this.compiledDefaultValue = null;
          this.defaultValueFunction = null;

          this.OnPropertyChanged("DefaultValueExpression");
        }
      }
    }

    /// <summary>
    /// Gets or sets the evaluate default value expression. 
    /// </summary>
    /// <value>
    /// The expression used to re-evaluate the default value.
    /// </value>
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

          // Same pairing as the default value expression: compiled expression and delegate are
          // reset together.
          this.compiledEvaluateDefaultValue = null;
          this.evaluateDefaultValueFunction = null;

          this.OnPropertyChanged("EvaluateDefaultValueExpression");
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether this element has a default value expression.
    /// </summary>
    /// <value>
    ///   <c>true</c> if it the element has a default value expression; otherwise, <c>false</c>.
    /// </value>
    [JsonIgnore]
    public bool HasDefaultValueExpression
    {
      get { return !string.IsNullOrEmpty(this.DefaultValueExpression); }
    }

    /// <summary>
    /// Gets the function delegate returning the default value.
    /// </summary>
    /// <value>
    /// The function to determine the default value for an instance of this relation.
    /// </value>
    [JsonIgnore]
    public Func<EntityObject, Environment, IEnumerable<QueryParameter>, object> DefaultValueFunction
    {
      get
      {
        // Compiles lazily and caches; the compiled object is kept as well because its member
        // accesses are read in IsValueAffectedByPropertyChange.
        if (this.compiledDefaultValue == null || this.defaultValueFunction == null)
        {
          this.compiledDefaultValue = ExpressionCompiler.CompileEnvironmentExpression<object>(this.defaultValueExpression, this, true, null, null);
          this.defaultValueFunction = this.compiledDefaultValue.Function;
        }

        return this.defaultValueFunction;
      }
    }

    /// <summary>
    /// Gets the function delegate evaluating the default value.
    /// </summary>
    /// <value>
    /// The function to re-determine the default value for an instance of this relation.
    /// </value>
    [JsonIgnore]
    public Func<EntityObject, bool> EvaluateDefaultValueFunction
    {
      get
      {
        if (this.compiledEvaluateDefaultValue == null || this.evaluateDefaultValueFunction == null)
        {
          this.compiledEvaluateDefaultValue = ExpressionCompiler.CompileExpression<bool>(this.evaluateDefaultValueExpression, this, true, null);
          this.evaluateDefaultValueFunction = this.compiledEvaluateDefaultValue.Function;
        }

        return this.evaluateDefaultValueFunction;
      }
    }

    /// <summary>
    /// Gets the value indicating whether to (re-)evaluate the default value.
    /// </summary>
    [JsonIgnore]
    public bool EvaluateDefaultValue
    {
      get
      {
        // An empty expression means always re-evaluate; otherwise it is called with a null entity,
        // so it has to work without reading entity members.
        return string.IsNullOrEmpty(this.evaluateDefaultValueExpression) || this.EvaluateDefaultValueFunction(null);
      }
    }

    /// <summary>
    /// Gets or sets the on delete action that is executed when the related object is deleted.
    /// </summary>
    /// <value>
    /// The on delete action.
    /// </value>
    public OnDeleteAction OnDeleteAction
    {
      get
      {
        return this.onDeleteAction;
      }

      set
      {
        this.onDeleteAction = value;
        this.OnPropertyChanged("OnDeleteAction");
      }
    }

    /// <summary>
    /// Gets the compiled default value expression.
    /// </summary>
    /// <value>
    /// The compiled default value expression.
    /// </value>
    [JsonIgnore]
    internal CompiledEnvironmentExpression<object> CompiledDefaultValue
    {
      get
      {
        // Unlike DefaultValueFunction, this fills only the compiled expression and leaves the
        // delegate field as it is.
        if (this.compiledDefaultValue == null)
        {
          this.compiledDefaultValue = ExpressionCompiler.CompileEnvironmentExpression<object>(this.defaultValueExpression, this, true, null, null);
        }

        return this.compiledDefaultValue;
      }
    }

    /// <summary>
    /// Gets the compiled evaluate default value expression.
    /// </summary>
    /// <value>
    /// The compiled evaluate default value expression.
    /// </value>
    [JsonIgnore]
    internal CompiledExpression<bool> CompiledEvaluateDefaultValue
    {
      get
      {
        if (this.compiledEvaluateDefaultValue == null)
        {
          this.compiledEvaluateDefaultValue = ExpressionCompiler.CompileExpression<bool>(this.evaluateDefaultValueExpression, this, true, null);
        }

        return this.compiledEvaluateDefaultValue;
      }
    }

    /// <summary>
    /// Evaluates whether the specified <see cref="EntityObject"/> value is affected by the specified property change.
    /// </summary>
    /// <param name="entityObject">The entity object.</param>
    /// <param name="memberName">Name of the member.</param>
    /// <returns>
    /// <c>true</c> if the property value is affected by the change of the specified property; otherwise, <c>false</c>.
    /// </returns>
    public bool IsValueAffectedByPropertyChange(EntityObject entityObject, string memberName)
    {
      if (this.HasDefaultValueExpression)
      {
        // Plain properties read straight off the entity, with no relation path in front.
        var directPropertyAccesses = this.CompiledDefaultValue.MemberAccesses.Where(m => !m.IsEnvironmentAccess && !m.IsRelation && (m.RelationReferencePath == null || m.RelationReferencePath.IsEmpty())).ToList();
        // Relations read directly on the entity; environment reads are left out because they do
        // not belong to the entity.
        var directRelationAccesses = this.CompiledDefaultValue.MemberAccesses.Where(m => !m.IsEnvironmentAccess && m.IsRelation && (m.RelationReferencePath == null || m.RelationReferencePath.IsEmpty())).ToList();
        // For paths through other relations only the first hop matters, because that is the
        // relation on this entity whose change can alter the result.
        var referenceRelationAccesses = this.CompiledDefaultValue.MemberAccesses.Where(m => !m.IsEnvironmentAccess && m.RelationReferencePath != null && !m.RelationReferencePath.IsEmpty())
                                                       .Select(m => m.RelationReferencePath[0]);

        // Member indexes from the compiled expression are turned into names on the entity's own
        // type before comparing with memberName.
        if (directPropertyAccesses.Any(p => entityObject.Entity.Properties[p.Member].Name == memberName)
          || directRelationAccesses.Any(r => entityObject.Entity.AllRelations[r.Member].Name == memberName)
          || referenceRelationAccesses.Any(r => entityObject.Entity.AllRelations[r].Name == memberName))
        {
          // Even when a dependency changed, the value is only recalculated if a re-evaluation
          // expression exists and returns true for this entity.
          return !string.IsNullOrEmpty(this.EvaluateDefaultValueExpression) && this.EvaluateDefaultValueFunction(entityObject);
        }
      }

      // Without a default value expression nothing can depend on other members.
      return false;
    }

    /// <summary>
    /// Called when the element is accepted by a <see cref="ModelElementVisitor"/>.
    /// </summary>
    /// <param name="visitor">The visitor accepting this element.</param>
    public override void Accept(ModelElementVisitor visitor)
    {
      visitor.Visit(this);
    }

    /// <summary>
    /// Creates a new, shallow copy of the instance of the <see cref="ModelElement"/> derived type.
    /// </summary>
    /// <param name="name">
    /// The name of the copy. The copy is renamed because the name of an instance may not change once assigned.
    /// </param>
    /// <param name="persistBehavior">The persist behavior for the copy of the model element.</param>
    /// <param name="ownership">The ownership.</param>
    /// <param name="ignorePermissions">if set to <c>true</c> the permissions are removed.</param>
    /// <param name="ignoreDefaultValues"> if set to <c>true</c> the default values are ignored.</param>
    /// <returns>
    /// A new copy of the instance.
    /// </returns>
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public override RelationBase ShallowCopy(string name, PersistBehavior persistBehavior, Ownership ownership, bool ignorePermissions = false, bool ignoreDefaultValues = false)
    {
      // MemberwiseClone shares every reference with the original, including the compiled
      // expressions, and adds no PropertyChanged subscription of its own; the storage columns are
      // rebuilt for the copy.
      var shallowCopy = this.MemberwiseClone() as Relation;
      shallowCopy.storageColumns = null;
      shallowCopy.SetName(name);
      shallowCopy.SetOwnership(ownership);
      shallowCopy.SetPersistBehavior(persistBehavior);
      if (ignorePermissions)
      {
        shallowCopy.RemovePermissions();
      }

      if (ignoreDefaultValues)
      {
        // Going through the setters also clears the shared compiled delegates on the copy only.
        shallowCopy.DefaultValueExpression = null;
        shallowCopy.EvaluateDefaultValueExpression = null;
      }

      return shallowCopy;
    }

    /// <summary>
    /// Creates a new, shallow copy of the instance of the <see cref="ModelElement" /> derived type.
    /// </summary>
    /// <returns>
    /// A new copy of the instance.
    /// </returns>
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public override RelationBase ShallowCopy()
    {
      // Keeps name, persistence and ownership, and leaves permissions and default values in place.
      return ShallowCopy(this.Name, this.PersistBehavior, this.Ownership);
    }

    /// <summary>
    /// Called when deserialization begins.
    /// </summary>
    /// <param name="context">
    /// Streaming context.
    /// </param>
    [OnDeserializing]
    public void OnDeserializing(StreamingContext context)
    {
      // Deserialization skips constructors, so the handler and base state are set up here before
      // any members are filled in.
      this.InitializeObject();
    }

    /// <summary>
    /// Set the target, optionally firing the PropertyChanged event.
    /// </summary>
    /// <param name="value">New target</param>
    /// <param name="firePropertyChanged">Fire the PropertyChanged event</param>
    internal void SetTarget(ModelEntityBase value, bool firePropertyChanged)
    {
      if (this.target != value)
      {
        this.target = value;
        // The storage column records its target, so the cache must be rebuilt whenever the target
        // changes.
        this.storageColumns = null;

        if (firePropertyChanged)
        {
          this.OnPropertyChanged("Target");
        }
      }
    }

    /// <summary>
    /// Validates this relation.
    /// </summary>
    /// <param name="messages">The messages.</param>
    /// <param name="validateRecursively">
    /// true, if the validation should be performed recursively with all child elements, otherwise false.
    /// </param>
    protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
    {
      base.Validate(ref messages, validateRecursively);

      // May be null when the relation is not attached to a model; CheckDuplicateBackreference then
      // reports no duplicate.
      var model = Model.GetModel(this);

      if (Name != null && Parent != null && Name == Parent.Name)
      {
        if (!Model.SkipEntityMemberNameValidation)
        {
          messages.Add(
            new PropertyValidationMessage
            {
              TypeName = this.GetType().Name,
              PropertyName = Name,
              ErrorMessage = string.Format(
              CultureInfo.InvariantCulture,
              "Relations must not have the same name as the declaring entity type: '{0}'",
              Name)
            });
        }
      }

      // Validate the expressions
      if (!string.IsNullOrEmpty(this.DefaultValueExpression))
      {
        // Validation stores the compiled result in the cache, replacing whatever was compiled
        // before.
        this.compiledDefaultValue = ExpressionCompiler.Validate<CompiledEnvironmentExpression<object>, object>(ref messages, "DefaultValueExpression", this.DefaultValueExpression, this, this.DataType, true);
        if (this.compiledDefaultValue != null && this.CompiledDefaultValue.DataType != typeof(EntityObject))
        {
          messages.Add(
            new PropertyValidationMessage
            {
              TypeName = this.GetType().Name,
              PropertyName = "CompiledDefaultValue",
              ErrorMessage = string.Format(
              CultureInfo.InvariantCulture,
              "The default value for a relation must return an entity object.",
              this.Name)
            });
        }
      }

      if (!string.IsNullOrEmpty(this.EvaluateDefaultValueExpression))
      {
        this.compiledEvaluateDefaultValue = ExpressionCompiler.Validate<CompiledExpression<bool>, bool>(ref messages, "EvaluateDefaultValueExpression", this.EvaluateDefaultValueExpression, this, typeof(bool), false);

        // A default value that reads Environment is rejected when re-evaluation is enabled, since
        // re-evaluation can run without an environment.
        if (this.compiledDefaultValue != null && this.compiledDefaultValue.Ast.FindElements<AstEnvironmentAccess>().Count > 0)
        {
          messages.Add(
            new PropertyValidationMessage
            {
              TypeName = this.GetType().Name,
              PropertyName = this.Name,
              ErrorMessage = string.Format(
              CultureInfo.InvariantCulture,
              "The relation '{0}' must not contain a default value expression that accesses Environment when it allows to re-evaluate the default value expression.",
              this.Name)
            });
        }
      }

      if (!IsValidIdentifier(this.BackReferenceName))
      {
        messages.Add(
          new PropertyValidationMessage
          {
            TypeName = this.GetType().Name,
            PropertyName = "BackReferenceName",
            ErrorMessage =
            string.Format(
            CultureInfo.InvariantCulture,
            "The relation '{0}' must have a valid backreference name.",
            Name)
          });
      }

      if (string.IsNullOrEmpty(this.BackReferenceInvariantFriendlyName))
      {
        messages.Add(
               new PropertyValidationMessage
               {
                 TypeName = this.GetType().Name,
                 PropertyName = "BackReferenceInvariantFriendlyName",
                 ErrorMessage =
                 string.Format(
                 CultureInfo.InvariantCulture,
                 "The relation '{0}' must have an invariant friendly name for the backreference.",
                 Name)
               });
      }

      // Validation reports duplicates as a message, while the property-changed handler throws for
      // the same condition.
      if (this.CheckDuplicateBackreference(model))
      {
        messages.Add(
          new PropertyValidationMessage() { TypeName = this.GetType().Name, PropertyName = "BackReferenceName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "There already exists a relation '{0}' with the same backreference name '{1}' .", this.Name, this.BackReferenceName) });
      }

      // Cascading delete on a relation to its own type is refused; Parent and Target are both
      // dereferenced, so it is checked only when both are set.
      if (OnDeleteAction == OnDeleteAction.Cascade && Parent != null && Target != null && Parent.ElementGuid == Target.ElementGuid)
      {
        messages.Add(
          new PropertyValidationMessage
          {
            TypeName = this.GetType().Name,
            PropertyName = "OnDeleteAction",
            ErrorMessage = string.Format(
            CultureInfo.InvariantCulture, 
            "You cannot define a cascading delete action on a relation that targets itself!!.")
          });
      }

      // Application-specific and System relations may not point at User entities; User relations
      // may point at anything.
      switch (this.Ownership)
      {
        case Ownership.ApplicationSpecific:
          if (this.Target.Ownership == Ownership.User)
          {
            {
              messages.Add(
                  new PropertyValidationMessage
                  {
                    TypeName = this.GetType().Name,
                    PropertyName = "Target",
                    ErrorMessage = string.Format(
                      CultureInfo.InvariantCulture,
                      "A relation {0} with ownership 'ApplicationSpecific' must not reference the entity '{1}' with ownership 'User'",
                      this.Name,
                      this.Target.Name)
                  });
            }
          }
          break;
        case Ownership.System:
          if (this.Target.Ownership == Ownership.User)
          {
            {
              messages.Add(
                  new PropertyValidationMessage
                  {
                    TypeName = this.GetType().Name,
                    PropertyName = "Target",
                    ErrorMessage = string.Format(
                      CultureInfo.InvariantCulture,
                      "A relation {0} with ownership 'System' must not reference the entity '{1}' with ownership 'User'",
                      this.Name,
                      this.Target.Name)
                  });
            }
          }
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Initializes the object on construction and in the case of deserialization.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    protected override void InitializeObject()
    {
      base.InitializeObject();
      // Any change to Parent, BackReferenceName or Target is checked for duplicate backreferences
      // straight away.
      this.PropertyChanged -= this.OnRelationPropertyChanged;
      this.PropertyChanged += this.OnRelationPropertyChanged;
    }

    /// <summary>
    /// Called when a property of this relation property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
    private void OnRelationPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      Model model = Model.GetModel(this);

      if (model != null)
      {
        if (e.PropertyName == "Parent" || e.PropertyName == "BackReferenceName" || e.PropertyName == "Target")
        {
          if (CheckDuplicateBackreference(model))
          {
            // Throws from inside the property setter after the new value has already been stored.
            throw new DuplicateIdentifierException(this.BackReferenceName);
          }
        }
      }
    }

    /// <summary>
    /// Checks duplicate backreferences
    /// </summary>
    /// <param name="model">
    /// The model the check is performed on.
    /// </param>
    /// <returns>
    /// true if there exists another <see cref="Data.DataModel.Relation" /> with same <see cref="Entity" /> => <see cref="Target" /> connection
    /// and same <see cref="BackReferenceName" />.
    /// </returns>
    private bool CheckDuplicateBackreference(Model model)
    {
      if (model != null)
      {
        // Scans the relations declared on every entity in the model, so the cost grows with the
        // model size.
        foreach (var other in model.Entities.SelectMany(e => e.Relations))
        {
          // Structural equality is not checked here due to relations with multiplicity inversion being able to refer to the same target only with a different 
          // backreference
          if (this != other && other.Target != null && this.Target != null && other.Target.Name == Target.Name && (!string.IsNullOrEmpty(other.BackReferenceName) || !string.IsNullOrEmpty(this.BackReferenceName)) && other.BackReferenceName == this.BackReferenceName)
          {
            return true;
          }
        }
      }

      return false;
    }
  }
}
