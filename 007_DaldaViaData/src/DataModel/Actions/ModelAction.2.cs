using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Globalization;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using System.Security.Permissions;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// A platform model action provides customer functionality that can be executed via the user interface.
    /// <para>The action can make use of model conditions that constrain its executability depending on the application state. Conditions can use relations to check the state of related objects. This approach allows, for example, to check the account's current status before allowing the deletion of an object.</para>
    /// <para>The action itself consists of a binding, holding the code to be excuted, and a mechanism to allow the submission of user input through dialogs. Currently only IronPython as scripting langauge is supported.</para>
    /// </summary>
	[DataContract, JsonObject(MemberSerialization.OptIn)]
    [KnownType(typeof(ModelActionContext))]
    [KnownType(typeof(ModelActionParameterDefinition))]
    [KnownType(typeof(ModelActionBinding))]
    [KnownType(typeof(Condition))]
    [KnownType(typeof(System.Collections.ObjectModel.Collection<Condition>))]
    public class ModelAction : ModelElement
    {
        /// <summary>
        /// Initializes a new instance of the ModelAction class.
        /// </summary>
        public ModelAction()
        {
            InitializeObject();
        }

        /// <summary>
        /// Initializes a new instance of the ModelAction clas. Parameter is copied.
        /// </summary>
        /// <param name="element"></param>
        public ModelAction(ModelAction element)
            : base(element)
        {
            InitializeObject();
            if (element.Binding != null)
            {
                this.Binding = element.Binding.Clone();
            }

            this.conditions = new ModelCollection<Condition>();
            this.conditions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ConditionCollectionChanged);
            foreach (Condition condition in element.Conditions)
            {
                this.conditions.Add(condition.Clone());
            }

            if (element.Parameter != null)
            {
                this.Parameter = element.Parameter.Clone();
            }

            foreach (Permission permission in element.Permissions)
            {
                this.Permissions.Add(new Permission(permission));
            }

            this.ShowInFormsExpression = element.ShowInFormsExpression;
            this.ShowInListsExpression = element.ShowInListsExpression;
        }

        /// <summary>
        /// Initializes a new instance of the ModelAction class from the given properties.
        /// </summary>
        public ModelAction(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
            InitializeObject();
        }

        ModelCollection<Condition> conditions = new ModelCollection<Condition>();
        /// <summary>
        /// Conditions that have to be met for the action's execution.
        /// </summary>
        [DataMember, JsonProperty]
        public ModelCollection<Condition> Conditions
        {
            get { return this.conditions; }
        }

        ModelActionBinding binding;
        /// <summary>
        /// The binding can contain different action implementations.
        /// </summary>
        [DataMember, JsonProperty]
        public ModelActionBinding Binding
        {
            get { return this.binding; }
            set
            {
                if (this.binding != null)
                {
                    this.binding.PropertyChanged -= new PropertyChangedEventHandler(this.BindingPropertyChanged);
                }

                if (this.binding != value)
                {
                    // for backward compatibility with olther versions of model elemlets
                    if (value != null && !string.IsNullOrEmpty(this.Name))
                    {
                        value.ModelElementPath = Path.Combine("Action", this.Name);
                    }

                    this.binding = value;
                    OnPropertyChanged("Binding");
                }

                if (this.binding != null)
                {
                    this.binding.PropertyChanged += new PropertyChangedEventHandler(this.BindingPropertyChanged);
                }
            }
        }

        ModelActionParameterDefinition parameter;
        /// <summary>
        /// Additional action input that should be provided by users.
        /// </summary>
        [DataMember, JsonProperty]
        public ModelActionParameterDefinition Parameter
        {
            get
            {
                return this.parameter;
            }
            set
            {
                if (this.parameter != null)
                {
                    this.parameter.PropertyChanged -= new PropertyChangedEventHandler(this.ParameterPropertyChanged);
                }

                if (this.parameter != value)
                {
                    this.parameter = value;
                    OnPropertyChanged("Parameter");
                }

                if (value != null)
                {
                    this.parameter.PropertyChanged += new PropertyChangedEventHandler(this.ParameterPropertyChanged);
                }
            }
        }
        bool runsOnUIThread;
        /// <summary>
        /// Some operations might only be available in the UI thread. Setting this to true makes sure that the Python script is executed in the UI thread.
        /// </summary>
        [DataMember, JsonProperty]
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

        bool executeWithoutPrompt = false;
        /// <summary>
        /// If this option is true no prompt for the parameter (if any) will be shown. The default value is false.
        /// </summary>
        [DataMember, JsonProperty]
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

        ModelCollection<Permission> permissions = new ModelCollection<Permission>();
        /// <summary>
        /// Permissions define which roles have access to the entity configuration.
        /// </summary>
        [JsonProperty]
        public ModelCollection<Permission> Permissions
        {
            get { return this.permissions; }
        }

        string showInFormsExpression;
        /// <summary>
        /// Provides a possibility to ignore an action in the editor, depending on the current state of the model.
        /// </summary>
        [JsonProperty]
        public string ShowInFormsExpression
        {
            get
            {
                return this.showInFormsExpression;
            }

            set
            {
                if (this.showInFormsExpression != value)
                {
                    this.showInFormsExpression = value;
                    OnPropertyChanged("ShowInFormsExpression");
                }
            }
        }

        string showInListsExpression;
        /// <summary>
        /// Provides a possibility to ignore an action in the UI list, depending on the current state of the model.
        /// </summary>
        [JsonProperty]
        public string ShowInListsExpression
        {
            get
            {
                return this.showInListsExpression;
            }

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
        /// Determines whether an action should be shown according to the current state of the model. 
        /// </summary>
        public bool ShowInLists(IDataContext dataContext)
        {
            if (!String.IsNullOrEmpty(this.ShowInListsExpression))
            {
                try
                {
                    return ExpressionCompiler.CompileEnvironmentExpression<bool>(this.ShowInListsExpression, dataContext.Model, false, null, null).Function(null, dataContext.Environment, null);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, "ShowInListsExpression '{1}' of ModelAction '{0}' is not a valid expression: {2}", this.Name, this.ShowInListsExpression, ex);
                }
            }
            return true;
        }

        /// <summary>
        /// Determines whether an action should be shown according to the current state of the model. 
        /// </summary>
        public bool ShowInForms(IDataContext dataContext)
        {
            if (!String.IsNullOrEmpty(this.ShowInFormsExpression))
            {
                try
                {
                    return ExpressionCompiler.CompileEnvironmentExpression<bool>(this.ShowInFormsExpression, dataContext.Model, false, null, null).Function(null, dataContext.Environment, null);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Warning, "ShowInFormsExpression '{1}' of ModelAction '{0}' is not a valid expression: {2}", this.Name, this.ShowInFormsExpression, ex);
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts a <see cref="ModelElementVisitor"/> and lets it visit the current object. 
        /// </summary>
        /// <param name="visitor"></param>		
#if !FULL_FRAMEWORK
        [PermissionSet(SecurityAction.LinkDemand, Unrestricted = true)]
#else
        [PermissionSet(SecurityAction.LinkDemand)]
#endif
        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

		/// <summary>
		/// Reinitializes non and de-serializable objects.
		/// </summary>
		/// <param name="context"></param>
        [OnDeserializing]
		public void OnDeserializing(StreamingContext context)
		{
			this.InitializeObject();
			return;
		}

        /// <summary>
        /// Checks the availability status of an action for the given action context. This includes verification of conditions and access control checks.
        /// </summary>
        public Status GetStatus(ModelActionContext context)
        {
            if(!PermissionEvaluator.HasPermissionForGivenPermissionTarget(this.Permissions.ToArray(), PermissionTarget.ModelAction, context.IDataContext.Environment, PermissionType.Execute))
            {
                return Status.NotAllowed;
            }
            
            List<Status> statusList = new List<Status>();

            foreach (Condition condition in this.Conditions)
            {
                statusList.Add(condition.GetStatus(context));
            }

            IEnumerable<Status> distinctList = statusList.Distinct();

            if (distinctList.Contains(Status.NotValid))
            {
                return Status.NotValid;
            }
            else if (distinctList.Contains(Status.Disabled))
            {
                return Status.Disabled;
            }

            return Status.Executable;
        }
        /// <summary>
        /// Executes an action with a given execution context.
        /// </summary>
        public void Execute(ExecutionContext context)
        {
            if (context == null)
            {
                throw new ArgumentException("An execution context must be provided.", "context");
            }

            if (this.binding == null)
            {
                throw new ArgumentException("The action cannot be executed, as no binding with executable code has been provided.", "binding");
            }

            bool hasPermission = PermissionEvaluator.HasPermissionForGivenPermissionTarget(this.Permissions.ToArray(), PermissionTarget.ModelAction, context.IDataContext.Environment, PermissionType.Execute);
            if (!context.IDataContext.Model.IsSystemMode && !hasPermission)
            {
                throw new SecurityException(DataContext.BuildLocalizedSecurityMessage(this.Permissions.Where(p => !p.IsDisabled), context.IDataContext.Localizer));
            }

            Status status = this.GetStatus(context);

            if (status == Status.NotVerified)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "This action has not been checked for availability and executability yet. Haven't you called GetStatus?"));
            }
            if (status == Status.NotValid)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "The action cannot be executed with the given context. Check conditions and input set."));
            }
            if (status == Status.Disabled)
            {
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Cannot determine if the action is executable. Check execution context for missing input."));
            }
            
            this.LoadInputSet(context);

            this.Binding.Execute(context);
        }

        protected internal override void Attach(ModelElement newParent)
        {
            base.Attach(newParent);

            foreach (Permission permission in this.Permissions)
            {
                permission.Attach(this);
            }
        }

        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            Model model = Model.GetModel(this);

            if (model == null)
            {
                messages.Add(
                    new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "ModelAction",
                        ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The action '{0}' is not attatched to a model.", this.Name)
                    }
                );
                return;
            }

            if (this.Binding == null)
            {
                messages.Add(
                    new PropertyValidationMessage
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "Binding",
                        ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The action '{0}' does not have a binding. No code can be executed.", this.Name)
                    }
                );
            }
            else
            {
                SourceCodeBinding binding = this.Binding as SourceCodeBinding;
                if (binding != null)
                {
                    try
                    {
                        binding.Verify(ExecutionInfo.FromString(binding.SourceCode));
                    }
                    catch (Exception exception)
                    {
                        messages.Add(
                            new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Binding",
                                ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The source code of the action '{0}' is not valid.\n\nDetail: {1}", this.Name, exception.Message)
                            }
                        );
                    }

                    // verify signed python scripts
                    string thumbprint;
                    if (!String.IsNullOrEmpty(binding.SourceCode) && CertificateHelper.TryGetThumbprintFromPythonScriptSignature(binding.SourceCode, out thumbprint))
                    {
                        var cert = CertificateHelper.GetSigningCertificate(thumbprint);
                        if (cert != null && !CertificateHelper.IsValidSignedPythonScript(binding.SourceCode, cert))
                        {
                            messages.Add(
                            new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Binding",
                                ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The source code of the action '{0}' is signed, but the signature is not valid.", this.Name)
                            }
                            );
                    }
                    }
                }
            }

            if (this.Conditions.Count > 0)
            {
                foreach (ModelEntityTypeCondition condition in this.Conditions.OfType<ModelEntityTypeCondition>())
                {
                    if (condition.ModelEntity == null)
                    {
                        messages.Add(
                            new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Conditions",
                                ErrorMessage = String.Format("The type condition '{0}' does not have a model entity set as a condition", condition.Name)
                            }
                        );
                    }
                    else
                    {
                        if (!model.Entities.Contains(condition.ModelEntity.Name))
                        {
                            messages.Add(
                                new PropertyValidationMessage
                                {
                                    TypeName = this.GetType().Name,
                                    PropertyName = "Conditions",
                                    ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The condition '{0}' targets the model entity '{1}' that does not exist.", condition.Name, condition.ModelEntity.Name)
                                }
                            );
                        }
                    }
                }
            }

            // Check the reference actionParameter
            if (this.Parameter != null)
            {
                TypedParameter typedParameter = this.Parameter as TypedParameter;
                if (typedParameter != null && typedParameter.ModelEntity != null)
                {
                    if (!model.Entities.Contains(typedParameter.ModelEntity.Name))
                    {
                        messages.Add(
                            new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Parameter",
                                ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The parameter '{0}' targets the model entity '{1}' that does not exist.", typedParameter.Name, typedParameter.ModelEntity.Name)
                            }
                        );
                    }

                    if (!String.IsNullOrEmpty(typedParameter.ModelEntityForm) && !model.EntityViews.Contains(typedParameter.ModelEntityForm))
                    {
                         messages.Add(
                            new PropertyValidationMessage
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "Parameter",
                                ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The parameter '{0}' targets the form '{1}' that does not exist.", typedParameter.Name, typedParameter.ModelEntityForm)
                            }
                        );
                    }
                }
            }



            if (!String.IsNullOrEmpty(this.ShowInFormsExpression))
            {
                try
                {
                    ExpressionCompiler.ValidateExpression(this.ShowInFormsExpression);
                }
                catch (Exception exception)
                {
                    messages.Add(
                        new PropertyValidationMessage
                        {
                            TypeName = this.GetType().Name,
                            PropertyName = "ShowInFormsExpression",
                            ErrorMessage = String.Format(CultureInfo.InvariantCulture, "In action '{0}' the ShowInFormsExpression '{1}' is not valid.\n\nDetail: {2}", this.Name, this.ShowInFormsExpression, exception.Message)
                        }
                    );
                }
            }

            if (!String.IsNullOrEmpty(this.ShowInListsExpression))
            {
                try
                {
                    ExpressionCompiler.ValidateExpression(this.ShowInListsExpression);
                }
                catch (Exception exception)
                {
                    messages.Add(
                        new PropertyValidationMessage
                        {
                            TypeName = this.GetType().Name,
                            PropertyName = "ShowInListsExpression",
                            ErrorMessage = String.Format(CultureInfo.InvariantCulture, "In action '{0}' the ShowInListsExpression '{1}' is not valid.\n\nDetail: {2}", this.Name, this.ShowInListsExpression, exception.Message)
                        }
                    );
                }
            }
        }

        void InitializeObject()
        {
            this.conditions = new ModelCollection<Condition>();
            this.permissions = new ModelCollection<Permission>();
            this.conditions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ConditionCollectionChanged);
            this.permissions.CollectionChanged += new NotifyCollectionChangedEventHandler(Permissions_CollectionChanged);
        }

        void LoadInputSet(ExecutionContext context)
        {
            if (context.InputSet == null && context.InputSetUuids != null)
            {
                if (context.ModelEntity == null)
                {
                    throw new ArgumentException("The action cannot be executed, as no model entity has been specified for the execution context.", "ModelEntity");
                }

                if (context.InputSetUuids.Count() > 0)
                {
                    String includeClause = string.Empty;
                    Dictionary<String, String> directives = new Dictionary<string, string>();
                    {
                        IronPythonBinding binding = this.Binding as IronPythonBinding;
                        if (binding != null)
                        {
                            directives = binding.GetDirectives();
                            if (directives.ContainsKey("IncludeClause"))
                            {
                                includeClause = directives["IncludeClause"];
                            }
                        }
                    }

                    if (String.IsNullOrEmpty(includeClause) &&
                        !String.IsNullOrEmpty(context.ModelEntity.DefaultFormName) &&
                        !context.ModelEntity.DefaultFormName.StartsWith("=") &&
                        context.IDataContext.Model.EntityViews.Contains(context.ModelEntity.DefaultFormName))
                    {
                        includeClause = ((Form)context.IDataContext.Model.EntityViews[context.ModelEntity.DefaultFormName].Configuration).IncludeClause;
                    }
                    if (String.IsNullOrEmpty(includeClause))
                    {
                        includeClause = ".Include(*)";
                    }
                    List<QueryParameter> selectParameters = new List<QueryParameter>();
                    string uuidsString = null;

                    if (context.DataContext.DbClient.SupportsTableValuedParameters)
                    {
                        uuidsString = "@ObjectIds";
                        selectParameters.Add(new QueryParameter(uuidsString, Database.TableValuedParameterHelper.BuildDataTable(context.InputSetUuids.Cast<object>().ToArray())));
                    }
                    else
                    {
                        uuidsString = string.Format("({0})", string.Join(",", context.InputSetUuids.Select(uuid => "{" + uuid.ToString() + "}")));
                    }

                    String query = String.Format("From C In {0}{1} Where C.{0}Uuid In {2} Select C", context.ModelEntity.Name, (includeClause.ToLower().Equals("noinclude") ? string.Empty : includeClause), uuidsString);
                    try
                    {
                        if (directives.ContainsKey("SelectSettings.AutoIncludeRelations"))
                        {
                            Boolean autoIncludeRelations = true;
                            Boolean.TryParse(directives["SelectSettings.AutoIncludeRelations"], out autoIncludeRelations);
                            context.InputSet = context.DataContext.DbClient.Select(query, context.IDataContext.Model, new Database.SelectSettings { Environment = context.IDataContext.Environment, AutoIncludeRelations = autoIncludeRelations }, selectParameters);
                        }
                        else
                        {
                            context.InputSet = context.DataContext.Select(query, selectParameters);                            
                        }

                        Dictionary<Guid, EntityObject> dictionary = context.InputSet.ToDictionary(o => o.ObjectUuid);
                        List<EntityObject> entityObjects = new List<EntityObject>();

                        // keep sort order
                        foreach (Guid objectId in context.InputSetUuids)
                        {
                            EntityObject entityObject = null;
                            if (dictionary.TryGetValue(objectId, out entityObject))
                            {
                                entityObjects.Add(entityObject);
                            }
                            else
                            {
                                Logger.Write(LogLevel.Warning, "Could not find item by id: {0} {1}.", objectId, context.ModelEntity.Name);
                            }
                        }

                        context.InputSet = entityObjects;
                    }
                    catch (AntlrSyntaxException ex)
                    {
                        throw new Exception(ex.FriendlyMessge + "\r\n\r\n" + ex.Input, ex);
                    }
                }
            }
        }

        void ConditionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Conditions");
        }

        void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Parameter");
        }

        void BindingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Binding");
        }

        void ConditionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Condition condition in e.NewItems)
                    {
                        condition.PropertyChanged += new PropertyChangedEventHandler(this.ConditionPropertyChanged);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    ((Condition)e.OldItems[0]).PropertyChanged -= new PropertyChangedEventHandler(this.ConditionPropertyChanged);
                    break;
            }
            OnPropertyChanged("Conditions");
        }

        void Permissions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.IsSystemElement)
            {
                var message = "Cannot add permissions to system actions";
                Logger.Write(LogLevel.Info, message);
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, message));
            }
            this.UpdateChildren(e);
        }
    }
}
