/*
 * Describes one runnable action of the data model and runs it. GetStatus decides from permissions
 * and the action's conditions whether a context may run it. Execute repeats that check, loads the
 * selected records into the execution context and then hands control to the binding's code. The
 * binding, the parameter and the conditions report their own property changes, and the action
 * re-raises them under its own property names, so one listener on the action sees edits anywhere
 * inside it. Validate collects problems as messages instead of throwing, and the two visibility
 * expressions are compiled against the current environment on every ShowInForms or ShowInLists
 * call.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using System.Collections.Generic;

using DaldaVia.Data.Security;
using DaldaVia.Common;

using System.Linq;
using System.ComponentModel;
using System.Globalization;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using System.Data;
using System.IO;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// The KnownType entries let DataContract deserialization create the listed condition, binding,
    /// context and parameter types from stored data. For Json, opt-in serialization writes only the
    /// members marked JsonProperty.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Condition))]
    [KnownType(typeof(Collection<Condition>))]
    [KnownType(typeof(ModelActionBinding))]
    [KnownType(typeof(ModelActionContext))]
    [KnownType(typeof(ModelActionParameterDefinition))]
    [JsonObject(MemberSerialization.OptIn)]
    public class ModelAction : ModelElement
    {
        #region Private members

        /// <summary>
        /// These initializers are replaced by InitializeObject in every constructor and before
        /// DataContract deserialization, which runs neither constructors nor field initializers.
        /// Only the collections created there carry the change handlers.
        /// </summary>
        private ModelCollection<Condition> conditions = new ModelCollection<Condition>();
        private ModelActionBinding binding;
        private ModelCollection<Permission> permissions = new ModelCollection<Permission>();
        /// <summary>
        /// Optional: null means the action takes no parameter, and both Validate and the copy
        /// constructor skip it then.
        /// </summary>
        private ModelActionParameterDefinition parameter;
        private bool runsOnUIThread;
        private bool executeWithoutPrompt;
        /// <summary>
        /// Bool expressions evaluated by ShowInForms and ShowInLists. A null or empty expression
        /// means the action is always shown.
        /// </summary>
        private string showInFormsExpression;
        private string showInListsExpression;

        #endregion

        #region Constructor

        public ModelAction()
        {
            InitializeObject();
        }

        /// <summary>
        /// Makes a deep copy. The binding, each condition and the parameter are cloned, and each
        /// permission is rebuilt through its copy constructor, so edits to the copy do not reach
        /// the source's child objects. The flags and expressions are copied by value. The source
        /// must have a non-null Binding.
        /// </summary>
        public ModelAction(ModelAction element)
            : base(element)
        {
            InitializeObject();

            this.Binding = element.Binding.Clone();

            this.conditions = new ModelCollection<Condition>();
            this.conditions.CollectionChanged += ConditionCollectionChanged;
            foreach (var condition in element.Conditions)
            {
                conditions.Add(condition.Clone());
            }

            if (element.Parameter != null)
                this.Parameter = element.Parameter.Clone();

            foreach (var permission in element.Permissions)
            {
                this.Permissions.Add(new Permission(permission));
            }

            this.ShowInFormsExpression = element.ShowInFormsExpression;
            this.ShowInListsExpression = element.ShowInListsExpression;
            this.RunsOnUIThread = element.RunsOnUIThread;
            this.ExecuteWithoutPrompt = element.ExecuteWithoutPrompt;
        }

        public ModelAction(
            IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
            InitializeObject();
        }

        #endregion

        /// Conditions for executing the ModelAction.
        [DataMember]
        [JsonProperty]
        public ModelCollection<Condition> Conditions
        {
            // There is no setter, so callers add or remove items instead of replacing the
            // collection. Each change raises a Conditions property change.
            get { return this.conditions; }
        }

        [DataMember]
        [JsonProperty]
        public ModelActionBinding Binding
        {
            get { return this.binding; }
            // The old binding is always unhooked first and the current one hooked last, so
            // assigning the same binding again leaves exactly one subscription. Only a real change
            // sets ModelElementPath from Name and raises Binding; for example, the name "Invoice"
            // gives "Action\Invoice" on Windows. A later rename does not update the path.
            set
            {
                if (this.binding != null)
                {
                    this.binding.PropertyChanged -= BindingPropertyChanged;
                }

                if (this.binding != value)
                {
                    if (value != null && !string.IsNullOrEmpty(Name))
                    {
                        value.ModelElementPath = Path.Combine("Action",Name);
                    }

                    this.binding = value;
                    OnPropertyChanged("Binding");
                }

                if (this.binding != null)
                {
                    this.binding.PropertyChanged += BindingPropertyChanged;
                }
            }
        }

        [DataMember]
        [JsonProperty]
        public ModelActionParameterDefinition Parameter
        {
            get { return this.parameter; }
            // Uses the same unhook-then-hook pattern as Binding, so nested parameter changes
            // surface as a Parameter change on the action. Assigning null clears the parameter and
            // subscribes nothing.
            set
            {
                if (this.parameter != null)
                {
                    this.parameter.PropertyChanged -= ParameterPropertyChanged;
                }

                if (this.parameter != value)
                {
                    this.parameter = value;
                    OnPropertyChanged("Parameter");
                }

                if (value != null)
                {
                    parameter.PropertyChanged += ParameterPropertyChanged;
                }

            }

        }

        [DataMember]
        [JsonProperty]
        public bool RunsOnUIThread
        {
            get { return this.runsOnUIThread; }
            set
            {
                if (value != this.runsOnUIThread)
                {
                    this.runsOnUIThread = value;
                    OnPropertyChanged("RunsOnUIThread");
                }
            }

        }

        [DataMember]
        [JsonProperty]
        public bool ExecuteWithoutPrompt
        {
            get { return this.executeWithoutPrompt; }
            set
            {
                if (value != this.executeWithoutPrompt)
                {
                    this.executeWithoutPrompt = value;
                    OnPropertyChanged("ExecuteWithoutPrompt");
                }
            }
        }

        /// <summary>
        /// This has only JsonProperty, so DataContract serialization leaves it out while Json
        /// includes it. Every change to the collection goes through Permissions_CollectionChanged.
        /// </summary>
        [JsonProperty]
        public ModelCollection<Permission> Permissions
        {
            get { return this.permissions; }
        }
        /// <summary>
        /// Like ShowInListsExpression below, this has no DataMember, so only Json serialization
        /// keeps it.
        /// </summary>
        [JsonProperty]
        public string ShowInFormsExpression
        {
            get { return this.showInFormsExpression; }
            set
            {
                if (this.showInFormsExpression != value)
                {
                    this.showInFormsExpression = value;
                    OnPropertyChanged("ShowInFormsExpression");
                }
            }
        }
        [JsonProperty]
        public string ShowInListsExpression
        {
            get { return this.showInListsExpression; }
            set
            {
                if (this.showInListsExpression != value)
                {
                    this.showInListsExpression = value;
                    OnPropertyChanged("ShowInListsExpression");
                }
            }
        }
        
        /// <summary>
        /// The expression is compiled anew on every call against the data context's model and
        /// evaluated with its environment. An empty expression yields true. An expression that
        /// fails to compile or evaluate also yields true, because the failure is only logged as a
        /// warning, so a broken expression shows the action rather than hiding it.
        /// </summary>
        public bool ShowInLists(IDataContext dataContext)
        {
            if (!String.IsNullOrEmpty(this.ShowInListsExpression))
            {
                try
                {
                    var c = ExpressionCompiler.CompileEnvironmentExpression<bool>(this.ShowInListsExpression, dataContext.Model, false, null, null);
                    return c.Function(null, dataContext.Environment, null);
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.Warning, "ShowInListsExpression '{1}' of ModelAction '{0}' is not a valid expression: {2}", Name, this.ShowInListsExpression, e);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Works exactly like ShowInLists, using ShowInFormsExpression.
        /// </summary>
        public bool ShowInForms(IDataContext dataContext)
        {
            if (!String.IsNullOrEmpty(this.ShowInFormsExpression))
            {
                try
                {
                    var c = ExpressionCompiler.CompileEnvironmentExpression<bool>(this.ShowInFormsExpression, dataContext.Model, false, null, null);
                    return c.Function(null, dataContext.Environment, null);
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.Warning, "ShowInFormsExpression '{1}' of ModelAction '{0}' is not a valid expression: {2}", Name, this.ShowInFormsExpression, e);
                }
            }
            return true;
        }


        /// <summary>
        /// Double dispatch: the visitor's Visit overload for ModelAction handles this element.
        /// </summary>
        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// DataContract deserialization creates the object without running a constructor, so the
        /// collections and their handlers are set up here before the stored members are read into
        /// them.
        /// </summary>
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            InitializeObject();
        }

        /// <summary>
        /// Gets the status of the action with regards to the context provided.
        /// </summary>
        /// <param name="context">A context in which the action should be executed.</param>
        /// <returns>The Status of the action with the current execution context.</returns>
        public Status GetStatus(ModelActionContext context)
        {
            // Permission is checked before any condition, so an action without Execute permission
            // reports NotAllowed even when its conditions would fail. Unlike Execute, this method
            // does not look at system mode.
            if (!PermissionEvaluator.HasPermissionForGivenPermissionTarget(
                this.Permissions.ToArray(),
                PermissionTarget.ModelAction,
                context.IDataContext.Environment,
                PermissionType.Execute))
                return Status.NotAllowed;

            // Every condition is evaluated. A condition may throw, as ModelEntityTypeCondition
            // does when an entity is missing, and that exception leaves this method.
            List<Status> conditionCollection = new List<Status>();

            foreach (Condition condition in this.Conditions)
            {
                conditionCollection.Add(condition.GetStatus(context));
            }

            IEnumerable<Status> distinctConditions = conditionCollection.Distinct();

            // NotValid outranks Disabled, which outranks Executable. For example, the statuses
            // Executable, Disabled and NotValid give NotValid, while Executable and Disabled give
            // Disabled. With no conditions the action is Executable. Distinct only shortens the
            // list and does not change the result.
            if (distinctConditions.Contains(Status.NotValid))
                return Status.NotValid;
            else if (distinctConditions.Contains(Status.Disabled))
                return Status.Disabled;

            return Status.Executable;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="context">A context in which the action should be executed.</param>
        public void Execute(ExecutionContext context)
        {
            // The order matters: arguments first, then permission, then status, then loading the
            // input set, and only then the binding's code. This way records are read only for a
            // runnable action, and the code never sees an input set that has not been loaded.
            if (context == null)
                throw new ArgumentException("An execution context must be provided.", "context");
            if (this.binding == null)
                throw new ArgumentException("The action cannot be executed, as no binding with executable code has been provided.", "binding");

            // Validate model action permission
            bool hasAccess = DaldaVia.Data.Security.PermissionEvaluator.HasPermissionForGivenPermissionTarget(
                this.Permissions.ToArray(),
                DaldaVia.Data.Security.PermissionTarget.ModelAction,
                context.IDataContext.Environment,
                DaldaVia.Data.Security.PermissionType.Execute);

            // In system mode a missing permission does not throw here. The exception message lists
            // only the permissions that are not disabled.
            if (!context.IDataContext.Model.IsSystemMode && !hasAccess)
                throw new SecurityException(DataContext.BuildLocalizedSecurityMessage(this.Permissions.Where(p => !p.IsDisabled), context.IDataContext.Localizer));


            // GetStatus repeats the permission check. Its NotAllowed result is not among the
            // statuses rejected below, so in system mode execution goes on.
            var status = GetStatus(context);

            if (status == DaldaVia.Data.DataModel.Actions.Status.Undefined)
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "This action has not been checked for availability and executability yet. Haven't you called GetStatus?"));
            else if (status == DaldaVia.Data.DataModel.Actions.Status.NotValid)
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "The action cannot be executed with the given context. Check conditions and input set."));
            else if (status == DaldaVia.Data.DataModel.Actions.Status.Disabled)
                throw new InvalidOperationException(
                    string.Format(CultureInfo.InvariantCulture, "Cannot determine if the action is executable. Check execution context for missing input."));

            // Fills context.InputSet from InputSetUuids when needed. It throws for a missing
            // ModelEntity or a query syntax error, and in that case the binding never runs.
            LoadInputSet(context);

            this.Binding.Execute(context);
        }



        /// <summary>
        /// Attaches all children to the model.
        /// </summary>
        /// <param name="newParent">The new parent to attach the children to. Must not be null</param>
        /// <exception cref="ArgumentException">Is thrown, if the provided newParent is null, as ModelElementCollection should always be attached to a parent.</exception>
        protected internal override void Attach(ModelElement newParent)
        {
            // The base attaches the action itself first. Then each permission is attached with
            // this action as its parent.
            base.Attach(newParent);

            // Permissions
            foreach (Permission permission in Permissions)
                permission.Attach(this);
        }

        /// <summary>
        /// Checks the validity of this instance and adds possible <see cref="PropertyValidationMessage"/>s to the given list.
        /// Additionally validates all children if specified.
        /// </summary>
        /// <param name="messages">List of messages that were created during validation.</param>
        /// <param name="validateRecursively">Specifies if all child elements should be validated recursively.</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {

            // Messages are only appended to the shared list; nothing is thrown for invalid
            // settings.
            base.Validate(ref messages, validateRecursively);

            Model model = Model.GetModel(this);
            // Without a model, entity and form names cannot be looked up. This single message is
            // added and all remaining checks are skipped.
            if (model == null)
            {
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = GetType().Name,
                    PropertyName = "ModelAction",
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The action '{0}' is not attatched to a model.", Name)
                });
                return;
            }

            // A missing binding is reported, but the checks of conditions, parameter and
            // expressions still run.
            if (Binding == null)
            {

                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = GetType().Name,
                    PropertyName = "Binding",
                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The action '{0}' does not have a binding. No code can be executed.", Name)
                });
            }
            else
            {

                // Only source-code bindings are checked further; other binding kinds pass this
                // step without messages.
                var sourceCodeBinding = this.Binding as SourceCodeBinding;
                if (sourceCodeBinding != null)
                {
                    // Any exception from Verify becomes a message with the exception text, and the
                    // signature check below still runs.
                    try
                    {
                        // First verify the source code syntax

                        sourceCodeBinding.Verify(DaldaVia.Data.Scripting.ExecutionInfo.FromString(sourceCodeBinding.SourceCode));
                    }
                    catch (Exception e)
                    {
                        messages.Add(new PropertyValidationMessage()
                        {
                            TypeName = GetType().Name,
                            PropertyName = "Binding",
                            ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The source code of the action '{0}' is not valid.\n\nDetail: {1}", Name, e.Message)
                        });
                    }

                    // The signature is checked only when the script carries a thumbprint and a
                    // matching signing certificate is found. Unsigned scripts, and scripts whose
                    // certificate cannot be found, produce no message.
                    string thumbprint = null;
                    // Then verify the signature
                    if (!string.IsNullOrEmpty(sourceCodeBinding.SourceCode) && CertificateHelper.TryGetThumbprintFromPythonScriptSignature(sourceCodeBinding.SourceCode, ref thumbprint))
                    {
                        // If there is a thumbprint, verify if signature is valid
                        var certificate = CertificateHelper.GetSigningCertificate(thumbprint);
                        if (certificate != null)
                        {
                            if (!CertificateHelper.IsValidSignedPythonScript(sourceCodeBinding.SourceCode, certificate))
                            {
                                messages.Add(new PropertyValidationMessage()
                                {
                                    TypeName = GetType().Name,
                                    PropertyName = "Binding",
                                    ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The source code of the action '{0}' is signed, but the signature is not valid.", Name)
                                });
                            }
                        }
                    }
                }
            }

            //Conditions
            if (this.Conditions.Count > 0)
            {
                // Only ModelEntityTypeCondition items are checked, and the check uses the assigned
                // ModelEntity. A condition whose ModelEntity was never assigned is reported even
                // if its ModelEntityName is set.
                foreach (ModelEntityTypeCondition condition in Conditions.OfType<ModelEntityTypeCondition>())
                {
                    if (condition.ModelEntity == null)
                    {
                        messages.Add(new PropertyValidationMessage()
                        {
                            TypeName = GetType().Name,
                            PropertyName = "Conditions",
                            ErrorMessage = "The type condition '" + condition.Name + "' does not have a model entity set as a condition"
                        });
                    }
                    else if (!model.Entities.Contains(condition.ModelEntity.Name))
                    {
                        messages.Add(new PropertyValidationMessage()
                        {
                            TypeName = GetType().Name,
                            PropertyName = "Conditions",
                            ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The condition '{0}' targets the model entity '{1}' that does not exist.", condition.Name, condition.ModelEntity.Name)
                        });
                    }
                }
            }
            // Parameter
            if (Parameter != null)
            {
                // Only a TypedParameter with an entity is checked. The entity must exist in the
                // model, and a non-empty form name must name an existing entity view.
                TypedParameter typedParameter = Parameter as TypedParameter;
                if (typedParameter != null && typedParameter.ModelEntity != null)
                {
                    if (!model.Entities.Contains(typedParameter.ModelEntity.Name))
                    {
                        messages.Add(new PropertyValidationMessage()
                        {
                            TypeName = GetType().Name,
                            PropertyName = "Parameter",
                            ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The parameter '{0}' targets the model entity '{1}' that does not exist.", typedParameter.Name, typedParameter.ModelEntity.Name)
                        });
                    }

                    if (!string.IsNullOrEmpty(typedParameter.ModelEntityForm) && !model.EntityViews.Contains(typedParameter.ModelEntityForm))
                    {
                        messages.Add(new PropertyValidationMessage()
                        {
                            TypeName = GetType().Name,
                            PropertyName = "Parameter",
                            ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The parameter '{0}' targets the form '{1}' that does not exist.", typedParameter.Name, typedParameter.ModelEntityForm)
                        });
                    }
                }
            }

            // Both expressions are only checked for syntax here, not evaluated. At run time a
            // failing evaluation still falls back to true.
            if (!string.IsNullOrEmpty(ShowInFormsExpression))
            {
                try
                {
                    ExpressionCompiler.ValidateExpression(ShowInFormsExpression);
                }
                catch (Exception e)
                {
                    messages.Add(new PropertyValidationMessage()
                    {
                        TypeName = GetType().Name,
                        PropertyName = "ShowInFormsExpression",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "In action '{0}' the ShowInFormsExpression '{1}' is not valid.\n\nDetail: {2}", Name, ShowInFormsExpression, e.Message)
                    });
                }
            }

            if (!string.IsNullOrEmpty(ShowInListsExpression))
            {
                try
                {
                    ExpressionCompiler.ValidateExpression(ShowInListsExpression);
                }
                catch (Exception e)
                {
                    messages.Add(new PropertyValidationMessage()
                    {
                        TypeName = GetType().Name,
                        PropertyName = "ShowInListsExpression",
                        ErrorMessage = string.Format(CultureInfo.InvariantCulture, "In action '{0}' the ShowInListsExpression '{1}' is not valid.\n\nDetail: {2}", Name, ShowInListsExpression, e.Message)
                    });
                }
            }
        }

        #region Helpers

        /// <summary>
        /// Creates fresh collections and subscribes their change handlers. Calling it discards any
        /// conditions or permissions already present, which is why it runs first in each
        /// constructor and before deserialization fills the members.
        /// </summary>
        private void InitializeObject()
        {
            this.conditions = new ModelCollection<Condition>();
            this.permissions = new ModelCollection<Permission>();

            this.conditions.CollectionChanged += ConditionCollectionChanged;

            this.permissions.CollectionChanged += Permissions_CollectionChanged;

        }

        /// <summary>
        /// Does nothing when InputSet is already set or no uuids are given, and an empty uuid list
        /// also leaves InputSet null. Otherwise it builds one query for all uuids and stores the
        /// found records in the order of InputSetUuids.
        /// </summary>
        private void LoadInputSet(ExecutionContext context)
        {
            // Fill InputSet from UUIDS
            if (context.InputSet == null && context.InputSetUuids != null)
            {
                // ModelEntity is required only when loading is needed, because its name forms the
                // query.
                if (context.ModelEntity == null)
                {
                    throw new ArgumentException("The action cannot be executed, as no model entity has been specified for the execution context.", "ModelEntity");
                }

                if (context.InputSetUuids.Count() > 0)
                {
                    string includeClause = String.Empty;

                    var directives = new Dictionary<string, string>();

                    // Should we have an include clause?
                    if (this.Binding is IronPythonBinding ipyBinding)
                    {
                        // The directives of an IronPython binding can set the include clause and
                        // the AutoIncludeRelations setting used below. Other bindings leave the
                        // dictionary empty.
                        directives = ipyBinding.GetDirectives();

                        if (directives.ContainsKey("IncludeClause"))
                        {
                            includeClause = directives["IncludeClause"]; 
                        }
                    }

                    // The include clause is taken from the first source that gives one: the script
                    // directive; then the default form's include clause, if the form name is set,
                    // does not start with '=' and names an existing entity view; and finally
                    // '.Include(*)'.
                    if (string.IsNullOrEmpty(includeClause) && !String.IsNullOrEmpty(context.ModelEntity.DefaultFormName) && !context.ModelEntity.DefaultFormName.StartsWith("=") && context.IDataContext.Model.EntityViews.Contains(context.ModelEntity.DefaultFormName))
                    {
                        includeClause = ((Form)context.IDataContext.Model.EntityViews[context.ModelEntity.DefaultFormName].Configuration).IncludeClause;
                    }

                    if (String.IsNullOrEmpty(includeClause))
                    {
                        includeClause = ".Include(*)";
                    }

                    List<QueryParameter> parameters = new List<QueryParameter>();
                    string tqGuids = null;

                    // With table-valued parameters, all uuids go into a single @ObjectIds
                    // parameter. Otherwise they are written into the query as a literal list; for
                    // example, two uuids give '({uuid1},{uuid2})'.
                    if (context.DataContext.DbClient.SupportsTableValuedParameters)
                    {
                        // First, create a TabelValuedParameter called "@ObjectIds"
                        tqGuids = "@ObjectIds";
                        parameters.Add(new QueryParameter("@ObjectIds", Data.Database.TableValuedParameterHelper.BuildDataTable(context.InputSetUuids.Cast<object>().ToArray())));
                    }
                    else
                    {
                        // Since TableValuedParameters are not supported, use only queries
                        // Build a condition for the query
                        tqGuids = string.Format("({0})", string.Join(",", context.InputSetUuids.Select(uuid => "{" + uuid.ToString() + "}")));
                    }


                    // Example: entity 'Project', the default include and table-valued parameters
                    // give 'From C In Project.Include(*) Where C.ProjectUuid In @ObjectIds Select
                    // C'. An include clause equal to 'noinclude', in any letter case, is dropped,
                    // so nothing follows the entity name.
                    string queryString = string.Format("From C In {0}{1} Where C.{0}Uuid In {2} Select C",
                           context.ModelEntity.Name,
                           includeClause.ToLower().Equals("noinclude") ? String.Empty : includeClause,
                           tqGuids);

                    // Use execution context to load objects.

                    try
                    {
                        // The AutoIncludeRelations directive forces a DbClient select with
                        // explicit settings and the environment. Without the directive, the data
                        // context's own Select is used.
                        if (directives.ContainsKey("SelectSettings.AutoIncludeRelations"))
                        {
                            bool autoIncludeValue = true;

                            // Boolean.TryParse sets the value to false when the text does not
                            // parse, so an unparsable directive turns AutoIncludeRelations off
                            // rather than keeping true.
                            _ = Boolean.TryParse(directives["SelectSettings.AutoIncludeRelations"], out autoIncludeValue);

                            context.InputSet = context.DataContext.DbClient.Select(
                                 queryString,
                                 context.IDataContext.Model,
                                 new Data.Database.SelectSettings()
                                 {
                                     Environment = context.IDataContext.Environment,
                                     AutoIncludeRelations = autoIncludeValue
                                 },
                                 parameters.ToArray());

                        }
                        else
                        {
                            context.InputSet = context.DataContext.Select(
                               queryString, parameters.ToArray());
                        }

                        //Sort inputset as uuid sort

                        Dictionary<Guid, EntityObject> toList = context.InputSet.ToDictionary(o => o.ObjectUuid);
                        // The query returns records in its own order, so they are re-sorted by
                        // InputSetUuids through a dictionary keyed by ObjectUuid. Example: uuids
                        // B, A, C with only A and B found give B, A and a warning for C. A uuid
                        // listed twice in InputSetUuids appears twice in the result, and
                        // ToDictionary throws if the query returns two records with the same
                        // ObjectUuid.
                        List<EntityObject> retVal = new List<EntityObject>();
                        foreach (var uuid in context.InputSetUuids)
                        {
                            EntityObject item = null;
                            if (toList.TryGetValue(uuid, out item))
                            {
                                retVal.Add(item);
                            }
                            else
                            {
                                Logger.Write(LogLevel.Warning, $"Could not find item by id: {uuid} {context.ModelEntity.Name}.");
                            }
                        }

                        context.InputSet = retVal;
                    }

                    catch (AntlrSyntaxException e)
                    {
                        // Query syntax errors are rethrown as a plain Exception that carries the
                        // readable message and the query input, with the original as the inner
                        // exception.
                        throw new Exception(e.FriendlyMessge + "\r\n\r\n" + e.Input, e);
                    }
                }
            }
        }

        /// <summary>
        /// These handlers re-raise nested changes under the owning property's name, so listeners on
        /// the action learn that the content of Conditions, Parameter or Binding changed.
        /// </summary>
        private void ConditionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Conditions");
        }

        private void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Parameter");
        }

        private void BindingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Binding");
        }

        /// <summary>
        /// Keeps condition subscriptions in step with the collection: an added condition is
        /// subscribed and a removed one unsubscribed. Every change, of any kind, raises Conditions.
        /// </summary>
        private void ConditionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Condition condition in e.NewItems)
                    {
                        condition.PropertyChanged += ConditionPropertyChanged;
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    (e.OldItems[0] as Condition).PropertyChanged -= ConditionPropertyChanged;
                    break;
            }
            OnPropertyChanged("Conditions");
        }

        private void Permissions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // System actions accept no permission changes at all: any change to the collection is
            // logged as an error and throws. For other elements, UpdateChildren processes the
            // change.
            if (IsSystemElement)
            {
                var errorMessage = "Cannot add permissions to system actions";
                Logger.Write(LogLevel.Error, errorMessage);
                throw new InvalidOperationException(
                            string.Format(CultureInfo.InvariantCulture, errorMessage));
            }
            UpdateChildren(e);
        }

        #endregion
    }
}
