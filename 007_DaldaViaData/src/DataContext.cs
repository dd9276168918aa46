/*
 * Connects a tenant's data model to its database client and handles all reads and writes. The
 * static Create overloads resolve connection settings, load or deserialize the model, optionally
 * install or check system components, freeze the model and build the user Environment. All Select,
 * SelectTop and SelectSingle variants end in DbClient.Select with a SelectSettings that carries
 * the current Environment, and the observable and Task variants wrap those same synchronous calls.
 * SaveObject, SaveChanges and SaveModel open a client transaction and run before-save triggers.
 * They then call SaveObjectInternal for permission checks, validation, the audit trail entry and
 * the write, run after-save triggers, and either commit or roll back and restore the CRUD flags.
 * Model, Environment and the audit trail flags are shared by every query and save, impersonation
 * replaces only the Environment, and GetMember exposes the operations to dynamic scripts by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xaml;
using System.Xml;
using Microsoft.Data.SqlClient;
using DaldaVia.Common;
using DaldaVia.Data.AuditTrail;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.Data.Properties;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Syntax;
using DaldaVia.Data.RoutingService;
using DaldaVia.Data.Scripting;
using DaldaVia.Data.Security;
using IronPython.Runtime;
using ExecutionContext = DaldaVia.Data.DataModel.Actions.ExecutionContext;

namespace DaldaVia.Data
{
    using DaldaVia.Data.AsyncOperations;

    /// <summary>
    /// Represents a DaldaVia data context
    /// </summary>
    [DataContract]
    public sealed partial class DataContext : DynamicObject, IDisposable, IDataContext
    {
        #region Private Fields

        /// <summary>
        /// The database client wrapping the actual database - server sided only.
        /// </summary>
        private DbClient dbClient;

        /// <summary>
        /// The environment of the current user.
        /// </summary>
        private Environment environment;

        /// <summary>
        /// Indicates whether the audit trail is disabled.
        /// </summary>
        private bool auditTrailDisabled;

        /// <summary>
        /// Indicates whether the audit trail reloads all data of changed or deleted objects.
        /// </summary>
        private bool auditTrailReloadDataOfDeletedObject;

        /// <summary>
        /// The user detail id of the original (not impersonated) user.
        /// </summary>
        private Guid originalUserDetailUuid;

        /// <summary>
        /// The user name of the original (not impersonated) user.
        /// </summary>
        private string originalUsername;

        private readonly ChangeTracker pendingChanges = new ChangeTracker();

        #endregion

        #region Constructor

        /// <summary>
        /// The private constructor of a data context
        /// </summary>
        /// <summary>
        /// Sets the hooks through which contexts reach the local SQL Server Compact client and the routing service.
        /// </summary>
        static DataContext()
        {
            global::DaldaVia.Data.Sync.LegacySyncCe.Register();
        }

        private DataContext()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the data model
        /// </summary>
        [DataMember]
        public Model Model { get; private set; }

        /// <summary>
        /// Backing field for DataContextType. Create assigns it only after the model steps, and
        /// GetWritableModel reads it to refuse writable models to client contexts outside
        /// synchronization.
        /// </summary>
        private DataContextType dataContextType;

        /// <summary>
        /// Gets the environment.
        /// </summary>
        /// <value>The environment.</value>
        public Environment Environment
        {
            get
            {
                return environment;
            }
            // Private setter used by RefreshEnvironment. Create, ImpersonateUser and
            // InitializeEnvironment write the backing field directly, so a replacement can happen
            // without going through this setter.
            private set
            {
                environment = value;
            }
        }

        /// <summary>
        /// Gets the data context type.
        /// </summary>
        public DataContextType DataContextType
        {
            get
            {
                return dataContextType;
            }
            private set
            {
                dataContextType = value;
            }
        }

        /// <summary>
        /// Gets the NameLocalizer of this <see cref="DataContext"/>.
        /// </summary>
        public DaldaVia.Data.Localization.NameLocalizer Localizer { get; private set; }

        /// <summary>
        /// Gets the service provider.
        /// </summary>
        public IServiceProvider Services { get; private set; }

        #endregion

        #region IDataContext Members

        /// <summary>
        /// The explicit IDataContext members forward to the public properties. Interface callers
        /// therefore see the current instance, including a model that EnforceRefreshModel later
        /// replaced.
        /// </summary>
        Model IDataContext.Model
        {
            get
            {
                return Model;
            }
        }

        DaldaVia.Data.Localization.NameLocalizer IDataContext.Localizer
        {
            get
            {
                return Localizer;
            }
        }

        /// <summary>
        /// Runs the synchronous SaveObject on a thread-pool thread. Transaction, trigger and
        /// rollback behaviour are the same as a direct call, and any exception surfaces as a
        /// faulted task.
        /// </summary>
        Task IDataContext.SaveObjectAsync(EntityObject entityObject)
        {
            return Task.Run(() => SaveObject(entityObject));
        }

        /// <summary>
        /// Same thread-pool wrapping for DeleteObject. The object is marked as deleted on the pool
        /// thread before the save starts.
        /// </summary>
        Task IDataContext.DeleteObjectAsync(EntityObject entityObject)
        {
            return Task.Run(() => DeleteObject(entityObject));
        }

        /// <summary>
        /// Wraps the synchronous SaveChanges on a thread-pool thread. The count of saved objects it
        /// returns is dropped, because the interface returns a plain Task.
        /// </summary>
        Task IDataContext.SaveChangesAsync(ChangeTracker changes)
        {
            return Task.Run(() => this.SaveChanges(changes));
        }

        /// <summary>
        /// Forwards to the public method, which fills in missing SelectSettings before the client
        /// starts the queries.
        /// </summary>
        Task IDataContext.SelectMultipleAsync(QueryRequest[] queries, CancellationToken cancellationToken)
        {
            return SelectMultipleAsync(queries, cancellationToken);
        }

        /// <summary>
        /// Gets a value indicating whether objects handed out by <see cref="GetObjectByUuid"/> or
        /// <see cref="ExecuteSoloXPath{T}"/> have unsaved changes.
        /// </summary>
        public bool HasPendingChanges
        {
            get { return this.pendingChanges.HasChanges(); }
        }

        /// <summary>
        /// Saves the pending changes of the objects handed out by this context.
        /// </summary>
        public void SubmitChanges()
        {
            this.SaveChanges(this.pendingChanges);
            this.pendingChanges.Clear();
        }

        /// <summary>
        /// True when the system mode is on, or when the current user satisfies the model-wide permissions.
        /// </summary>
        public bool UserHasAdminRole(Model model = null)
        {
            var targetModel = model ?? this.Model;
            if (targetModel.IsSystemMode)
            {
                return true;
            }

            var permissions = targetModel.Permissions.ToArray();
            return permissions.Select(p => p.AccessType).Distinct().All(t => PermissionEvaluator.HasPermissionForGivenPermissionTarget(permissions, PermissionTarget.Model, this.Environment, t));
        }

        internal void CheckHasAdminRole(Model model = null)
        {
            if (!this.UserHasAdminRole(model))
            {
                throw new SecurityException(Resource.DataContext_NoAdminPermission);
            }
        }

        /// <summary>
        /// Finds a stored object by its id in any entity of the model.
        /// </summary>
        public EntityObject GetObjectByUuid(Guid objectUuid)
        {
            var parameters = new[] { new QueryParameter("ObjectUuid", objectUuid) };
            foreach (var entity in this.Model.Entities.Where(e => e.IsFullPersistBehavior))
            {
                var found = this.SelectSingle(string.Format(CultureInfo.InvariantCulture, "From X In {0} Where X.{0}Uuid = @ObjectUuid Select X", entity.Name), parameters);
                if (found != null)
                {
                    this.pendingChanges.Add(found);
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Selects the single object a path of the form <c>/Entity[@Member='value']</c> names.
        /// </summary>
        public T ExecuteSoloXPath<T>(string xpath) where T : class
        {
            var match = Regex.Match(xpath ?? string.Empty, @"^/?(\w+)\[@(\w+)\s*=\s*'([^']*)'\]$");
            if (!match.Success)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a path of the form /Entity[@Member='value'].", xpath), "xpath");
            }

            // A uuid member (such as the object's Uuid) is compared with a uuid, not with its text.
            Guid uuid;
            var value = Guid.TryParse(match.Groups[3].Value, out uuid) ? (object)uuid : match.Groups[3].Value;
            var found = this.SelectSingle(
                string.Format(CultureInfo.InvariantCulture, "From X In {0} Where X.{1} = @Value Select X", match.Groups[1].Value, match.Groups[2].Value),
                new[] { new QueryParameter("Value", value) });
            if (found != null)
            {
                this.pendingChanges.Add(found);
            }

            return found as T;
        }

        /// <summary>
        /// Runs a script on this context; its output goes to <paramref name="outputStream"/> when one is given.
        /// </summary>
        public void ExecuteScript(ExecutionInfo script, Stream outputStream = null)
        {
            new DataContextScriptHost().ExecuteScript(this, script, outputStream);
        }

        /// <summary>
        /// Runs a script on this context and returns what it printed.
        /// </summary>
        public string ExecuteScriptReturnOutput(ExecutionInfo script)
        {
            using (var output = new MemoryStream())
            {
                this.ExecuteScript(script, output);
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        public void ExecuteScriptFromResource(Assembly assembly, string resourceName, Stream outputStream = null)
        {
            new DataContextScriptHost().ExecuteScriptFromResource(this, assembly, resourceName, outputStream);
        }

        public ScriptResult GetScriptResult(ExecutionInfo script, Stream outputStream = null)
        {
            var host = new DataContextScriptHost();
            return host.GetScriptResult(this, script, host.CreateScope(), outputStream);
        }

        /// <summary>
        /// Calls a function of the script with the given arguments, without the admin role check.
        /// </summary>
        public T GetFunctionScriptResultWithoutAdminPermissions<T>(ExecutionInfo script, string functionName, object[] parameters) where T : class
        {
            var host = new DataContextScriptHost();
            return host.GetFunctionScriptResultWithoutAdminPermission<T>(this, script, functionName, parameters, host.CreateScope(), null);
        }

        /// <summary>
        /// Calls a function of the script with this context, the query parameters and the condition, without the admin role check.
        /// </summary>
        public T GetFunctionScriptResultWithoutAdminPermissions<T>(ExecutionInfo script, string functionName, IEnumerable<QueryParameter> queryParameters, string condition = null) where T : class
        {
            var host = new DataContextScriptHost();
            return host.GetFunctionScriptResultWithoutAdminPermission<T>(this, script, functionName, queryParameters, condition, host.CreateScope(), null);
        }

        public IObservable<T> GetFunctionScriptResultWithoutAdminPermissionsAsync<T>(ExecutionInfo script, string functionName, IEnumerable<QueryParameter> queryParameters, string condition) where T : class
        {
            return Observable.Start(() => this.GetFunctionScriptResultWithoutAdminPermissions<T>(script, functionName, queryParameters, condition));
        }

        public Task RefreshModelAsync()
        {
            return Task.Run(() => this.RefreshModel());
        }

        public ActionResult ExecuteAction(ModelAction action, IEnumerable<EntityObject> inputSet, ModelEntityBase modelEntity = null, EntityObject parameter = null)
        {
            return this.ExecuteAction(action, new ExecutionContext { DataContext = this, InputSet = inputSet, ModelEntity = modelEntity, Parameter = parameter });
        }

        public ActionResult ExecuteAction(ModelAction action, IEnumerable<Guid> inputSetUuids, ModelEntityBase modelEntity = null, EntityObject parameter = null)
        {
            return this.ExecuteAction(action, new ExecutionContext { DataContext = this, InputSetUuids = inputSetUuids, ModelEntity = modelEntity, Parameter = parameter });
        }

        public Task<ActionResult> ExecuteActionAsync(ModelAction action, IEnumerable<EntityObject> inputSet, ModelEntityBase modelEntity = null, EntityObject parameter = null)
        {
            return Task.Run(() => this.ExecuteAction(action, inputSet, modelEntity, parameter));
        }

        public Task<ActionResult> ExecuteActionAsync(ModelAction action, IEnumerable<Guid> inputSetUuids, ModelEntityBase modelEntity = null, EntityObject parameter = null)
        {
            return Task.Run(() => this.ExecuteAction(action, inputSetUuids, modelEntity, parameter));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes a Model-Action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="executionContext">The input to process.</param>
        /// <returns></returns>
        public ActionResult ExecuteAction(ModelAction action, ExecutionContext executionContext)
        {
            // Exceptions thrown by the action are not rethrown. They are returned inside the
            // ActionResult, so callers must inspect the result to detect failure.
            try
            {
                action.Execute(executionContext);
                // On success the result carries the script output, the input set and whatever
                // value the action stored in executionContext.ActionResult, with no exception.
                return new ActionResult(executionContext.ScriptOutput, executionContext.InputSet, null,
                    executionContext.ActionResult);
            }
            catch (Exception exception)
            {
                // On failure the script output is replaced by an empty string and no action result
                // is passed, but the input set is still returned with the exception.
                return new ActionResult(string.Empty, executionContext.InputSet, exception, null);
            }
        }

        /// <summary>
        /// Gets the items of a script based list asynchronously.
        /// </summary>
        /// <param name="request">The request describing the list, its parameters and condition.</param>
        /// <returns>
        /// The task returning the items of the list.
        /// </returns>
        public Task<EntityObject[]> GetScriptListResultAsync(ScriptListRequest request)
        {
            // Runs the list script's getItems function on a background task that keeps the
            // caller's culture. The items are copied to an array; an unknown list name or a script
            // error faults the task.
            return Task.Factory.StartNewWithCulture(() => GetScriptResultByListName(request.ListName, "getItems", request.QueryParameters, request.Condition).ToArray());
        }

        /// <summary>
        /// Gets the database client that is neded by the context.
        /// </summary>
        /// <value>The database client.</value>
        public DbClient DbClient
        {
            get
            {
                return dbClient;
            }
            private set
            {
                // A null value throws, so the setter only ever stores a real client. Dispose
                // clears the field directly to release the client.
                dbClient = value ?? throw new ArgumentNullException("value");
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the certificates.
        /// </summary>
        /// <value>The certificates.</value>
        internal IEnumerable<X509Certificate2> Certificates { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow unsigned scripts.
        /// </summary>
        /// <value><c>true</c> if to allow unsigned scripts; otherwise, <c>false</c>.</value>
        internal bool AllowUnsignedScripts { get; set; }

        #endregion

        #region Static Methods

        /// <summary>
        /// Removes the loaded binary property values of all related objects.
        /// </summary>
        /// <param name="baseObject">The object to start with.</param>
        /// <param name="isRoot">Indicates whether the object is the root object whose binary values are kept.</param>
        /// <param name="visited">The relations that have already been processed.</param>
        internal static void PruneBinaryProperties(EntityObject baseObject, bool isRoot, HashSet<Relation> visited = null)
        {
            // The root object keeps its binary values. Every object reached through its relations
            // has its loaded byte[] values cleared.
            if (!isRoot)
            {
                foreach (BinaryProperty binaryProperty in baseObject.Entity.Properties.OfType<BinaryProperty>())
                {
                    if (baseObject.GetMember(binaryProperty.Name) is byte[])
                    {
                        // Only members that currently hold a byte array are cleared. Members that
                        // are null or hold any other value are left untouched.
                        baseObject.SetMember(binaryProperty.Name, null, true, false);
                    }
                }
            }

            // The set is created only by the top-level call and then handed down, so one set is
            // shared by the whole recursive walk.
            if (visited == null)
            {
                visited = new HashSet<Relation>();
            }

            foreach (Relation relation in baseObject.Entity.Relations)
            {
                // The set records relation definitions, not object instances. Each relation of the
                // model is therefore followed at most once during the walk, which ends cycles such
                // as an entity relating back to itself or to its parent.
                if (!visited.Contains(relation))
                {
                    visited.Add(relation);

                    int index = 0;
                    bool isRelation = false;
                    int relationContentPosition = 0;
                    string propertyName = null;
                    // The content map resolves the relation name to a slot index in this object's
                    // content. A relation without a slot is skipped.
                    if (baseObject.ContentMap.TryGetFullInfo(relation.Name, out index, out isRelation, out relationContentPosition, out propertyName))
                    {
                        var relatedObject = baseObject.GetMember(index) as EntityObject;
                        if (relatedObject != null)
                        {
                            // Recurses with isRoot false, so the related object's binaries are
                            // cleared and its own relations are followed with the same visited
                            // set.
                            PruneBinaryProperties(relatedObject, false, visited);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the (localized) message of the given permissions.
        /// </summary>
        /// <param name="permissions">The permissions.</param>
        /// <param name="localizer">The localizer; if null, the invariant messages are used.</param>
        /// <returns>The messages separated by new lines.</returns>
        internal static string BuildLocalizedSecurityMessage(IEnumerable<Permission> permissions, DaldaVia.Data.Localization.NameLocalizer localizer)
        {
            // A null permission sequence gives a null message. An empty sequence gives an empty
            // string, because string.Join of no items is empty.
            if (permissions != null)
            {
                IEnumerable<string> messages = null;
                if (localizer != null)
                {
                    // When the localizer has no message for a permission, the permission's
                    // invariant Message is used, so every permission contributes exactly one
                    // entry.
                    messages = permissions.Select(x => localizer.GetLocalizedMessage(x, CultureInfo.CurrentCulture) ?? x.Message).ToArray();
                }
                else
                {
                    messages = permissions.Select(x => x.Message).ToArray();
                }

                // Entries are joined with a newline. For example, messages "No edit" and "Locked"
                // become "No edit\nLocked".
                return string.Join("\n", messages.ToArray());
            }

            return null;
        }

        /// <summary>
        /// Initializes a new <see cref="DataContext" />
        /// </summary>
        /// <param name="settings">The configuration used for initilaization of the new instance.</param>
        /// <returns>an instance of class <c>DataContext</c></returns>
        /// <remarks>If there already is a model present in a physical database, the model contained in this physical
        /// database has higher priority than the model specified in settings.</remarks>
        public static DataContext Create(DataContextSettings settings)
        {
            // Exactly one of DbClient and DbClientSettings must be supplied; giving both or
            // neither throws. When SkipDbClientCreation is set, this check is waived and the
            // context may have no client at all.
            if ((settings.DbClient == null && settings.DbClientSettings == null) || (settings.DbClient != null && settings.DbClientSettings != null))
            {
                if(!settings.SkipDbClientCreation)
                throw new ArgumentException("You have to specify either settings.DbClient or settings.DbClientSettings");
            }

            // The context is built step by step on this instance. Later steps such as
            // GetWritableModel, installation and InitializeEnvironment read state set by earlier
            // ones, so the order of the steps below matters.
            DataContext context = new DataContext
            {
                Services = settings.Services
            };

            // A caller-supplied client is used as is. A client created here from DbClientSettings
            // is the one Create disposes itself if the version check fails.
            if (settings.DbClient != null)
            {
                context.DbClient = settings.DbClient;
            }
            else if (!settings.SkipDbClientCreation)
            {
                context.DbClient = DbClient.Create(settings.DbClientSettings);
            }

            // The model source is chosen in priority order: a XAML stream first, then a supplied
            // model, and otherwise the model stored in the database via GetWritableModel. That
            // call runs while Model is still null and DataContextType is still default.
            if (settings.InitializationXamlModelStream != null)
            {
                // XamlServices.Load returns the root object of the XAML. When that root is not a
                // Model, the cast gives null and the next check throws.
                context.Model = XamlServices.Load(settings.InitializationXamlModelStream) as Model;
                if (context.Model == null)
                {
                    if (settings.DbClient == null && context.dbClient != null)
                    {
                        context.dbClient.Dispose();
                    }
                    throw new ArgumentException("Could not successfully read XAML from stream.");
                }
            }
            else if (settings.Model != null)
            {
                context.Model = settings.Model;
            }
            else
            {
                // Check if there is a persistent model
                context.Model = context.GetWritableModel();
            }

            // Sync mode and CLR property generation always come from the settings and override
            // whatever the chosen model carried.
            context.Model.IsSyncMode = settings.IsSyncMode;
            context.Model.GenerateClrProperties = settings.GenerateClrProperties;

            context.AllowUnsignedScripts = settings.AllowUnsignedScripts;
            context.Localizer = settings.Localizer;
            // Read later by PrepareAndPersistAuditTrailEntry. It decides whether the stored row of
            // an updated or deleted object is reloaded with every property and relation listed
            // explicitly, or with a plain select.
            context.auditTrailReloadDataOfDeletedObject = settings.AuditTrailReloadDataOfDeletedObject;
            // Certificates are kept only when unsigned scripts are not allowed. Otherwise
            // Certificates stays null.
            if (!context.AllowUnsignedScripts)
            {
                context.Certificates = settings.Certificates;
            }

            // True for both the XAML and the database-loaded model. In both cases system mode is
            // on during the installation and check steps below and is switched off again near the
            // end of Create.
            bool modelHasNoDatabaseModel = settings.Model == null;
            if (modelHasNoDatabaseModel)
            {
                context.EnableSystemMode();
            }

            // An unfrozen model gets change tracking on before the XAML deserialization and
            // installation steps. Tracking is switched off again only where the model is frozen
            // below.
            if (!context.Model.IsFrozen)
            {
               context.Model.TrackChanges = true;
            }

            if (settings.InitializationXamlModelStream != null)
            {
                // Only for a model read from XAML: its elements are queued as create operations,
                // then handed to DbClient.DeserializeModel while tracking is on.
                context.Model.EnqueueModelCreateOperations();
                context.DbClient.DeserializeModel(context.Model);
            }

            // Installation and the version check are exclusive here. When missing system entities
            // are installed, PerformVersionCheck is not evaluated.
            if (settings.InstallMissingSystemEntities)
            {
                var installationManager = InstallationManager.Create(context, context.Model, null);
                // The embedded XAML lists the system entity installation groups.
                // InstallMissingUpdateBatches applies only the batches the database lacks.
                using (Stream installSystemEntitiesStream = typeof(DaldaVia.Data.Database.DbClient).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemEntities.xaml"))
                {
                    var components = XamlServices.Load(installSystemEntitiesStream) as InstallationGroup;
                    installationManager.InstallMissingUpdateBatches(components.Components, null);
                }
            }
            else if (settings.PerformVersionCheck)
            {
                // A failed version check disposes the client only when Create built it, because
                // the caller never receives this context. A caller-supplied client is left to its
                // owner, and the exception is rethrown.
                try
                {
                    context.PerformSystemBatchChecks();
                }
                catch (VersionCheckException)
                {
                    // we have to dispose the dbClient in this case.
                    if (settings.DbClient == null)
                    {
                        context.dbClient.Dispose();
                    }
                    throw;
                }
            }

            // The model stays unfrozen and keeps tracking changes only for a server context whose
            // model is in sync mode. For example, a Client context, or a Server context outside
            // sync, gets a frozen model.
            if (settings.DataContextType != DataContextType.Server || !context.Model.IsSyncMode)
            {
                if (!context.Model.IsFrozen)
                {
                    context.Model.Freeze();
                    context.Model.TrackChanges = false;
                }
            }

            // Undoes the EnableSystemMode above, so a context leaves Create outside system mode
            // when Create itself turned that mode on.
            if (modelHasNoDatabaseModel)
            {
                context.DisableSystemMode();
            }

            // DataContextType is assigned only now. GetWritableModel, called earlier in Create,
            // therefore never sees Client and never refuses during creation.
            context.DataContextType = settings.DataContextType;

            // producing a valid environment
            if (settings.Environment != null)
            {
                // A supplied environment is forked onto this context through CloneForFork.
                // Otherwise one is built from the client's user account, and InitializeEnvironment
                // stores it in the field itself because it is called during creation.
                context.Environment = settings.Environment.CloneForFork(context);
            }
            else if (!settings.SkipDbClientCreation)
            {
                context.environment = InitializeEnvironment(context, context.DbClient.UserAccountId, true);
            }

            // Localizations are prepared only when a localizer exists and the settings ask for it,
            // and only after the environment is in place.
            if (context.Localizer != null && settings.PrepareLocalizations)
            {
                context.Localizer.PrepareLocalizations(context);
            }

            // The original user comes from the settings when a non-empty id is given, and
            // otherwise from the new environment's current user. These values go into every audit
            // entry and are not changed by impersonation.
            if (settings.OriginalUserDetailUuid.HasValue && settings.OriginalUserDetailUuid.Value != Guid.Empty)
            {
                context.originalUserDetailUuid = settings.OriginalUserDetailUuid.Value;
                context.originalUsername = settings.OriginalUsername;
            }
            else if (context.Environment != null && context.Environment.CurrentUser != null)
            {
                // Direct cast: APP_UserDetailUuid must hold a Guid here, or the cast throws.
                context.originalUserDetailUuid = (Guid)context.Environment.CurrentUser.GetMember("APP_UserDetailUuid");
                context.originalUsername = context.Environment.CurrentUser.GetMember("APP_Username") as String;
            }

            return context;
        }

        /// <summary>
        /// A delegate for fallback retrieving an endpoint address.
        /// </summary>
        internal static Func<string> GetFallbackEndpointAddress { get; set; }

        /// <summary>
        /// Initializes a new instance of a DataContext.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The plain password.</param>
        /// <param name="endpointName">The endpoint name.</param>
        /// <param name="settings">DataContext settings for further configuration of the DataContext for e.g. different localization.</param>
        /// <param name="endpointAddress">Optional. The Windows Azure routing service address.</param>
        /// <returns>
        /// The new data context
        /// </returns>
        /// <remarks>
        /// If connecting to an on-premise DaldaVia database, the <paramref name="endpointAddress"/> is optional.
        /// </remarks>
        public static DataContext Create(string userName, string password, string endpointName, DataContextSettings settings, string endpointAddress = null)
        {
            // A blank endpoint address is replaced by the registered fallback delegate when one is
            // set. A null delegate leaves the address blank.
            if (string.IsNullOrWhiteSpace(endpointAddress) && GetFallbackEndpointAddress != null)
            {
                endpointAddress = GetFallbackEndpointAddress();
            }

            // The routing service turns the credentials into connection information: connection
            // string, tenant, blob storage values and user account id. GetSettings then copies
            // that information into server settings.
            var connectionInformation = LegacyConnectionInformation.GetRoutingService(endpointAddress, userName, password).GetConnectionInformation(userName, password);
            settings = GetSettings(connectionInformation, settings);

            // When the relaxed validation flag is set, TrustServerCertificate is switched back on
            // after GetSettings turned it off. The server certificate then is not validated for
            // this connection.
            if(MagicKeyHelper.HasRelaxedAzureSSLValidation)
            {
                var connectionString = new SqlConnectionStringBuilder(settings.DbClientSettings.ConnectionString);
                connectionString.TrustServerCertificate = MagicKeyHelper.HasRelaxedAzureSSLValidation;
                settings.DbClientSettings.ConnectionString = connectionString.ConnectionString;
            }

            // Continues through the settings-based Create, which validates that DbClientSettings,
            // now filled in, is the only client source.
            DataContext dataContext = Create(settings);
            return dataContext;
        }

        /// <summary>
        /// Fills the given settings, or a new instance for null, from routing-service connection
        /// information. Existing DbClientSettings are kept and overwritten field by field, and the
        /// result is always a Server context with the version check on and system installation off.
        /// </summary>
        public static DataContextSettings GetSettings(WebManagementService.ConnectionInformation connectionInformation, DataContextSettings settings)
        {
            if (settings == null)
            {
                settings = new DataContextSettings();
            }

            var connectionString = new SqlConnectionStringBuilder(connectionInformation.ConnectionString);
            // Encryption is always required and the server certificate must validate. Create may
            // relax the certificate check afterwards.
            connectionString.Encrypt = (SqlConnectionEncryptOption)(true);
            connectionString.TrustServerCertificate = false;

            if (settings.DbClientSettings == null)
            {
                settings.DbClientSettings = new DbClientSettings();
            }

            // The provider name is fixed to the Microsoft.Data.SqlClient provider, matching the
            // SqlConnectionStringBuilder used to build the connection string.
            settings.DbClientSettings.ProviderName = "Microsoft.Data.SqlClient";
            settings.DbClientSettings.ConnectionString = connectionString.ConnectionString;
            settings.DbClientSettings.AzureBlobStorageAccountName = connectionInformation.BlobStorageAccountName;
            settings.DbClientSettings.AzureSharedAccessKey = connectionInformation.SharedAccessKey;
            settings.DbClientSettings.TenantSchema = connectionInformation.Tenant;
            settings.DbClientSettings.PerformVersionCheck = true;
            settings.DbClientSettings.InstallMissingSystemObjects = false;
            // The user account id is what InitializeEnvironment uses to find the user detail, and
            // what EndImpersonateUser restores.
            settings.DbClientSettings.UserAccountId = connectionInformation.UserAccountId;

            settings.PerformVersionCheck = true;
            settings.InstallMissingSystemEntities = false;
            // Server type is what lets a sync-mode model stay unfrozen in Create.
            settings.DataContextType = DataContextType.Server;

            return settings;
        }

        /// <summary>
        /// Initializes a new instance of a DataContext.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The plain password.</param>
        /// <param name="endpointName">The endpoint name.</param>
        /// <param name="endpointAddress">Optional. The Windows Azure routing service address.</param>
        /// <returns>
        /// The new data context
        /// </returns>
        /// <remarks>
        /// If connecting to an on-premise DaldaVia database, the <paramref name="endpointAddress"/> is optional.
        /// </remarks>
        public static DataContext Create(string userName, string password, string endpointName, string endpointAddress)
        {
            // Starts from empty DbClientSettings, which GetSettings fills in place.
            DataContextSettings settings = new DataContextSettings
            {
                DbClientSettings = new DbClientSettings()
            };

            // Forwards to the overload that resolves the connection through the routing service.
            DataContext dataContext = Create(userName, password, endpointName, settings, endpointAddress);
            return dataContext;
        }

        /// <summary>
        /// Initializes a new instance of a DataContext.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The plain password.</param>
        /// <param name="endpointName">The endpoint name.</param>
        /// <returns>
        /// The new data context
        /// </returns>
        public static DataContext Create(string userName, string password, string endpointName)
        {
            DataContextSettings settings = new DataContextSettings
            {
                DbClientSettings = new DbClientSettings()
            };

            // Forwards with a null endpoint address, so the fallback address delegate can supply
            // one.
            DataContext dataContext = Create(userName, password, endpointName, (string)null);
            return dataContext;
        }

        /// <summary>
        /// Creates a data context with these credentials.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The plain password.</param>
        /// <returns>
        /// The new data context
        /// </returns>
        public static DataContext Create(string userName, string password)
        {
            // Uses an empty endpoint name and a null address, leaving the address to the fallback
            // delegate.
            DataContext dataContext = Create(userName, password, string.Empty, (string)null);
            return dataContext;
        }

        [Obsolete]
        public static WebManagementService.VersionInformationOverview GetVersionInformation(string userName, string password, string endpointName, string endpointAddress = null)
        {
            // Always throws NotSupportedException, whatever the arguments.
            throw new NotSupportedException();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a collection of entity object by a query asynchronoulsy.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>An observable sequence of the entity objects that match the query.</returns>
        public IObservable<EntityObject> SelectAsync(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Wraps the synchronous Select in a delegate so its BeginInvoke and EndInvoke pair can
            // become an observable through Observable.FromAsyncPattern.
            var selectWithParamsFunc = new SelectWithParams(Select);

            Func<string, IEnumerable<QueryParameter>, SelectCache, IObservable<ICollection<EntityObject>>> selectAsyncFunc =
                Observable.FromAsyncPattern<string, IEnumerable<QueryParameter>, SelectCache, ICollection<EntityObject>>(selectWithParamsFunc.BeginInvoke, selectWithParamsFunc.EndInvoke);

            // Defer postpones the database call until subscription, and every new subscription
            // runs the query again. The second from flattens the returned collection into single
            // elements.
            var selectAsyncResult = from t in Observable.Defer(() =>
                selectAsyncFunc(query, queryParameters, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        /// <summary>
        /// Overload for async queries thos pass the query as an AST-Element
        /// </summary>
        /// <param name="query">The AST query representation's root node.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns></returns>
        public IObservable<EntityObject> SelectAsync(Query query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // The AST is converted back to query text and run through the string overload.
            return SelectAsync(query.ToTCQL(), queryParameters, cache);
        }

        /// <summary>
        /// For an async behavior, too.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns></returns>
        public IObservable<EntityObject> SelectSingleAsync(string query, SelectCache cache = null)
        {
            // Emits exactly one value, which is null when no row matches, rather than an empty
            // sequence.
            var selectSingle = new SelectSingle(SelectSingle);

            Func<string, SelectCache, IObservable<EntityObject>> selectSingleAsyncFunc =
                                                           Observable.FromAsyncPattern<string, SelectCache, EntityObject>(
                                                           selectSingle.BeginInvoke, selectSingle.EndInvoke);

            // Defer makes each subscription run a fresh single-row select.
            var selectSingleAsyncResult = from t in Observable.Defer(() =>
                                           selectSingleAsyncFunc(query, cache))
                                          select t;

            return selectSingleAsyncResult;
        }

        /// <summary>
        /// For an async behavior, too.
        /// </summary>
        /// <param name="query">The AST query representation's root node.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <returns></returns>
        public IObservable<EntityObject> SelectSingleAsync(Query query, IEnumerable<QueryParameter> queryParameters)
        {
            // Forwards to the string overload with parameters and no cache.
            return SelectSingleAsync(query.ToTCQL(), queryParameters);
        }

        /// <summary>
        /// For an async behavior, too.
        /// </summary>
        /// <param name="query"></param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns></returns>
        public IObservable<EntityObject> SelectSingleAsync(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Same Begin/End wrapping, for the parameterised SelectSingle that limits the query to
            // one row.
            var selectSingleWithParamsFunc = new SelectSingleWithParams(SelectSingle);

            Func<string, IEnumerable<QueryParameter>, SelectCache, IObservable<EntityObject>> selectSingleAsyncfunc =
                Observable.FromAsyncPattern<string, IEnumerable<QueryParameter>, SelectCache, EntityObject>(
                selectSingleWithParamsFunc.BeginInvoke, selectSingleWithParamsFunc.EndInvoke);

            var selectSingleAsyncResult = from t in Observable.Defer(() =>
                                           selectSingleAsyncfunc(query, queryParameters, cache))
                                          select t;

            return selectSingleAsyncResult;
        }

        /// <summary>
        /// Returns a collection of entity objects with a maximum of the specified number of rows.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="rowCount">The maximum number of rows to be returned by this viewer.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <remarks>
        /// If you do not wish to impose a row limit, set the parameter rowCount to int.MaxValue.
        /// </remarks>
        /// <returns>An observable sequence of the entity objects that match the query.</returns>
        public IObservable<EntityObject> SelectTopAsync(string query, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Wraps the parameterised SelectTop. rowCount is passed through as the MaxRowCount of
            // the select settings.
            var selectTopWithParamsFunc = new SelectTop(SelectTop);

            Func<string, int, IEnumerable<QueryParameter>, SelectCache, IObservable<ICollection<EntityObject>>> selectTopAsyncFunc =
                Observable.FromAsyncPattern<string, int, IEnumerable<QueryParameter>, SelectCache, ICollection<EntityObject>>(
                selectTopWithParamsFunc.BeginInvoke, selectTopWithParamsFunc.EndInvoke);

            // Each subscription runs the query once and emits at most rowCount elements, one by
            // one.
            var selectAsyncResult = from t in Observable.Defer(() =>
                                       selectTopAsyncFunc(query, rowCount, queryParameters, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        /// <summary>
        /// Returns a collection of entity objects by an QueryExample-Object
        /// </summary>
        /// <param name="entityObject"> An Objekt that holds restrictions that are expected to be sufficient to maximum identify one (at least one)
        ///                             expected entity objects.</param>
        /// <returns>An observable sequence of the entity objects that match the query.</returns>
        public IObservable<EntityObject> SelectSingleAsync(IEntityObject entityObject)
        {
            // Related objects are not included.
            return SelectSingleAsync(entityObject, false);
        }

        /// <summary>
        /// Returns a collection of entity objects by an QueryExample-Object
        /// </summary>
        /// <param name="entityObject"> An Objekt that holds restrictions that are expected to be sufficient to maximum identify one (at least one)
        ///                             expected entity objects.</param>
        /// <param name="autoIncludeRelations">Indicate if relations in EntityObject should be included.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// An observable sequence of the entity objects that match the query.
        /// </returns>
        public IObservable<EntityObject> SelectSingleAsync(IEntityObject entityObject, bool autoIncludeRelations, SelectCache cache = null)
        {
            // Uses the by-example SelectSingle. That lookup uses only the example's entity name
            // and ObjectUuid, not its other values.
            var selectByExample = new SelectByExample(SelectSingle);

            Func<IEntityObject, bool, SelectCache, IObservable<EntityObject>> selectByExampleAsyncFunc =
                Observable.FromAsyncPattern<IEntityObject, bool, SelectCache, EntityObject>(selectByExample.BeginInvoke, selectByExample.EndInvoke);

            // Emits the single found object, or null, once the deferred select finishes.
            var selectSingleByExampleAsyncResult = from t in Observable.Defer(() =>
                                                    selectByExampleAsyncFunc(entityObject, autoIncludeRelations, cache))
                                                   select t;

            return selectSingleByExampleAsyncResult;
        }

        /// <summary>
        /// Returns a collection of entity objects with a maximum of the specified number of rows.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="rowCount">The maximum number of rows to be returned by this viewer.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <remarks>
        /// If you do not wish to impose a row limit, set the parameter rowCount to int.MaxValue.
        /// </remarks>
        /// <returns>An observable sequence of the entity objects that match the query.</returns>
        public IObservable<EntityObject> SelectTopAsync(string query, int rowCount, SelectCache cache = null)
        {
            // Reuses the SelectTop delegate type and passes an empty parameter array, so the
            // parameterised overload runs without parameters.
            var selectTopWithParamsFunc = new SelectTop(SelectTop);

            Func<string, int, QueryParameter[], SelectCache, IObservable<ICollection<EntityObject>>> selectTopAsyncFunc =

                Observable.FromAsyncPattern<string, int, QueryParameter[], SelectCache, ICollection<EntityObject>>(selectTopWithParamsFunc.BeginInvoke, selectTopWithParamsFunc.EndInvoke);

            var selectAsyncResult = from t in Observable.Defer(() =>
                                       selectTopAsyncFunc(query, rowCount, new QueryParameter[] { }, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        /// <summary>
        /// Reads the localized text values for the given entity. If the text values are already
        /// stored in the cache, they will be read from the cache. Otherwise they will be loaded
        /// and stored in the cache.
        /// </summary>
        /// <param name="entityObject">The entity to store the value for.</param>
        public void ReadLocalizedTextValues(EntityObject entityObject)
        {
            // Delegates to the client, where the cache lookup and loading described above take
            // place.
            DbClient.ReadLocalizedTextValues(entityObject);
        }

        /// <summary>
        /// Initializes the localized text value collection of the given entity.
        /// </summary>
        /// <param name="entityObject">The entity object for which to initialize the localized text value collection.</param>
        public void InitializeLocalizedTextValues(EntityObject entityObject)
        {
            // Guarded by IsNew: an object loaded from the database throws instead of receiving an
            // empty collection.
            if (!entityObject.IsNew)
            {
                throw new InvalidOperationException("Cannot initialize the localized text value collection of an object that has been loaded from the database. Use 'ReadLocalizedTextValues' instead.");
            }

            // The new collection is attached to the object and replaces any collection it carried.
            entityObject.LocalizedPropertyValues = DaldaVia.Data.Localization.LocalizedTextPropertyCollection.Create(entityObject);
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as string.
        /// </summary>
        /// <param name="query">The query as a string.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> Select(string query, SelectCache cache = null)
        {
            // No MaxRowCount is set, so every matching row is returned. The current Environment is
            // handed to the client with the query.
            return DbClient.Select(query, Model, new SelectSettings { Environment = Environment }, (IEnumerable<QueryParameter>)null, cache);
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as AST.
        /// </summary>
        /// <param name="query">The query represented by its AST root node.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> Select(Query query, SelectCache cache = null)
        {
            // The AST is converted to query text and run through the string overload.
            return Select(query.ToTCQL(), cache);
        }

        /// <summary>
        /// Returns a collection of entity objects with a maximum of the specified number of rows.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="rowCount">The maximum number of rows to be returned by this viewer.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <remarks>
        /// If you do not wish to impose a row limit, set the parameter rowCount to int.MaxValue.
        /// </remarks>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> SelectTop(string query, int rowCount, SelectCache cache = null)
        {
            // rowCount becomes MaxRowCount, so int.MaxValue effectively means no limit.
            return DbClient.Select(query, Model, new SelectSettings { MaxRowCount = rowCount, Environment = Environment }, (IEnumerable<QueryParameter>)null, cache);
        }

        /// <summary>
        /// Selects the result using query parameters from a dictionary object.
        /// </summary>
        /// <param name="parameters">A dictionary containing the parameters.</param>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> SelectWithParameters(IEnumerable<KeyValuePair<object, object>> parameters)
        {
            // ProcessDlrQueryCollection splits the script dictionary into the query text, an
            // optional RowCount (-1 when missing) and the query parameters.
            string query;
            int rowCount;
            IEnumerable<QueryParameter> queryParameters = ProcessDlrQueryCollection(parameters, out query, out rowCount);
            // A missing RowCount (-1) runs an unlimited Select; any other value, including 0,
            // becomes a row limit. For example, {"Query": q, "RowCount": 5, "@Id": id} calls
            // SelectTop(q, 5, [@Id]).
            if (rowCount < 0)
            {
                return Select(query, queryParameters);
            }
            else
            {
                return SelectTop(query, rowCount, queryParameters);
            }
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as string.
        /// </summary>
        /// <param name="query">The query as a string.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> Select(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Routes through the internal overload, which writes this context's Environment into
            // the fresh settings again before querying.
            return Select(query, queryParameters, new SelectSettings { Environment = Environment }, cache);
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as AST.
        /// </summary>
        /// <param name="query">The query represented by its AST root node.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> Select(Query query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // The AST is converted to text first, so string and AST queries take the same path.
            return Select(query.ToTCQL(), queryParameters, cache);
        }

        /// <summary>
        /// Returns a collection of entity objects with a maximum of the specified number of rows.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="rowCount">The maximum number of rows to be returned by this viewer.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <remarks>
        /// If you do not wish to impose a row limit, set the parameter rowCount to int.MaxValue.
        /// </remarks>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public ICollection<EntityObject> SelectTop(string query, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Same as the unparameterised SelectTop, with the parameters handed to the client.
            return DbClient.Select(query, Model, new SelectSettings { MaxRowCount = rowCount, Environment = Environment }, queryParameters, cache);
        }

        /// <summary>
        /// Returns the single entity object that matches the passed query.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        public EntityObject SelectSingle(string query, SelectCache cache = null)
        {
            // Forwards with no parameters.
            return SelectSingle(query, (IEnumerable<QueryParameter>)null, cache);
        }

        /// <summary>
        /// Returns the single entity object that matches the passed query.
        /// </summary>
        /// <param name="query">The query as AST.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        public EntityObject SelectSingle(Query query, SelectCache cache = null)
        {
            // The AST is converted to text and run through the string overload.
            return SelectSingle(query.ToTCQL(), cache);
        }

        /// <summary>
        /// Selects the single result using query parameters from a dictionary object.
        /// </summary>
        /// <param name="parameters">A dictionary containing the parameters.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        public EntityObject SelectSingleWithParameters(IEnumerable<KeyValuePair<object, object>> parameters)
        {
            string query;
            int rowCount;
            // RowCount is parsed but not used, because a single select always limits the query to
            // one row.
            IEnumerable<QueryParameter> queryParameters = ProcessDlrQueryCollection(parameters, out query, out rowCount);

            // Returns the first row or null.
            return SelectSingle(query, queryParameters);
        }

        /// <summary>
        /// Selects the single result using query parameters from a dictionary object.
        /// </summary>
        /// <param name="parameters">A dictionary containing the parameters.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        public IObservable<EntityObject> SelectSingleWithParametersAsync(IEnumerable<KeyValuePair<object, object>> parameters)
        {
            string query;
            int rowCount;
            // Only the query and the parameters feed the asynchronous single select; any RowCount
            // entry is parsed and dropped.
            IEnumerable<QueryParameter> queryParameters = ProcessDlrQueryCollection(parameters, out query, out rowCount);
            return SelectSingleAsync(query, queryParameters);
        }

        /// <summary>
        /// Returns the single entity object that matches the passed query.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        public EntityObject SelectSingle(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // MaxRowCount 1 means the first row in the query's order is returned. Several matching
            // rows are not an error.
            ICollection<EntityObject> entityObjects = DbClient.Select(query, Model, new SelectSettings { MaxRowCount = 1, Environment = Environment }, queryParameters, cache);

            // An empty result gives null rather than an exception.
            return entityObjects.Count > 0 ? entityObjects.First() : null;
        }

        /// <summary>
        /// Returns the single entity object that matches the passed query.
        /// </summary>
        /// <param name="query">The query as AST.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        public EntityObject SelectSingle(Query query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // The AST is converted to text, then handled by the string overload.
            return SelectSingle(query.ToTCQL(), queryParameters, cache);
        }

        /// <summary>
        /// Returns a collection of entity objects by an QueryExample-Object.
        /// </summary>
        /// <param name="entityObject">An Objekt that holds restrictions that are expected to be sufficient to maximum identify one (at least one)
        /// expected entity objects.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>
        /// A collection of entity objects that match the passed query.
        /// </returns>
        public EntityObject SelectSingle(IEntityObject entityObject, SelectCache cache = null)
        {
            // Related objects are not included.
            return SelectSingle(entityObject, false, cache);
        }

        /// <summary>
        /// Returns a collection of entity objects by an QueryExample-Object
        /// </summary>
        /// <param name="entityObject"> An Objekt that holds restrictions that are expected to be sufficient to maximum identify one (at least one)
        ///                             expected entity objects.</param>
        /// <param name="autoIncludeRelations">Indicate if relations in EntityObject should be included.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>A collection of entity objects that match the passed query.</returns>
        public EntityObject SelectSingle(IEntityObject entityObject, bool autoIncludeRelations, SelectCache cache = null)
        {
            string query;
            SelectSettings settings;
            QueryParameter[] parameters;

            // Builds a select by ObjectUuid for the example's entity, limited to one row.
            // IncludeAll follows autoIncludeRelations. It reads the environment field, which holds
            // the same value as the Environment property.
            GenerateSelectSingleQuery(entityObject, environment, autoIncludeRelations, out query, out settings, out parameters);
            
            ICollection<EntityObject> entityObjects = DbClient.Select(query, Model, settings, parameters, cache);

            // Null when no row has that id, for example when the object was deleted or never
            // saved.
            return entityObjects.Count > 0 ? entityObjects.First() : null;
        }

        /// <summary>
        /// Saves the given model into the database.
        /// </summary>
        /// <param name="model">The model to save.</param>
        public void SaveModel(Model model)
        {
            // Guid.Empty means "no sync source". The private overload also runs the admin role
            // check.
            SaveModel(model, Guid.Empty);
        }

        /// <summary>
        /// Saves the given model into the database. Performs a validation on the model to detect issues beforehand.
        /// </summary>
        /// <param name="model">The model to save.</param>
        public void SaveModelIfValid(Model model)
        {
            // Validate adds its messages to the list. The model is saved only when no message was
            // added.
            IList<PropertyValidationMessage> validationMessages = new List<PropertyValidationMessage>();
            model.Validate(ref validationMessages, true);

            // One message throws a single ValidationException. Several messages throw the first as
            // the message, with all of them wrapped in an AggregateException as the inner
            // exception.
            if (validationMessages.Count == 1)
            {
                throw new ValidationException(validationMessages.First().ToString());
            }

            if (validationMessages.Count > 1)
            {
                throw new ValidationException(validationMessages.First().ToString(), new AggregateException(validationMessages.Select(m => new ValidationException(m.ToString()))));
            }

            SaveModel(model);
        }

        /// <summary>
        /// Refreshes the model if the locally cached model is dirty.
        /// This method checks it's necessity by locally compare the model's version with the server's version.
        /// </summary>
        public void RefreshModel()
        {
            // Compares the model version stored locally in the database with the version this
            // Model was loaded at. Equal versions skip the reload.
            if (dbClient.GetLocalModelVersion() != Model.LocalModelVersion)
            {
                EnforceRefreshModel();
            }
        }

        /// <summary>
        /// Refreshes the model (performs all neccessary locally database operations) regardless of dirtyness.
        /// </summary>
        public void EnforceRefreshModel()
        {
            // A new model is deserialized, given the old model's flags, and only then assigned to
            // Model. Code still holding the old instance keeps seeing the old model.
            Model model = new Model();
            // Tracking is copied before deserialization, so the new model loads in the same
            // tracking state as the old one.
            model.TrackChanges = Model.TrackChanges;
            dbClient.DeserializeModel(model);
            // Freezing is applied after the new model has been filled, matching the frozen state
            // of the old one.
            if (Model.IsFrozen)
            {
                model.Freeze();
            }
            model.IsSystemMode = Model.IsSystemMode;
            model.IsSyncMode = Model.IsSyncMode;
            model.GenerateClrProperties = Model.GenerateClrProperties;
            Model = model;

            // The environment is rebuilt against the new model when a user is logged on, but not
            // in sync mode.
            if (Environment != null && Environment.CurrentUser != null && !Model.IsSyncMode)
            {
                RefreshEnvironment();
            }
        }

        /// <summary>
        /// Returns a local writable copy of the model.
        /// </summary>
        /// <returns>
        /// The local writable model.
        /// </returns>
        public Model GetWritableModel()
        {
            // Outside synchronization, which makes it throw for a client context.
            return GetWritableModel(false);
        }

        /// <summary>
        /// Saves an <see cref="EntityObject"/> into the database.
        /// </summary>
        /// <param name="entityObject">The entity object to save.</param>
        public void SaveObject(EntityObject entityObject)
        {
            // Null settings means triggers run and permissions are checked.
            SaveObject(entityObject, null);
        }

        /// <summary>
        /// Saves an <see cref="EntityObject"/> into the database.
        /// </summary>
        /// <param name="entityObject">The entity object to save.</param>
        /// <param name="settings">The save settings</param>
        public void SaveObject(EntityObject entityObject, SaveSettings settings)
        {
            if (entityObject == null)
            {
                throw new ArgumentException("Value cannot be null", "entityObject");
            }

            // An object that was created and deleted without ever being stored has nothing to
            // write. The call returns before any transaction, trigger or flag snapshot.
            if (!entityObject.HasBeenPersisted && entityObject.IsDeleted)
            {
                return;
            }

            // Cache possibly changed states to restore them if an exception (including delegate exception) occurs. 
            // Reason is, states are reset after the objects was saved to the database. Furthermore states must be cached per entity object as they
            // may change for dependent objects, too (references trigger the saving of referenced objects).
            var crudState = new { entityObject.IsNew, entityObject.IsChanged, entityObject.IsDeleted };

            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                // The whole save, including the triggers and any saves the triggers make through
                // this context, runs inside this client transaction.
                DbClient.BeginTransaction();

                // For example, a new object gives OnInsert, a changed one OnUpdate, and one marked
                // deleted OnDelete. The trigger filters below keep triggers whose ExecutionTime
                // flags include this value.
                TriggerExecutionTime executionTime = GetExecutionTime(entityObject);
                EntityObject[] instances = new EntityObject[] { entityObject };
                TriggerArgs triggerArgs = null;

                // Both trigger lists are lazy queries over the entity's PreSaveTriggers and
                // PostSaveTriggers, limited to enabled triggers for this execution time.
                // SkipTriggerExecution replaces both with the empty collection.
                var preSaveBeforeTriggers = settings == null || !settings.SkipTriggerExecution ? entityObject.Entity.PreSaveTriggers.Where(t => !t.IsDisabled && (t.ExecutionTime & executionTime) == executionTime) : Trigger.EmptyCollection;
                var preSaveAfterTriggers = settings == null || !settings.SkipTriggerExecution ? entityObject.Entity.PostSaveTriggers.Where(t => !t.IsDisabled && (t.ExecutionTime & executionTime) == executionTime) : Trigger.EmptyCollection;
                // Defaults used when the triggers do not agree on one set of directives: no
                // include clause, and relations included automatically.
                string includeClause = null;
                bool autoIncludeRelations = true;
                // Whether TriggerArgs are built depends on the union of both lists. With no
                // matching trigger, triggerArgs stays null and ExecuteTriggers does nothing.
                var intersectedTriggers = preSaveBeforeTriggers.Union(preSaveAfterTriggers);
                if (intersectedTriggers.Count() > 0)
                {
                    // trigger execution differs always - therefore, if there is only one execution path, try to provide an includeClause to use for selecting the source object
                    Trigger[] allTriggers = intersectedTriggers.ToArray();
                    // The include optimisation applies only when every trigger has an
                    // IronPythonBinding, because only that binding exposes directives.
                    Trigger[] ironPythonTriggers = allTriggers.Where(t => t.Binding is IronPythonBinding).ToArray();
                    if (allTriggers.Length == ironPythonTriggers.Length)
                    {
                        // Each trigger yields a pair of IncludeClause and AutoIncludeRelations
                        // from its directives. A missing IncludeClause gives null, and a missing
                        // AutoIncludeRelations directive counts as true.
                        var includeClauses = ironPythonTriggers.Select(t => t.Binding).Cast<IronPythonBinding>().Select(
                            b =>
                            {
                                bool autoIncludeClause = true;
                                string directiveIncludeClause = null;

                                var directives = b.GetDirectives();
                                directives.TryGetValue("IncludeClause", out directiveIncludeClause);

                                if(directives.ContainsKey("SelectSettings.AutoIncludeRelations"))
                                {
                                    // Boolean.TryParse sets the value to false when the text is
                                    // not a valid boolean, so an unparsable directive turns
                                    // automatic inclusion off.
                                    Boolean.TryParse(directives["SelectSettings.AutoIncludeRelations"], out autoIncludeClause);
                                }

                                return new Tuple<string, bool>(directiveIncludeClause, autoIncludeClause);
                            }).Distinct().ToArray();
                        // Distinct compares the tuples by value, so triggers with identical
                        // directives collapse into one pair. For example, two triggers both
                        // declaring the same IncludeClause give one pair, and that clause is used.
                        // Differing clauses give several pairs, a warning, and the defaults.
                        if (includeClauses.Length == 1)
                        {
                            includeClause = includeClauses[0].Item1;
                            autoIncludeRelations = includeClauses[0].Item2;
                        }
                        else if (includeClauses.Length > 1)
                        {
                            Logger.Write(LogLevel.Warning, "Trigger include optimization for '{0}' failed because of multiple matches.", entityObject.Entity.Name);
                        }
                   }

                    // The TriggerArgs are built once and shared by the before and after triggers.
                    // They receive the context, the single instance, the execution time and the
                    // chosen include settings.
                    triggerArgs = TriggerArgs.Create(this, instances, executionTime, includeClause, autoIncludeRelations);
                }

                // Before triggers run first and can still change the object before
                // SaveObjectInternal writes it. After triggers run once the write has happened,
                // inside the same transaction.
                ExecuteTriggers(preSaveBeforeTriggers, instances, triggerArgs);
                SaveObjectInternal(entityObject, null, true, settings);
                ExecuteTriggers(preSaveAfterTriggers, instances, triggerArgs);

                // The CRUD flags are reset and HasBeenPersisted is set only after the commit
                // succeeds.
                this.DbClient.TryCommitTransaction();
                entityObject.ResetCrudStatus();
                entityObject.HasBeenPersisted = true;

                sw.Stop();
                // Logging falls back in steps: the object's ToString may throw, then the entity
                // name is tried, then a line with only the duration. A logging failure therefore
                // never fails a save that has already been committed.
                try
                {
                    Logger.Write(LogLevel.Verbose, "Save object: {0}\r\nDuration: {1} ms", entityObject.ToString(), sw.ElapsedMilliseconds);
                }
                catch
                {
                    try
                    {
                        Logger.Write(LogLevel.Verbose, "Save object: {0}\r\nDuration: {1} ms", entityObject.Entity.Name, sw.ElapsedMilliseconds);
                    }
                    catch
                    {
                        Logger.Write(LogLevel.Verbose, "Save object\r\nDuration: {0} ms", sw.ElapsedMilliseconds);
                    }
                }
            }
            catch (Exception ex)
            {
                // Restores the flags captured before the transaction, because SaveObjectInternal
                // resets them after its write even when a later trigger fails. After the rollback
                // the exception is rethrown. For DeleteObject, the snapshot was taken after
                // marking, so the object stays marked as deleted.
                entityObject.SetCrudStatus(crudState.IsNew, crudState.IsChanged, crudState.IsDeleted);
                this.DbClient.TryRollbackTransaction();

                Logger.Write(LogLevel.Error, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Saves the all changed entity objects.
        /// </summary>
        /// <param name="tracker">An object tracker that contains and provides access to all objects to be saved.</param>
        /// <returns>The number of saved objects</returns>
        public int SaveChanges(ChangeTracker tracker)
        {
            // Null throws ArgumentException with the parameter name, before any snapshot or
            // transaction.
            if (tracker == null)
            {
                throw new ArgumentException("The parameter must not be null", "tracker");
            }

            // Entities of all tracked objects. The state snapshot that follows is keyed by
            // ObjectUuid, so two tracked objects with the same id make ToDictionary throw before
            // the transaction starts.
            var trackedEntities = tracker.TrackedObjects.Select(o => o.Entity);

            // The CrudState of each entity might be touched in other dependent entities, too. 
            // Therefore, in the case of an exception, the current CRUD state has to be cached to resotre it in the exception handling.
            // As each entity might have different crud states, the cached state has to be entity related.
            var crudStates =
                tracker.TrackedObjects.ToDictionary(
                e => e.ObjectUuid,
                e => new { e.IsNew, e.IsChanged, e.IsDeleted, MemberStates = e.CopyMemberStates() });

            // Two copies of the entity order are taken, and the second is reversed so that
            // deletions visit entities in the opposite order to saves. For example, with order A,
            // B, C, saves visit A, B, C and deletions C, B, A.
            var fullModelsInClrOrder = Model.GetModelEntitiesInOrder();
            var fullModelsNotInClrOrder = Model.GetModelEntitiesInOrder();
            fullModelsNotInClrOrder.Reverse();
            // Groups every tracked object by entity name. These groups are split below into
            // insert, update and delete sets for the once triggers.
            var byModelEntityName = tracker.TrackedObjects.GroupBy(o => o.ModelEntityName).ToDictionary(g => g.Key, g => g.ToArray());

            // Writes are grouped separately for deleted and not deleted objects. An object that is
            // both new and deleted falls into the delete group, where the private SaveChanges
            // skips it.
            var deletionInstances = tracker.TrackedObjects.Where(t => t.IsDeleted);
            var saveInstances = tracker.TrackedObjects.Where(t => !t.IsDeleted);

            var eosToDeleteByModelEntity = deletionInstances.GroupBy(o => o.ModelEntityName).ToDictionary(g => g.Key, g => g.ToArray());
            var eosToSaveByModelEntity = saveInstances.GroupBy(o => o.ModelEntityName).ToDictionary(g => g.Key, g => g.ToArray());

            // Running count threaded through the private SaveChanges calls.
            int savedChanges = 0;

            try
            {
                // One transaction covers every once trigger, every per-object trigger and every
                // write of the batch.
                DbClient.BeginTransaction();

                // handle all local callbacks (aka triggers)

                var commonKeysToSave = fullModelsInClrOrder.Select(e => e.Name).Intersect(eosToSaveByModelEntity.Keys);
                // Intersect keeps the order of its first sequence. Only entities that actually
                // have objects to save or delete are visited, in model order for saves and
                // reversed model order for deletions.
                var commonKeysToDelete = fullModelsNotInClrOrder.Select(e => e.Name).Intersect(eosToDeleteByModelEntity.Keys);

                // Per-entity lookups filled in the next loop. Every tracked entity name gets an
                // entry in all six dictionaries, so the later lookups by name never miss.
                Dictionary<string, TriggerArgs> insertTriggerArgsByModelEntity = new Dictionary<string, TriggerArgs>();
                Dictionary<string, TriggerArgs> updateTriggerArgsByModelEntity = new Dictionary<string, TriggerArgs>();
                Dictionary<string, TriggerArgs> deleteTriggerArgsByModelEntity = new Dictionary<string, TriggerArgs>();
                Dictionary<string, EntityObject[]> eosToInsertByModelEntity = new Dictionary<string, EntityObject[]>();
                Dictionary<string, EntityObject[]> eosToUpdateByModelEntity = new Dictionary<string, EntityObject[]>();
                Dictionary<string, EntityObject[]> eosToDeleteOnceByModelEntity = new Dictionary<string, EntityObject[]>();

                // Each entity's objects are sorted into insert (IsNew), update (changed but not
                // new) and delete (IsDeleted) sets. A new object that is also deleted lands in
                // both the insert and the delete set.
                foreach (var modelEntityName in trackedEntities.Select(m => m.Name).Distinct())
                {
                    EntityObject[] eosToInsert = byModelEntityName[modelEntityName].Where(o => o.IsNew).ToArray();
                    EntityObject[] eosToUpdate = byModelEntityName[modelEntityName].Where(o => o.IsChanged && !o.IsNew).ToArray();
                    EntityObject[] eosToDeleteOnce = byModelEntityName[modelEntityName].Where(o => o.IsDeleted).ToArray();

                    // associated source for once triggers
                    if (Model.Entities[modelEntityName].Triggers.Any(t => !t.IsDisabled && t.ExecutionTime.HasFlag(TriggerExecutionTime.OnInsert)))
                    {
                        insertTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Create(this, eosToInsert, TriggerExecutionTime.OnInsert, null, true));
                    }
                    else
                    {
                        insertTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Empty);
                    }
                    if (Model.Entities[modelEntityName].Triggers.Any(t => !t.IsDisabled && t.ExecutionTime.HasFlag(TriggerExecutionTime.OnUpdate)))
                    {
                        updateTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Create(this, eosToUpdate, TriggerExecutionTime.OnUpdate, null, true));
                    }
                    else
                    {
                        updateTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Empty);
                    }
                    if (Model.Entities[modelEntityName].Triggers.Any(t => !t.IsDisabled && t.ExecutionTime.HasFlag(TriggerExecutionTime.OnDelete)))
                    {
                        deleteTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Create(this, eosToDeleteOnce, TriggerExecutionTime.OnDelete, null, true));
                    }
                    else
                    {
                        deleteTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Empty);
                    }

                    // The sets are stored even when they are empty. ExecuteTriggers skips empty
                    // sets itself.
                    eosToInsertByModelEntity.Add(modelEntityName, eosToInsert);
                    eosToUpdateByModelEntity.Add(modelEntityName, eosToUpdate);
                    eosToDeleteOnceByModelEntity.Add(modelEntityName, eosToDeleteOnce);
                }

                // Before-save once triggers of every entity run before any object is written.
                foreach (var modelEntityName in trackedEntities.Select(m => m.Name).Distinct())
                {
                    ExecuteOnceTriggers(TriggerType.BeforeSave, modelEntityName, eosToInsertByModelEntity[modelEntityName], eosToUpdateByModelEntity[modelEntityName], eosToDeleteOnceByModelEntity[modelEntityName], insertTriggerArgsByModelEntity[modelEntityName], updateTriggerArgsByModelEntity[modelEntityName], deleteTriggerArgsByModelEntity[modelEntityName]);
                }

                // Since this might be the outermost factory method call, it sorts the passed objects in order to avoid foreign key violations during save operations.
                foreach (var modelEntityName in commonKeysToSave)
                {
                    EntityObject[] eos = eosToSaveByModelEntity[modelEntityName];
                    // Within one entity, objects are sorted topologically by their relations to
                    // each other and the order is reversed for saving. Deletions use the
                    // unreversed order, so related objects of one entity are written and removed
                    // in opposite orders.
                    eos = EntityObjectRelationSort.Topological(eos).Reverse().ToArray();
                    // The private overload runs the per-object triggers and SaveObjectInternal for
                    // each object and returns the updated count.
                    savedChanges = SaveChanges(eos, savedChanges, modelEntityName);
                }

                foreach (var modelEntityName in commonKeysToDelete)
                {
                    EntityObject[] eos = eosToDeleteByModelEntity[modelEntityName];
                    // The delete set uses the topological order as is, the opposite of the save
                    // order above.
                    eos = EntityObjectRelationSort.Topological(eos).ToArray();
                    savedChanges = SaveChanges(eos, savedChanges, modelEntityName);
                }

                // After-save once triggers run after every write but before the commit, so
                // whatever they change joins the same transaction.
                foreach (var modelEntityName in trackedEntities.Select(m => m.Name).Distinct())
                {
                    ExecuteOnceTriggers(TriggerType.AfterSave, modelEntityName, eosToInsertByModelEntity[modelEntityName], eosToUpdateByModelEntity[modelEntityName], eosToDeleteOnceByModelEntity[modelEntityName], insertTriggerArgsByModelEntity[modelEntityName], updateTriggerArgsByModelEntity[modelEntityName], deleteTriggerArgsByModelEntity[modelEntityName]);
                }

                // Flags are reset on every tracked object only after a successful commit.
                DbClient.TryCommitTransaction();

                tracker.TrackedObjects.ToList().ForEach(eo =>
                {
                    eo.ResetCrudStatus();
                    eo.HasBeenPersisted = true;
                });
            }
            catch (Exception e)
            {
                // On failure, every tracked object gets back the CRUD flags and member states
                // captured before the transaction, since nested saves and triggers may have
                // changed them. The rollback follows, and the exception is rethrown.
                foreach (EntityObject entityObject in tracker.TrackedObjects)
                {
                    var crudState = crudStates[entityObject.ObjectUuid];
                    entityObject.SetCrudStatus(crudState.IsNew, crudState.IsChanged, crudState.IsDeleted);
                    entityObject.RestoreMemberStates(crudState.MemberStates);
                }

                DbClient.TryRollbackTransaction();

                Logger.Write(LogLevel.Error, e.Message);
                throw;
            }

            // Counts the objects that went through the private SaveChanges. Objects that were new
            // and deleted are skipped and not counted.
            return savedChanges;
        }

        /// <summary>
        /// Marks an entity object as deleted an saves it.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        public void DeleteObject(EntityObject entityObject)
        {
            // The object is marked before the save. Because SaveObject snapshots the flags after
            // this mark, a failed delete leaves the object still marked as deleted.
            entityObject.MarkAsDeleted();
            this.SaveObject(entityObject);
        }

        /// <summary>
        /// Resolves script member names. Names starting with Create become entity factories, a
        /// fixed set of names become delegates or values bound to this context, and anything else
        /// goes to the base implementation.
        /// </summary>
        public override object GetMember(string name)
        {
            // Ordinal prefix test. The text after the six characters of "Create" must be an entity
            // in the model; for example, "CreateAPP_UserDetail" looks up "APP_UserDetail".
            if (name.StartsWith("Create", StringComparison.Ordinal))
            {
                string entityName = name.Substring(6);
                if (Model.Entities.Contains(entityName))
                {
                    // Arguments are an optional leading Guid used as the new id, then an optional
                    // initial-property dictionary. For example, (guid) uses that id, (dict) uses
                    // Guid.Empty and the dictionary, and (guid, dict) uses both.
                    return new CreateObjectHandler(delegate (object[] p)
                    {
                        bool paramsContainsGuid = p.Length > 0 && p[0] is Guid;
                        Guid id = paramsContainsGuid ? (Guid)p[0] : Guid.Empty;
                        object initialProperties = null;

                        if (paramsContainsGuid && p.Length > 1)
                        {
                            initialProperties = p[1];
                        }
                        else if (!paramsContainsGuid && p.Length > 0)
                        {
                            initialProperties = p[0];
                        }

                        // Any value other than a key/value sequence is rejected before an object
                        // is created.
                        if (initialProperties != null && !(initialProperties is IEnumerable<KeyValuePair<object, object>>))
                        {
                            throw new ArgumentException("Initial properties must be of type IEnumerable<KeyValuePair<object, object>>");
                        }

                        // Guid.Empty is passed through when no id was given, and the object is
                        // created with the current Environment.
                        return this.Model.Entities[entityName].CreateEntityObject<EntityObject>(id, (IEnumerable<KeyValuePair<object, object>>)initialProperties, true, false, false, this.Environment);
                    });
                }
            }
            else if (name.Equals("Select"))
            {
                // Each member access returns a new delegate that calls the method, so a script
                // writes context.Select(query).
                return new Func<string, IEnumerable<EntityObject>>(
                    (query) =>
                    {
                        return Select(query);
                    });
            }
            else if (name.Equals("SelectTop"))
            {
                return new Func<string, int, IEnumerable<EntityObject>>(
                    (query, rowCount) =>
                    {
                        return SelectTop(query, rowCount);
                    });
            }
            else if (name.Equals("SelectWithParams"))
            {
                return new Func<IEnumerable<KeyValuePair<object, object>>, IEnumerable<EntityObject>>(delegate (IEnumerable<KeyValuePair<object, object>> parameters)
                {
                    return SelectWithParameters(parameters);
                });
            }
            else if (name.Equals("SelectSingle"))
            {
                // Typed to return DynamicObject so scripts can access the entity's members
                // dynamically. The value is null when nothing matches.
                return new Func<string, DynamicObject>(query =>
                {
                    return SelectSingle(query);
                });
            }
            else if (name.Equals("SelectSingleWithParams"))
            {
                return new Func<IEnumerable<KeyValuePair<object, object>>, DynamicObject>(query =>
                {
                    return SelectSingleWithParameters(query);
                });
            }
            else if (name.Equals("SelectMultipleAsync"))
            {
                // Hands the requests to SelectMultipleAsync, which fills in missing settings and
                // returns a task that completes when every query has finished.
                return new Func<QueryRequest[], CancellationToken, Task>((queries, cancellationToken) =>
                {
                    return SelectMultipleAsync(queries, cancellationToken);
                });
            }
            else if (name.Equals("SaveModel"))
            {
                return new Action<Model>(model =>
                {
                    SaveModel(model);
                });
            }
            else if (name.Equals("SaveModelIfValid"))
            {
                return new Action<Model>(model =>
                {
                    SaveModelIfValid(model);
                });
            }
            else if (name.Equals("SaveObject"))
            {
                return new Action<EntityObject>(entityObject =>
                {
                    SaveObject(entityObject);
                });
            }
            else if (name.Equals("SaveObjectWithSettings"))
            {
                return new Action<EntityObject, SaveSettings>((entityObject, settings) =>
                {
                    SaveObject(entityObject, settings);
                });
            }
            else if (name.Equals("SaveChanges"))
            {
                return new Func<ChangeTracker, int>(tracker =>
                {
                    return SaveChanges(tracker);
                });
            }
            else if (name.Equals("DeleteObject"))
            {
                return new Action<EntityObject>(entityObject =>
                {
                    DeleteObject(entityObject);
                });
            }
            else if (name.Equals("GetWritableModel"))
            {
                return new Func<Model>(() =>
                {
                    return GetWritableModel();
                });
            }
            else if (name.Equals("RefreshModel"))
            {
                return new Action(RefreshModel);
            }
            else if (name.Equals("RefreshEnvironment"))
            {
                return new Action(RefreshEnvironment);
            }
            else if (name.Equals("ExecuteScript"))
            {
                // Treats the text as script source through ExecutionInfo.FromString and returns
                // the output the script produced.
                return new Func<string, string>(script =>
                {
                    return this.ExecuteScriptReturnOutput(ExecutionInfo.FromString(script));
                });

            }
            else if (name.Equals("BeginTransaction"))
            {
                // Transaction members are bound to the client present at the moment of access. A
                // delegate fetched before Dispose still calls the client it was created from.
                return new Action(DbClient.BeginTransaction);
            }
            else if (name.Equals("CommitTransaction"))
            {
                return new Action(DbClient.CommitTransaction);
            }
            else if (name.Equals("RollbackTransaction"))
            {
                return new Action(DbClient.RollbackTransaction);
            }
            else if (name.Equals("TryCommitTransaction"))
            {
                return new Func<bool>(DbClient.TryCommitTransaction);
            }
            else if (name.Equals("TryRollbackTransaction"))
            {
                return new Func<bool>(DbClient.TryRollbackTransaction);
            }
            else if (name.Equals("ReplicaId"))
            {
                // ReplicaId and the statistics names return values directly rather than delegates,
                // so scripts read them like properties.
                return DbClient.GetSyncConfig().ReplicaId;
            }
            else if (name.Equals("EnableSystemMode"))
            {
                return new Action(EnableSystemMode);
            }
            else if (name.Equals("DisableSystemMode"))
            {
                return new Action(DisableSystemMode);
            }
            else if (name.Equals("IsSystemMode"))
            {
                // Read like a property: scripts (triggers) skip their guards while the system installs.
                return Model != null && Model.IsSystemMode;
            }
            else if (name.Equals("Dispose"))
            {
                return new Action(Dispose);
            }
            else if (name.Equals("ReadLocalizedTextValues"))
            {
                return new Action<EntityObject>(ReadLocalizedTextValues);
            }
            else if (name.Equals("InitializeLocalizedTextValues"))
            {
                return new Action<EntityObject>(InitializeLocalizedTextValues);
            }
            else if (name.Equals("DbClientStatistics"))
            {
                return DbClient.StatisticsText;
            }
            else if (name.Equals("DbClientStatisticsWithQueries"))
            {
                return DbClient.StatisticsTextWithQueries;
            }
            else if (name.Equals("DbClientClearCache"))
            {
                return new Action<bool>(DbClient.ClearPreparedQueries);
            }
            else if (name.Equals("UserHasAdminRole"))
            {
                // Evaluated on every access: returns the admin role result for no particular
                // model.
                return this.UserHasAdminRole(null);
            }
            else if (name.Equals("__exit__"))
            {
                // __enter__ and __exit__ let a Python with-block use the context. Entering returns
                // the context itself, and leaving disposes it; returning false lets any exception
                // from the block propagate.
                return new Func<object, object, object, bool>((b, c, d) =>
                {
                    this.Dispose();
                    return false;
                });
            }
            else if (name.Equals("__enter__"))
            {
                return new Func<DataContext>(() =>
                {
                    return this;
                });
            }

            // Unknown names, including Create names that match no entity, are handled by the base
            // class.
            return base.GetMember(name);
        }

        /// <summary>
        /// Overriden base implementation for dynamic object.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override System.Dynamic.DynamicMetaObject GetMetaObject(System.Linq.Expressions.Expression parameter)
        {
            // Supplies a custom meta object so member discovery lists the dynamic names below.
            return new DataContextMetaObject(this, parameter);
        }

        /// <summary>
        /// Returns a <see cref="DataContextMetaObject"/> .
        /// </summary>
        private class DataContextMetaObject : DynamicObject.DynamicMetaObject
        {
            public DataContextMetaObject(DataContext dataContext, System.Linq.Expressions.Expression parameter) : base(dataContext, parameter)
            {
                this.DataContext = dataContext;
            }

            /// <summary>
            /// Gets or sets the data context.
            /// </summary>
            /// <value>The data context.</value>
            DataContext DataContext
            {
                get;
                set;
            }

            /// <summary>
            /// Names reported to member discovery. What actually resolves is decided by GetMember
            /// above.
            /// </summary>
            private static readonly string[] DynamicMemberNames = 
            {
                "Select",
                "SelectTop",
                "SelectWithParams",
                "SelectSingle",
                "SelectSingleWithParams",
                "SaveModel",
                "SaveModelIfValid",
                "SaveObject",
                "SaveObjectWithSettings",
                "SaveChanges",
                "DeleteObject",
                "GetWritableModel",
                "RefreshModel",
                "ExecuteScript",
                "BeginTransaction",
                "CommitTransaction",
                "RollbackTransaction",
                "TryCommitTransaction",
                "TryRollbackTransaction",
                "ReplicaId",
                "EnableSystemMode",
                "DisableSystemMode",
                "IsSystemMode",
                "Dispose",
                "ReadLocalizedTextValues",
                "UserHasAdminRole",
            };

            private static readonly string CreatePattern = "Create{0}";

            public override IEnumerable<string> GetDynamicMemberNames()
            {
                // Discovery lists, with duplicates removed, each entity under its non-prefixed and
                // full Create name, the fixed names, and every public property of DataContext. For
                // example, an entity APP_UserDetail with non-prefixed name UserDetail gives both
                // CreateUserDetail and CreateAPP_UserDetail.
                return this.DataContext.Model.Entities.Select(e => string.Format(CreatePattern, e.NonPrefixedName)).Union(this.DataContext.Model.Entities.Select(e => string.Format(CreatePattern, e.Name))).Union(DynamicMemberNames).Union(this.DataContext.GetType().GetProperties().Select(p => p.Name)).ToArray<string>();
            }
        }

        /// <summary>
        /// Determines whether the provided object is dirty.
        /// </summary>
        /// <param name="entityObject"></param>
        public bool IsDirty(EntityObject entityObject)
        {
            // Checks against the database whether a newer version of the object exists than the
            // one it was loaded with.
            string entityName = entityObject.Entity.Name;

            // @LastSentAnchor is LastUpdateVersion plus one, as bytes, and @CurrentVersion is
            // Int64.MaxValue, so HasChanged covers every version after the loaded one. For
            // example, an object loaded at version 41 asks for changes from 42 up to the maximum.
            var parameters = new QueryParameter[] 
            {
                new QueryParameter("@LastSentAnchor", BitConverter.GetBytes(entityObject.LastUpdateVersion+1)),
                new QueryParameter("@CurrentVersion", BitConverter.GetBytes(Int64.MaxValue)),
                new QueryParameter("@Guid", Guid.Empty),
                new QueryParameter("@Id", entityObject.ObjectUuid)
            };

            AstStatement ast = null;

            // The shared static cache is read under its lock. For an entity with no cached entry,
            // the dirty-check query is parsed here.
            lock (astCacheForDirtyCheckLockObject)
            {
                if (astCacheForDirtyCheck.ContainsKey(entityName))
                {
                    ast = astCacheForDirtyCheck[entityName];
                }
                else
                {
                    // Selects the object by its Uuid only when it changed after the anchor, asking
                    // for version information only. @Guid is Guid.Empty.
                    var qls = new QueryLanguageStatement(string.Format(CultureInfo.InvariantCulture, "From X In {0} Where HasChanged(X,@LastSentAnchor,@CurrentVersion,@Guid) And X.{0}Uuid = @Id Select X With (VersionInfoOnly)", entityName));
                    qls.Parse();
                    ast = qls.StatementSyntaxTree;
                }
            }

            // A returned row means a newer version is stored. Null means either no change or no
            // row with that id.
            return this.SelectSingle(ast, parameters) != null;
        }

        /// <summary>
        /// Releases the database connection of the provided DataContext.
        /// </summary>
        public void Dispose()
        {
            // The field is cleared after disposal, so a second Dispose does nothing.
            if (DbClient != null)
            {
                DbClient.Dispose();
                

                dbClient = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Activates system mode.
        /// </summary>
        public void EnableSystemMode()
        {
            // System mode is a flag on the current Model. EnforceRefreshModel copies it onto the
            // replacement model, so it survives refreshes.
            Model.IsSystemMode = true;
        }

        /// <summary>
        /// Deactivates system mode.
        /// </summary>
        public void DisableSystemMode()
        {
            Model.IsSystemMode = false;
        }

        /// <summary>
        /// Disables the audit trail
        /// </summary>
        public void DisableAuditTrail()
        {
            // The admin role check runs before the flag changes. The flag belongs to this context
            // only and is read by SaveObjectInternal for every later save.
            this.CheckHasAdminRole(null);

            if (!auditTrailDisabled)
                auditTrailDisabled = true;
        }

        /// <summary>
        /// (Re)-Enables the audit trail
        /// </summary>
        public void EnableAuditTrail()
        {
            // Same admin check, then SaveObjectInternal writes audit entries again for audited
            // entities.
            this.CheckHasAdminRole(null);

            if (auditTrailDisabled)
                auditTrailDisabled = false;
        }

        /// <summary>
        /// Returns a collection of entity object by a query asynchronoulsy.
        /// </summary>
        /// <param name="query">The query as string.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>An observable sequence of the entity objects that match the query.</returns>
        [Obsolete("Avoid until task based implementation becomes available.")]
        public IObservable<EntityObject> SelectAsync(string query, SelectCache cache = null)
        {
            // Same deferred Begin/End wrapping as the parameterised SelectAsync, without
            // parameters.
            var select = new Select(Select);

            Func<string, SelectCache, IObservable<ICollection<EntityObject>>> selectAsyncFunc = Observable.FromAsyncPattern<string, SelectCache, ICollection<EntityObject>>(select.BeginInvoke, select.EndInvoke);

            var selectAsyncResult = from t in Observable.Defer(() =>
                selectAsyncFunc(query, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        /// <summary>
        /// Saves an entity object asynchronously into the database.
        /// </summary>
        /// <param name="entityObject">The entity object to save.</param>
        /// <returns>An observable that completes when the object has been saved.</returns>
        [Obsolete("Avoid until task based implementation becomes available.")]
        public IObservable<Unit> SaveObjectAsync(EntityObject entityObject)
        {
            // Wraps SaveObject in a delegate for the Begin/End pattern. The observable emits one
            // Unit when the save finishes, or an error if it throws.
            var save = new Save(SaveObject);

            Func<EntityObject, IObservable<Unit>> saveAsyncFunc =
                Observable.FromAsyncPattern<EntityObject>(save.BeginInvoke, save.EndInvoke);

            var saveAsyncResult = from t in Observable.Defer(() =>
                saveAsyncFunc(entityObject))
                                  select t;

            return saveAsyncResult;
        }

        /// <summary>
        /// Saves the all changed entity object asynchronously.
        /// </summary>
        /// <param name="tracker"></param>
        /// <returns>
        /// An observable returning the number of saved objects.
        /// </returns>
        [Obsolete("Avoid until task based implementation becomes available.")]
        public IObservable<int> SaveChangesAsync(ChangeTracker tracker)
        {
            // The observable emits the count that SaveChanges returns, once per subscription, and
            // each subscription saves again.
            var save = new SaveChanges(SaveChanges);

            Func<ChangeTracker, IObservable<int>> saveChangesAsyncFunc =
                Observable.FromAsyncPattern<ChangeTracker, int>(save.BeginInvoke, save.EndInvoke);

            var saveChangesAsyncResult = from t in Observable.Defer(() =>
                saveChangesAsyncFunc(tracker))
                                         select t;

            return saveChangesAsyncResult;
        }

        /// <summary>
        /// Marks an entity object as deleted an saves it asynchronously.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        /// <returns>An observable that completes when the object has been deleted.</returns>
        [Obsolete("Avoid until task based implementation becomes available.")]
        public IObservable<Unit> DeleteObjectAsync(EntityObject entityObject)
        {
            // Wraps DeleteObject, so the object is marked as deleted when the deferred call runs,
            // not when this method is called.
            var delete = new Delete(DeleteObject);

            Func<EntityObject, IObservable<Unit>> deleteAsyncFunc =
                Observable.FromAsyncPattern<EntityObject>(delete.BeginInvoke, delete.EndInvoke);

            var deleteAsyncResult = from t in Observable.Defer(() =>
                deleteAsyncFunc(entityObject))
                                    select t;

            return deleteAsyncResult;
        }

        /// <summary>
        /// Executes a series of queries on the database simultaneously.
        /// Sets the query task of the provided requests and returns the when-all task.
        /// </summary>
        /// <param name="queries"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task SelectMultipleAsync(QueryRequest[] queries, CancellationToken cancellationToken)
        {
            // Requests without settings get the current Environment. Requests that already have
            // settings keep them unchanged, including their own Environment.
            foreach (var request in queries)
            {
                if (request.Settings == null)
                {
                    request.Settings = new SelectSettings { Environment = Environment };
                }
            }

            // The client starts the queries and sets each request's QueryTask. Nothing is awaited
            // here.
            DbClient.SelectMultipleAsync(queries, Model, cancellationToken);

            // The returned task completes when every request's task has finished, and faults if
            // any of them faults.
            return Task.WhenAll(queries.Select(x => x.QueryTask));
        }

        /// <summary>
        /// Executes a TCScript that is retrieved by the result of the executed script.
        /// </summary>
        /// <param name="listName">The name of the List whose script returns a result it's by-name invoked method "GetItems" by name.</param>
        /// <param name="methodName">The name of the script method to invoke.</param>
        /// <param name="queryParameters">Additional parameters to be injected into the scripts calling context "Context" object.</param>
        /// <param name="condition">Additional operational conditions to be injected into the scripts calling context "Context" object.</param>
        /// <returns>The returned result model entities.</returns>
        public ICollection<EntityObject> GetScriptResultByListName(string listName, string methodName, IEnumerable<QueryParameter> queryParameters, string condition = null)
        {
            DaldaVia.Data.DataModel.EntityView view = null;

            // An unknown list name throws a SemanticException at the end of the method.
            if (Model.EntityViews.TryGetValue(listName, out view))
            {
                // The script function receives this context, the query parameters and the
                // condition, in that order.
                object[] parameters = { this, queryParameters, condition };

                string newMarkup = view.ConfigurationMarkup;
                // Hyperlink elements, whose tag name has some prefix followed by ".Hyperlink", are
                // cut out with their content before the markup is parsed. The lazy match stops at
                // the first matching closing tag.
                string regexPattern = @"<[\w\s]+.Hyperlink\w*>[\s\S\w\W]+?</[\w\s]+.Hyperlink\w*>";

                foreach (var match in Regex.Matches(view.ConfigurationMarkup, regexPattern))
                {
                    // Each matched block is replaced everywhere in the markup, so identical
                    // repeats disappear in one pass.
                    newMarkup = newMarkup.Replace(match.ToString(), string.Empty);
                }

                // A temporary view holds the stripped markup. Only its parsed Configuration is
                // used, and that must be a List, otherwise the cast throws.
                var newView = new EntityView();
                newView.ConfigurationMarkup = newMarkup;

                var customerListExecutionInfo = new ExecutionInfo
                {
                    Script = ((DataModel.View.List)newView.Configuration).ScriptSource,
                };

                // Lists with a name get "List" combined with the list name as the script's element
                // path.
                if (!string.IsNullOrEmpty(listName))
                {
                    customerListExecutionInfo.ModelElementPath = Path.Combine("List", listName);
                }

                // Runs the named function without admin permissions and expects a sequence of
                // entity objects back.
                var result = this.GetFunctionScriptResultWithoutAdminPermissions<IEnumerable<EntityObject>>(customerListExecutionInfo, methodName, parameters);

                // A null result is logged and replaced by an empty sequence, so callers always
                // receive a list.
                if (result == null)
                {
                    Logger.Write(LogLevel.Warning, "Script result of list '{0}' is null. Either null is explicitly returned or a return statement is missing.", listName);
                    result = Enumerable.Empty<EntityObject>();
                }

                return result.ToList();
            }
            else
            {
                throw new SemanticException(string.Format("List with name '{0}' does not exist", listName));
            }
        }

        /// <summary>
        /// Executes a TCScript that is retrieved by the result of the method call on the ScriptListName
        /// </summary>
        /// <param name="listName">The name of the list whose script returns a result it's by-name invoked method "GetModelEntity" by name.</param>
        /// <param name="methodName">The name of the script method to invoke.</param>
        /// <returns></returns>
        public ModelEntityBase GetScriptResultModelEntityByListName(string listName, string methodName)
        {
            DaldaVia.Data.DataModel.EntityView view = null;

            if (Model.EntityViews.TryGetValue(listName, out view))
            {
                // Same markup stripping as GetScriptResultByListName, so the list configuration
                // parses the same way.
                string newMarkup = view.ConfigurationMarkup;
                string regexPattern = @"<[\w\s]+.Hyperlink\w*>[\s\S\w\W]+?</[\w\s]+.Hyperlink\w*>";

                foreach (var match in Regex.Matches(view.ConfigurationMarkup, regexPattern))
                {
                    newMarkup = newMarkup.Replace(match.ToString(), string.Empty);
                }

                var newView = new EntityView();
                newView.ConfigurationMarkup = newMarkup;

                var customerListExecutionInfo = new ExecutionInfo
                {
                    Script = ((DataModel.View.List)newView.Configuration).ScriptSource,
                };

                if (!string.IsNullOrEmpty(listName))
                {
                    customerListExecutionInfo.ModelElementPath = Path.Combine("List", listName);
                }

                // Here the function receives only this context.
                var result = this.GetFunctionScriptResultWithoutAdminPermissions<ModelEntityBase>(customerListExecutionInfo, methodName, new object[] { this });

                // Unlike the items variant, a null result is logged and then returned as null.
                if (result == null)
                {
                    Logger.Write(LogLevel.Warning, "Result model entity of list '{0}' is null. Either null is explicitly returned or a return statement is missing.", listName);
                }

                return result;
            }
            else
            {
                throw new SemanticException(string.Format("List with name '{0}' does not exist", listName));
            }
        }

        /// <summary>
        /// Refreshes the environment.
        /// </summary>
        public void RefreshEnvironment()
        {
            // The rebuild uses the current user's account, so during impersonation it rebuilds the
            // impersonated user's environment.
            if (Environment != null && Environment.CurrentUser != null)
            {
                var userAccount = Environment.CurrentUser.GetMember("APP_UserAccount") as EntityObject;

                if(userAccount != null)
                {
                    // Called with false: InitializeEnvironment runs its queries while the old
                    // environment is still in place, and the new one is assigned only here.
                    Environment = InitializeEnvironment(this, userAccount.ObjectUuid, false);
                }
            }
            else
              Logger.Write(LogLevel.Warning, "DataContext.RefreshEnvironment: No previous Environment/CurrentUser present.");
        }

        internal static void GenerateSelectSingleQuery(IEntityObject entityObject, Environment environment, bool autoIncludeRelations, out string query, out SelectSettings settings, out QueryParameter[] parameters)
        {
            // For example, entity APP_UserDetail gives "From Current In APP_UserDetail Where
            // Current.APP_UserDetailUuid = @Id Select Current". The invariant culture keeps the
            // text independent of the thread culture.
            query = string.Format(CultureInfo.InvariantCulture, "From Current In {0} Where Current.{0}Uuid = @Id Select Current", entityObject.ModelEntityName);
            settings = new SelectSettings() { MaxRowCount = 1, Environment = environment, IncludeAll = autoIncludeRelations};
            parameters = new QueryParameter[] { new QueryParameter("@Id", entityObject.ObjectUuid) };
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shared by every context and thread, keyed by entity name, and only accessed under the
        /// lock object below.
        /// </summary>
        private static Dictionary<string, AstStatement> astCacheForDirtyCheck = new Dictionary<string, AstStatement>();
        private static object astCacheForDirtyCheckLockObject = new object();

        /// <summary>
        /// Creates the environment for the given user account.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="userGuid">The id of the user account.</param>
        /// <param name="duringDataContextCreation">Indicates whether the environment is created while the data context is created.</param>
        /// <returns>The new environment.</returns>
        internal static Environment InitializeEnvironment(DataContext dataContext, Guid userGuid, bool duringDataContextCreation)
        {
            EntityObject currentUser = null;
            EntityObject globalSettings = null;
            string cultureName = null;

            // An empty user id produces an environment with no current user and no global
            // settings.
            if (userGuid != Guid.Empty)
            {
                // The entity checks let this run on a model that does not yet contain the user and
                // settings entities; the trace message treats that case as initial creation.
                if (dataContext.Model.Entities.Contains("APP_UserDetail"))
                {
                    // The user is loaded with all relations, with permissions ignored and
                    // every-query sets skipped, because the environment that would supply them is
                    // still being built. The Environment passed in is the old one, or null during
                    // Create.
                    ICollection<EntityObject> users = dataContext.DbClient.Select("From U In UserDetail.Include(*) Where U.UserAccount.UserAccountUuid = @UserAccountId Select U", dataContext.Model, new SelectSettings { MaxRowCount = 1, Environment = dataContext.Environment, SkipEveryQuerySetEvaluation = true, IgnorePermissions = true }, new QueryParameter[] { new QueryParameter("@UserAccountId", userGuid) }, null);
                    // Anything other than exactly one row leaves currentUser null and logs an
                    // error with the row count.
                    if (users != null && users.Count == 1)
                    {
                        currentUser = users.Single();
                        if (currentUser != null && dataContext.Model.Entities.Contains("APP_CultureInfo"))
                        {
                            var cultureInfo = currentUser.GetMember("APP_CultureInfo") as EntityObject;
                            if (cultureInfo != null)
                            {
                                // The culture name comes from the user's APP_CultureInfo relation.
                                // A user without one keeps the client's current culture.
                                cultureName = cultureInfo.GetMember("APP_CultureInfoName").ToString();
                            }
                        }
                    }

                    if (users == null || users.Count != 1)
                    {
                        Logger.Write(LogLevel.Error, "InitializeEnvironment.CurrentUser: Found {0} users for id {1}.", users == null ? 0 : users.Count, userGuid);
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Trace, "No APP_UserDetail, assuming initial creation.");
                }

                if (dataContext.Model.Entities.Contains("APP_GlobalSettings"))
                {
                    // The first settings row, if there is one, becomes globalSettings. With no row
                    // it stays null.
                    ICollection<EntityObject> settings = dataContext.DbClient.Select("From G In GlobalSettings.Include(*) Select G", dataContext.Model, new SelectSettings { MaxRowCount = 1, Environment = dataContext.Environment, SkipEveryQuerySetEvaluation = true, IgnorePermissions = true }, (IEnumerable<QueryParameter>)null, null);
                    if (settings != null && settings.Count > 0)
                    {
                        globalSettings = settings.First();
                    }
                }
            }

            var newEnvironment = new Environment(dataContext, currentUser, globalSettings);
            // During creation the field is set before RefreshLogonSets, so anything reading
            // dataContext.Environment inside it sees the new environment. Otherwise the caller
            // assigns the returned value.
            if (duringDataContextCreation)
            {
                dataContext.environment = newEnvironment;
            }

            newEnvironment.RefreshLogonSets(dataContext, newEnvironment);

            if (!string.IsNullOrEmpty(cultureName))
            {
                // The client culture changes only when it differs from the user's culture.
                // CultureInfo.GetCultureInfo throws for a name it does not know.
                if (dataContext.DbClient.CurrentUserCulture == null || dataContext.DbClient.CurrentUserCulture.Name != cultureName)
                {
                    dataContext.DbClient.CurrentUserCulture = CultureInfo.GetCultureInfo(cultureName);
                }
            }

            return newEnvironment;
        }

        /// <summary>
        /// Prepares a query for execution. It is an optimization used for queries that are used repeatedly.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="parameters">The actual parameters.</param>
        /// <param name="settings">The settings.</param>
        internal void PrepareQuery(string query, IEnumerable<QueryParameter> parameters, SelectSettings settings)
        {
            // The text is parsed and the AST is registered with the client's prepared queries for
            // repeated use.
            DbClient.PrepareQuery(DbClient.ParseQuery(query), Model, parameters, settings);
        }

        internal void ClearPreparedQueries(bool clearCache = false)
        {
            // Forwards to the client; the flag is passed through unchanged.
            DbClient.ClearPreparedQueries(clearCache);
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as string.
        /// </summary>
        /// <param name="query">The query as a string.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>A collection of entity objects that match the passed query.</returns>
        internal ICollection<EntityObject> Select(string query, IEnumerable<QueryParameter> queryParameters, SelectSettings settings, SelectCache cache = null)
        {
            // The settings object passed in is modified: its Environment is always replaced with
            // this context's.
            settings.Environment = this.Environment;
            return DbClient.Select(query, Model, settings, queryParameters, cache);
        }

        internal IObservable<EntityObject> SelectAsync(AstStatement astStatement, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Same deferred Begin/End wrapping as the public SelectAsync, but for an already
            // parsed AST with parameters.
            var select = new SelectAstStatementWithParams(Select);

            Func<AstStatement, IEnumerable<QueryParameter>, SelectCache, IObservable<ICollection<EntityObject>>> selectAsyncFunc = Observable.FromAsyncPattern<AstStatement, IEnumerable<QueryParameter>, SelectCache, ICollection<EntityObject>>(select.BeginInvoke, select.EndInvoke);

            var selectAsyncResult = from t in
                                        Observable.Defer(() =>
                                        selectAsyncFunc(astStatement, queryParameters, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        internal IObservable<EntityObject> SelectAsync(AstStatement astStatement, SelectCache cache)
        {
            // The method group binds to the internal AST Select that matches the
            // SelectAstStatement signature.
            var select = new SelectAstStatement(this.Select);

            Func<AstStatement, SelectCache, IObservable<ICollection<EntityObject>>> selectAsyncFunc = Observable.FromAsyncPattern<AstStatement, SelectCache, ICollection<EntityObject>>(select.BeginInvoke, select.EndInvoke);

            var selectAsyncResult = from t in Observable.Defer(() =>
                                        selectAsyncFunc(astStatement, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        internal IObservable<EntityObject> SelectTopAsync(AstStatement astStatement, int rowCount, SelectCache cache = null)
        {
            // rowCount becomes MaxRowCount of the internal AST SelectTop.
            var selectTopWithParamsFunc = new SelectAstStatementTop(SelectTop);

            Func<AstStatement, int, SelectCache, IObservable<ICollection<EntityObject>>> selectTopAsyncFunc =
                Observable.FromAsyncPattern<AstStatement, int, SelectCache, ICollection<EntityObject>>(
                    selectTopWithParamsFunc.BeginInvoke, selectTopWithParamsFunc.EndInvoke);

            var selectAsyncResult = from t in Observable.Defer(() =>
                                       selectTopAsyncFunc(astStatement, rowCount, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        internal IObservable<EntityObject> SelectTopAsync(AstStatement astStatement, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Same wrapping, with parameters passed to the AST SelectTop.
            var selectTopWithParamsFunc = new SelectAstStatementTopWithParams(SelectTop);

            Func<AstStatement, int, IEnumerable<QueryParameter>, SelectCache, IObservable<ICollection<EntityObject>>> selectTopAsyncFunc =
                Observable.FromAsyncPattern<AstStatement, int, IEnumerable<QueryParameter>, SelectCache, ICollection<EntityObject>>(
                selectTopWithParamsFunc.BeginInvoke, selectTopWithParamsFunc.EndInvoke);

            var selectAsyncResult = from t in Observable.Defer(() =>
                                       selectTopAsyncFunc(astStatement, rowCount, queryParameters, cache))
                                    from i in t
                                    select i;

            return selectAsyncResult;
        }

        /// <summary>
        /// Gets the entities that represent system depending configuration.
        /// </summary>
        /// <returns>Returns an array of the <see cref="InstallationComponent"/>s that represent the core database scheme.</returns>
        internal static IEnumerable<InstallationComponent> GetSystemEntitiesInstallationComponents()
        {
            // The embedded system entity XAML is read completely before the stream is disposed, so
            // the returned components stay usable.
            using (Stream installSystemEntitiesStream = typeof(DataContext).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemEntities.xaml"))
            {
                var groups = XamlServices.Load(installSystemEntitiesStream) as InstallationGroup;
                return groups.Components;
            }
        }

        /// <summary>Returns the status of the installed system objects.</summary>
        /// <returns>Returns an array of the <see cref="InstallationComponent"/>s that represent the core database scheme.</returns>
        internal InstallationComponent[] GetSystemInstallationComponents()
        {
            // Union merges the database's system object components with the system entity
            // components and removes duplicates by equality.
            return DbClient.GetSystemObjectsInstallationComponents().Union(GetSystemEntitiesInstallationComponents()).ToArray();
        }

        internal void PerformSystemBatchChecks()
        {
            var installationManager = InstallationManager.Create(this, null, null);
            // Only components without a FeatureGuid count as system components here.
            var installationManagerStatus = installationManager.GetInstallationComponentStatus(GetSystemInstallationComponents(), ibi => !ibi.FeatureGuid.HasValue);

            // The check fails when mandatory components known to the binaries are missing in the
            // database, or the database holds mandatory components the binaries do not know.
            // Optional differences pass.
            if ((installationManagerStatus & InstallationComponentStatus.BinariesContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Database is missing mandatory installation components.") { InstallationComponentStatus = installationManagerStatus };
            }

            if ((installationManagerStatus & InstallationComponentStatus.DatabaseContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Database has unknown installation components installed.") { InstallationComponentStatus = installationManagerStatus };
            }
        }

        internal void PerformFeatureBatchChecks(IEnumerable<DaldaVia.Data.Install.Feature> features)
        {
            var installationManager = InstallationManager.Create(this, null, null);
            // Only feature components, those with a FeatureGuid, are checked.
            // DatabaseContainsMoreMandatory is reported as missing in the binaries, and
            // BinariesContainsMoreMandatory as missing in the database.
            var installationManagerStatus = installationManager.GetInstallationComponentStatus(features.SelectMany(c => c.InstallComponents), ibi => ibi.FeatureGuid.HasValue);

            if ((installationManagerStatus & InstallationComponentStatus.DatabaseContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Binaries are missing mandatory features.") { InstallationComponentStatus = installationManagerStatus };
            }

            if ((installationManagerStatus & InstallationComponentStatus.BinariesContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Database is missing mandatory features.") { InstallationComponentStatus = installationManagerStatus };
            }
        }

        internal void PerformOptionalBatchChecks(IEnumerable<DaldaVia.Data.Install.Feature> features)
        {
            var installationManager = InstallationManager.Create(this, null, null);

            var systemInstallationComponents = GetSystemInstallationComponents();
            // Null features checks the system components only.
            var allChecks = features != null ?
                features.SelectMany(c => c.InstallComponents).Union(systemInstallationComponents) :
                (IEnumerable<InstallationComponent>)systemInstallationComponents;

            // Every component takes part, optional ones included.
            var installationManagerStatus = installationManager.GetInstallationComponentStatus(allChecks, _ => true);

            // Fails only when all bits of BinariesContainsMore are set, that is, when the binaries
            // know components the database lacks.
            if((installationManagerStatus & InstallationComponentStatus.BinariesContainsMore) == InstallationComponentStatus.BinariesContainsMore)
            {
                throw new VersionCheckException("Database is missing optional features.") { InstallationComponentStatus = installationManagerStatus };
            }
        }

        /// <summary>
        /// Executes the given operation.
        /// </summary>
        /// <param name="operation">The operation.</param>
        /// <param name="currentSyncSource"></param>
        internal void ExecuteOperation(Operation operation, Guid? currentSyncSource)
        {
            // Forwards to the client together with the sync source, which is null outside
            // synchronization.
            DbClient.ExecuteOperation(operation, currentSyncSource);
        }

        /// <summary>
        /// Saves an <see cref="EntityObject"/> into the database.
        /// </summary>
        /// <param name="entityObject">The entity object to save.</param>
        /// <param name="currentSyncSource">The current sync source, if the object is saved during synchronization.</param>
        /// <param name="resetCrudStatus">Indicates whether the crud status is reset after storing successfully.</param>
        /// <param name="settings">The save settings.</param>
        internal void SaveObjectInternal(EntityObject entityObject, Guid? currentSyncSource, bool resetCrudStatus = true, SaveSettings settings = null)
        {
            // Only entities with full persistence have a table. This check, the SYS_Entity check
            // and the early return for new-and-deleted objects run before any permission or
            // validation work.
            if (entityObject.Entity.PersistBehavior != PersistBehavior.Full)
            {
                throw new InvalidOperationException("An object with PersistBehavior.MetadataOnly or PersistBehavior.None cannot be saved as there exists not explicit table to save to!");
            }

            if (entityObject.Entity.Name == "SYS_Entity")
            {
                throw new InvalidOperationException("Cannot add, edit or delete instances of SYS_Entity!");
            }

            if (!entityObject.HasBeenPersisted && entityObject.IsDeleted)
            {
                return;
            }

            // Permission decisions read the flags of the model that owns the entity.
            Model model = DaldaVia.Data.DataModel.Model.GetModel(entityObject.Entity);

            // Check if the model is a system model or the data context is the the head and level system mode
            if (settings == null || !settings.IgnorePermissions)
            {
                if (!model.IsSystemMode && !model.IsSyncMode)
                {
                    if (entityObject.Entity.Permissions.Any()
                        || entityObject.Entity.Properties.Any(p => p.Permissions.Any())
                        || entityObject.Entity.Relations.Any(p => p.Permissions.Any()))
                    {
                        // Preparing user's permissions so the evaluator will operate with correct values
                        this.Environment.RefreshEveryQuerySets();
                        // Every-query sets are refreshed first, then the object's permissions are
                        // evaluated against the current Environment.
                        PermissionEvaluator.RefreshPermissions(entityObject, this.Environment);

                        // Method to test the permission evaluation results
                        Action<bool, IEnumerable<Permission>, PermissionType> testPermission = delegate(bool hasPerm, IEnumerable<Permission> perms, PermissionType permType)
                        {
                            // Throws when access is denied. If enabled permissions of that type or
                            // of Write exist, their messages form the error; if none exist, a
                            // fixed resource message for the type is used.
                            if (!hasPerm)
                            {
                                var deniedList = perms.Where(p => p.AccessType == permType || p.AccessType == PermissionType.Write);
                                if (deniedList.Count() > 0)
                                {
                                    throw new SecurityException(BuildLocalizedSecurityMessage(deniedList, this.Localizer));
                                }
                                else
                                {
                                    // The UI culture is set to the current culture before the
                                    // resource lookup, so the message comes out in that culture.
                                    // The thread keeps this UI culture afterwards.
                                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                                    switch (permType)
                                    {
                                        case PermissionType.Insert:
                                            throw new SecurityException(Resource.DataContext_NoInsertPermissionDefined);
                                        case PermissionType.Update:
                                            throw new SecurityException(Resource.DataContext_NoUpdatePermissionDefined);
                                        case PermissionType.Delete:
                                            throw new SecurityException(Resource.DataContext_NoDeletePermissionDefined);
                                        case PermissionType.Write:
                                            throw new SecurityException(Resource.DataContext_NoWritePermissionDefined);
                                        default:
                                            break;
                                    }
                                }
                            }
                        };

                        bool hasPermission = false;
                        // Test entity level permissions
                        if (entityObject.IsNew)
                        {
                            // Entity-level access needs both the general and the initial
                            // permission for the operation. New objects check Insert, deleted ones
                            // Delete, and all others Update.
                            hasPermission = PermissionEvaluator.HasEntityPermission(entityObject, PermissionType.Insert)
                                && PermissionEvaluator.HasInitialEntityPermission(entityObject, PermissionType.Insert);
                            testPermission(hasPermission, entityObject.Entity.EnabledPermissions, PermissionType.Insert);
                        }
                        else if (entityObject.IsDeleted)
                        {
                            hasPermission = PermissionEvaluator.HasEntityPermission(entityObject, PermissionType.Delete)
                                && PermissionEvaluator.HasInitialEntityPermission(entityObject, PermissionType.Delete);
                            testPermission(hasPermission, entityObject.Entity.EnabledPermissions, PermissionType.Delete);
                        }
                        else
                        {
                            hasPermission = PermissionEvaluator.HasEntityPermission(entityObject, PermissionType.Update)
                                && PermissionEvaluator.HasInitialEntityPermission(entityObject, PermissionType.Update);
                            testPermission(hasPermission, entityObject.Entity.EnabledPermissions, PermissionType.Update);
                        }

                        // Test member level permissions
                        foreach (string changedMemberName in entityObject.GetChangedMembers())
                        {
                            // Every changed member is then checked the same way, with the same
                            // operation as at entity level.
                            hasPermission = false;

                            if (entityObject.IsNew)
                            {
                                hasPermission = PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMemberName, PermissionType.Insert)
                                    && PermissionEvaluator.HasMemberPermission(entityObject, changedMemberName, PermissionType.Insert);
                            }
                            else if (entityObject.IsDeleted)
                            {
                                hasPermission = PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMemberName, PermissionType.Delete)
                                    && PermissionEvaluator.HasMemberPermission(entityObject, changedMemberName, PermissionType.Delete);
                            }
                            else if (!entityObject.IsNew)
                            {
                                hasPermission = PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMemberName, PermissionType.Update)
                                    && PermissionEvaluator.HasMemberPermission(entityObject, changedMemberName, PermissionType.Update);
                            }
                            else
                            {
                                hasPermission = PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMemberName, PermissionType.Write)
                                    && PermissionEvaluator.HasMemberPermission(entityObject, changedMemberName, PermissionType.Write);
                            }

                            // A denied member throws with that relation's or property's enabled
                            // permissions as the message. Members not found in the content map do
                            // not throw.
                            if (!model.IsSystemMode && !hasPermission)
                            {
                                bool isRelation = false;
                                string propertyName = string.Empty;
                                int index, relationContentPosition;
                                if (entityObject.ContentMap.TryGetFullInfo(changedMemberName, out index, out isRelation, out relationContentPosition, out propertyName))
                                {
                                    if (isRelation)
                                    {
                                        throw new SecurityException(BuildLocalizedSecurityMessage(entityObject.Entity.Relations[changedMemberName].EnabledPermissions, this.Localizer));
                                    }
                                    else
                                    {
                                        throw new SecurityException(BuildLocalizedSecurityMessage(entityObject.Entity.Properties[changedMemberName].EnabledPermissions, this.Localizer));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only perform validation if this is not a sync procedure and the object is not to be deleted
            if (!Model.IsSyncMode && !entityObject.IsDeleted)
            {
                entityObject.Validate(this.Localizer);
            }

            // Stamped on the object before the write; null for ordinary saves.
            entityObject.CurrentSyncSource = currentSyncSource;

            // An object with no pending change gets neither an audit entry nor a database write.
            if (entityObject.IsNew || entityObject.IsChanged || entityObject.IsDeleted)
            {
                // False only for a deleted object that was never stored, which gets no audit
                // entry.
                bool hasBeenPersisted = !entityObject.IsDeleted || entityObject.HasBeenPersisted;

                // The audit entry is written before the object itself, so for updates and deletes
                // it can still reload the stored row.
                if (!auditTrailDisabled && !Model.IsSyncMode && entityObject.Entity.AuditMode == AuditMode.Audited && hasBeenPersisted)
                {
                    // storing the audit trail information - generating an audit trail entry in database.
                    PrepareAndPersistAuditTrailEntry(entityObject);
                }

                try
                {
                    // The second argument tells the client whether this write comes from
                    // synchronization.
                    this.DbClient.SaveObject(entityObject, currentSyncSource.HasValue, this.Model);
                    entityObject.HasBeenPersisted = true;
                }
                catch (SqlException sqlException)
                {
                    // Foreign key conflicts are recognised by the server's message text. The first
                    // quoted schema.table name gives the target entity, and the entity's relation
                    // pointing to it is looked up. For example, a quoted "schema.Target" yields
                    // the relation whose target is named Target.
                    if (sqlException.Message.Contains("statement conflicted with the FOREIGN KEY constraint"))
                    {
                        Relation relation = null;
                        var matches = Regex.Matches(sqlException.Message, @"table ""\w+.\w+""");

                        if (matches.Count > 0)
                        {
                            var relationTargetName = matches[0].Value.Replace("\"", string.Empty).Replace("table ", string.Empty);
                            relationTargetName = relationTargetName.Substring(relationTargetName.IndexOf('.') + 1);

                            relation = entityObject.Entity.Relations.Where(r => r.Target.Name == relationTargetName).FirstOrDefault();
                        }
                        throw new ForeignKeyException(string.Format(Resource.DbClient_ForeignKeyExceptionMessage, entityObject, Localizer != null ? Localizer.GetLocalizedFriendlyName(entityObject.Entity, CultureInfo.CurrentUICulture) : entityObject.Entity.Name, relation != null ? (Localizer != null ? Localizer.GetLocalizedFriendlyName(relation, CultureInfo.CurrentUICulture) : relation.Name) : string.Empty), entityObject, relation, sqlException);
                    }
                    else if (sqlException.Message.Contains("The DELETE statement conflicted with the REFERENCE constraint"))
                    {
                        string entityName = string.Empty;
                        var matches = Regex.Matches(sqlException.Message, @"table "".+""");

                        if (matches.Count > 0)
                        {
                            entityName = matches[0].Value.Substring(6).Trim(new[] { '\"' }).Split(new[] { '.' }).Last();
                        }

                        if (Localizer != null && Model.Entities.Contains(entityName))
                        {
                            entityName = Localizer.GetLocalizedFriendlyName(Model.Entities[entityName], Thread.CurrentThread.CurrentUICulture);
                        }

                        throw new ForeignKeyDeleteConflictException(string.Format("Item cannot be deleted because items of type {0} contain references to this item.", entityName), sqlException);
                    }
                    else
                    {
                        // Other SQL errors are rethrown unchanged.
                        throw;
                    }
                }

                // Resets the flags right after the write. SaveObject and SaveChanges take
                // snapshots before their transactions so they can restore them on failure.
                if (resetCrudStatus)
                {
                    entityObject.ResetCrudStatus();
                }
            }
        }

        /// <summary>
        /// Marks an entity object as deleted an saves it.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        /// <param name="currentSyncSource"></param>
        internal void DeleteObjectInternal(EntityObject entityObject, Guid? currentSyncSource)
        {
            // Marks, then saves without triggers, a transaction or a settings object.
            entityObject.MarkAsDeleted();
            this.SaveObjectInternal(entityObject, currentSyncSource, true, null);
        }

        /// <summary>
        /// Saves the given model into the database.
        /// </summary>
        /// <param name="model">The model to save.</param>
        /// <param name="currentSyncSource"></param>
        internal void SaveModel(Model model, Guid currentSyncSource)
        {
            // Routes to the private overload with the admin check on.
            this.SaveModel(model, currentSyncSource, true);
        }

        /// <summary>
        /// Deletes the provided objects from the database.
        /// </summary>
        /// <param name="objects"></param>
        /// <param name="currentSyncSource"></param>
        internal void DeleteObjects(IEnumerable<EntityObjectIdentification> objects, Guid? currentSyncSource)
        {
            // Deletes by identification through the client, with the current model and
            // environment.
            DbClient.DeleteObjects(this.Model, this.Environment, objects, currentSyncSource);
        }

        /// <summary>
        /// Saves the pending operations stored in the provded <see cref="Model"/>.
        /// </summary>
        /// <param name="model">The model that holds the pending operations to save.</param>
        /// <param name="currentSyncSource"></param>
        internal void SavePendingOperations(Model model, Guid? currentSyncSource)
        {
            // Called from SaveModel while its transaction is open, and calls BeginTransaction
            // again. On failure it rolls back, logs, and rethrows to SaveModel's handler.
            try
            {
                this.DbClient.BeginTransaction();

                foreach (var operation in model.PendingOperations.PendingOperations)
                {
                    var updateOperation = operation as UpdateOperation;
                    // Outside system mode, operations on system or application elements are
                    // refused, except updates of the properties listed in
                    // ModelElement.UpdateableProperties.
                    if (!model.IsSystemMode && operation.Element.IsSystemOrApplicationSpecificElement)
                    {
                        if (updateOperation != null && ModelElement.UpdateableProperties.Contains(updateOperation.PropertyName))
                        {
                            // Either InvariantFrienldyName or DefaultDisplayProperty of an APP/SYS entity has been changed.
                            // This property should be changeable also for non-system models.
                            Logger.Write(LogLevel.Trace, "Either InvariantFrienldyName or DefaultDisplayProperty of an APP/SYS entity have been changed.");
                        }
                        else
                        {
                            string msg = string.Format("Deletes or updates cannot be performed on system entities or properties when the data context is not in system mode.");
                            Logger.Write(LogLevel.Error, msg);

                            // Throwing stops the loop, so the operations already executed are
                            // rolled back with the rest.
                            throw new InsufficentRightsException(msg);
                        }
                    }

                    // Each operation is executed in the order the model recorded it.
                    this.ExecuteOperation(operation, currentSyncSource);
                }

                this.DbClient.TryCommitTransaction();
            }
            catch (Exception exception)
            {
                this.DbClient.TryRollbackTransaction();
                Logger.Write(LogLevel.Error, string.Format("An error occurred while saving the model.\n\nMessage:{0}\n\nStackTrace:{1}", exception.Message, exception.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Returns a local writable copy of the model.
        /// </summary>
        /// <returns>
        /// The local writable model.
        /// </returns>
        /// <exception cref="System.InvalidOperationException">A writable model cannot be requested, as the data context is of type "client".</exception>
        internal Model GetWritableModel(bool duringSync)
        {
            // Client contexts get a writable model only during synchronization.
            if (this.DataContextType == DataContextType.Client && !duringSync)
            {
                throw new InvalidOperationException("A writable model cannot be requested, as the data context is of type \"client\".");
            }

            Model model = new Model();
            // Each call reads the model fresh from the database, so edits to the returned copy do
            // not affect Model until they are saved and the model is refreshed.
            this.DbClient.DeserializeModel(model);

            // Model is null during Create, so the first model keeps its own default flags.
            if (Model != null)
            {
                model.IsSystemMode = this.Model.IsSystemMode;
                model.IsSyncMode = this.Model.IsSyncMode;
                model.GenerateClrProperties = this.Model.GenerateClrProperties;
            }
            // Tracking is on so edits become the pending operations SaveModel needs.
            model.TrackChanges = true;

            return model;
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as AST.
        /// </summary>
        /// <param name="astStatement">The query represented by its AST root node.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>A collection of entity objects that match the passed query.</returns>
        internal ICollection<EntityObject> Select(AstStatement astStatement, SelectCache cache = null)
        {
            // The client's AST select returns an observable. ToEnumerable blocks until it
            // completes, and ToList buffers every row.
            return DbClient.Select(astStatement, Model, new SelectSettings { Environment = Environment }, null, cache).ToEnumerable().ToList();
        }

        /// <summary>
        /// Returns a collection of entity objects with a maximum of the specified number of rows.
        /// </summary>
        /// <param name="astStatement">The query represented by its AST root node.</param>
        /// <param name="rowCount">The maximum number of rows to be returned by this viewer.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <remarks>
        /// If you do not wish to impose a row limit, set the parameter rowCount to int.MaxValue.
        /// </remarks>
        /// <returns>A collection of entity objects that match the passed query.</returns>
        internal ICollection<EntityObject> SelectTop(AstStatement astStatement, int rowCount, SelectCache cache = null)
        {
            // rowCount becomes MaxRowCount; the client's observable is drained synchronously.
            SelectSettings settings = new SelectSettings { MaxRowCount = rowCount, Environment = Environment };

            return DbClient.Select(astStatement, Model, settings, null, cache).ToEnumerable().ToList();
        }

        internal ICollection<EntityObject> SelectTop(AstStatement astStatement, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Same as above, with the parameters passed through.
            SelectSettings settings = new SelectSettings { MaxRowCount = rowCount, Environment = Environment };

            return DbClient.Select(astStatement, Model, settings, queryParameters, cache).ToEnumerable().ToList();
        }

        /// <summary>
        /// Returns a collection of entity objects by passing a query as AST.
        /// </summary>
        /// <param name="astStatement">The query represented by its AST root node.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <param name="cache">The select cache to be used for caching. Default value is null.</param>
        /// <returns>A collection of entity objects that match the passed query.</returns>
        internal ICollection<EntityObject> Select(AstStatement astStatement, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            // Runs the AST with parameters and collects every row synchronously.
            return DbClient.Select(astStatement, Model, new SelectSettings { Environment = Environment }, queryParameters, cache).ToEnumerable().ToList();
        }

        /// <summary>
        /// Returns the single entity object that matches the passed query.
        /// </summary>
        /// <param name="astStatement">The query represented by its AST root node.</param>
        /// <param name="queryParameters">The <see cref="QueryParameter"/> used.</param>
        /// <returns>
        /// An entity object or null if none is found matching the query.
        /// </returns>
        internal EntityObject SelectSingle(AstStatement astStatement, IEnumerable<QueryParameter> queryParameters)
        {
            // Limited to one row and drained synchronously. Returns the first row or null.
            List<EntityObject> entityObjects = DbClient.Select(astStatement, Model, new SelectSettings { MaxRowCount = 1, Environment = Environment }, queryParameters).ToEnumerable().ToList();

            return entityObjects.Count > 0 ? entityObjects.First() : null;
        }

        /// <summary>
        /// Replaces the environment by the environment of the given user account.
        /// </summary>
        /// <param name="userGuid">The id of the user account.</param>
        internal void ImpersonateUser(Guid userGuid)
        {
            // Writes the field directly and replaces the whole environment. The original user
            // fields are not changed, so audit entries still name the logged-on user.
            environment = InitializeEnvironment(this, userGuid, true);
        }

        /// <summary>
        /// Starts the impersonation of the given user account. Requires the admin role.
        /// </summary>
        /// <param name="userGuid">The id of the user account to impersonate.</param>
        internal void BeginImpersonateUser(Guid userGuid)
        {
            // The admin check runs before the environment changes. A warning is then logged with
            // the client's account id and the target id.
            this.CheckHasAdminRole(null);
            ImpersonateUser(userGuid);
            Logger.Write(LogLevel.Warning, "User {0} started the impersonation of {1}!", DbClient.UserAccountId, userGuid);
        }

        /// <summary>
        /// Ends the impersonation and restores the environment of the logged on user.
        /// </summary>
        internal void EndImpersonateUser()
        {
            // The impersonated user's detail id is read only for the log line. It stays Guid.Empty
            // when there is no current user.
            Guid impersonatedUserUuid = Guid.Empty;
            if (environment != null && environment.CurrentUser != null)
            {
                impersonatedUserUuid = environment.CurrentUser.ObjectUuid;
            }

            // Restores the environment of the account the client was opened with.
            ImpersonateUser(DbClient.UserAccountId);
            Logger.Write(LogLevel.Warning, "User {0} ended the impersonation of {1}!", DbClient.UserAccountId, impersonatedUserUuid);
        }

        /// <summary>
        /// Reloads the related objects of the given entity object from the database.
        /// </summary>
        /// <param name="entityObject">The entity object whose relations are reloaded.</param>
        /// <param name="includeClause">The include clause describing the nested relations to include.</param>
        /// <returns>An observable returning the entity object once the relations have been reloaded.</returns>
        internal IObservable<EntityObject> ReloadRelationsFromDatabaseAsync(EntityObject entityObject, string includeClause)
        {
            // The include clause is parsed into paths: each .Include('a.b.c') becomes the parts a,
            // b and c.
            var includePaths = new List<string[]>();

            if (!string.IsNullOrEmpty(includeClause))
            {
                foreach (var match in Regex.Matches(includeClause, @"\.Include\(['""][\w\.]+['""]\)"))
                {
                    // Substring(10, length - 12) drops the leading ".Include('" (10 characters)
                    // and the trailing "')" (2 characters). For example,
                    // ".Include('Project.Customer')" gives "Project.Customer", split into two
                    // parts.
                    includePaths.Add(match.ToString().Substring(10, match.ToString().Length - 12).Split(new[] { '.' }));
                }
            }

            IObservable<EntityObject> result = null;

            // One reload for each relation that currently holds an object. Empty relations are
            // skipped.
            foreach (Relation relation in entityObject.Entity.Relations)
            {
                var relatedObject = entityObject.GetMember(relation.Name) as EntityObject;
                if (relatedObject != null)
                {
                    string include = string.Empty;
                    // An empty string includes everything. A null clause adds no include.
                    // Otherwise, paths whose first part names the target entity add their
                    // remaining parts; for example, the path Project, Customer on a relation
                    // targeting Project adds ".Include('Customer')".
                    if (includeClause == string.Empty)
                    {
                        include = ".Include(*)";
                    }
                    else
                    {
                        includePaths
                            .Where(i => (i.First() == relation.Target.Name || i.First() == relation.Target.NonPrefixedName) && i.Length > 1)
                            .ToList()
                            .ForEach(i =>
                            {
                                // Aggregate rejoins the remaining parts with dots; for example,
                                // Customer and Address become "Customer.Address".
                                include += string.Format(".Include('{0}')", i.Skip(1).Aggregate(string.Empty, (sum, next) => sum + (sum.Length > 0 ? "." : string.Empty) + next));
                            });
                    }

                    // The name under which the reloaded object is written back when it arrives.
                    string relationName = relation.Name;
                    // A deferred single select per relation. Results are observed on the
                    // dispatcher, so SetMember writes the reloaded object on the dispatcher
                    // thread.
                    var reloadedRelation = SelectSingleAsync(
                            string.Format("From C In {0}{1} Where C.{0}Uuid = @RelationObjectUuid Select C", relation.Target.Name, include),
                            new List<QueryParameter> { new QueryParameter("@RelationObjectUuid", relatedObject.ObjectUuid) })
                        .ObserveOnDispatcher()
                        .Do(eo => entityObject.SetMember(relationName, eo, false, true));
                    // Each reload is mapped back to the parent object, so every branch emits the
                    // same value.
                    var reloadedObject = reloadedRelation.Select(eo => entityObject);

                    if (result == null)
                    {
                        result = reloadedObject;
                    }
                    else
                    {
                        // ForkJoin waits for every reload to finish and then emits once, keeping
                        // the parent object.
                        result = result.ForkJoin(reloadedObject, (l, r) => r);
                    }
                }
            }

            if (result == null)
            {
                // With no related objects, the observable emits the object once and completes.
                // Unsubscribing writes a line to the console.
                result = Observable.Create<EntityObject>(observable =>
                {
                    observable.OnNext(entityObject);
                    observable.OnCompleted();
                    return new Action(() => Console.WriteLine("Observer has unsubscribed"));
                });
            }

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Evaluates an execution time.
        /// </summary>
        /// <param name="entityObject">An entity object.</param>
        /// <returns></returns>
        private static TriggerExecutionTime GetExecutionTime(EntityObject entityObject)
        {
            // Checked in order, so new wins over deleted: a new object that is also deleted gives
            // OnInsert. A changed object gives OnUpdate, a deleted one OnDelete, and anything else
            // falls back to OnUpdate.
            TriggerExecutionTime executionTime = TriggerExecutionTime.OnUpdate;
            if (entityObject.IsNew)
            {
                executionTime = TriggerExecutionTime.OnInsert;
            }
            else if (entityObject.IsChanged && !entityObject.IsDeleted)
            {
                executionTime = TriggerExecutionTime.OnUpdate;
            }
            else if (entityObject.IsDeleted)
            {
                executionTime = TriggerExecutionTime.OnDelete;
            }

            return executionTime;
        }

        /// <summary>
        /// All the Begin...Callback methods forward to InvokeCallback, which requires the async
        /// state to be an AsyncState.
        /// </summary>
        private void BeginSelectCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSelectWithParamsCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSelectSingleCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSelectSingleWithParamsCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSelectByExampleCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginGetModelCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSaveCallBack(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginDeleteCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginExecuteScriptCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSavePendingChangesCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private void BeginSelectTopCallback(IAsyncResult asynchronousResult)
        {
            this.InvokeCallback(asynchronousResult);
        }

        private IObservable<Model> GetModelAsync()
        {
            // Defer returns whatever Model holds at subscription time, not at the time of this
            // call.
            return Observable.Defer(() => Observable.Return(this.Model));
        }

        private static IEnumerable<QueryParameter> ProcessDlrQueryCollection(IEnumerable<KeyValuePair<object, object>> properties, out string query, out int rowCount)
        {
            const string queryMissingExceptionMessage = "You have to pass a 'Query' parameter.";
            // Entries are split by whether their key text starts with "@": those become query
            // parameters, and the others are control keys. For example, {"Query": q, "@Id": 5}
            // gives the query q and the parameter @Id = 5.
            var parameterGroups = properties.GroupBy(p => p.Key.ToString().StartsWith("@")).ToDictionary(g => g.Key);

            // Without any control keys there can be no Query key, so the same error is thrown.
            if (!parameterGroups.ContainsKey(false))
            {
                throw new ArgumentException(queryMissingExceptionMessage);
            }

            var plainParameters = parameterGroups[false].ToDictionary(p => p.Key, p => p.Value);

            if (plainParameters.ContainsKey("Query"))
            {
                query = plainParameters["Query"].ToString();
            }
            else
            {
                throw new ArgumentException(queryMissingExceptionMessage);
            }

            if (plainParameters.ContainsKey("RowCount"))
            {
                // Convert.ToInt32 accepts numeric strings and other numeric types. A missing key
                // gives -1, which callers treat as "no limit".
                rowCount = Convert.ToInt32(plainParameters["RowCount"]);
            }
            else
            {
                rowCount = -1;
            }

            var queryParameters = new List<QueryParameter>();

            // "@" keys keep their full name, including the "@", as the parameter name.
            if (parameterGroups.ContainsKey(true))
            {
                queryParameters.AddRange(parameterGroups[true].Select(p => new QueryParameter(p.Key.ToString(), p.Value)));
            }

            // A QueryParameters entry adds more parameters. It may be any sequence of
            // QueryParameter, or a Python list, whose QueryParameter items are kept and whose
            // other items are dropped.
            if (plainParameters.ContainsKey("QueryParameters"))
            {
                if (plainParameters["QueryParameters"] is IEnumerable<QueryParameter>)
                {
                    queryParameters.AddRange(plainParameters["QueryParameters"] as IEnumerable<QueryParameter>);
                }
                else if (plainParameters["QueryParameters"] is PythonList)
                {
                    queryParameters.AddRange((plainParameters["QueryParameters"] as PythonList).OfType<QueryParameter>());
                }
            }

            return queryParameters;
        }

        /// <summary>
        /// Saves the all changed entity objects.
        /// </summary>
        /// <param name="instances"></param>
        /// <param name="savedChanges"></param>
        /// <param name="modelEntityName"></param>
        /// <returns>The number of saved objects</returns>
        private int SaveChanges(EntityObject[] instances, int savedChanges, string modelEntityName)
        {
            // Only enabled OnEverySave triggers run per object here. Once triggers are handled by
            // ExecuteOnceTriggers.
            var loopTriggers = Model.Entities[modelEntityName].Triggers.Where(t => !t.IsDisabled && t.ExecutionMode == TriggerExecutionMode.OnEverySave);
            Func<Trigger, bool> beforePredicate = t => t.TriggerType == TriggerType.BeforeSave;
            Func<Trigger, bool> postPredicate = t => t.TriggerType == TriggerType.AfterSave;
            IEnumerable<Trigger> beforeSaveTriggers = null;
            IEnumerable<Trigger> afterSaveTriggers = null;
            foreach (EntityObject entityObject in instances)
            {
                // Objects that were never stored but are deleted are skipped and not counted.
                if (entityObject.HasBeenPersisted || !entityObject.IsDeleted)
                {
                    TriggerExecutionTime executionTime = GetExecutionTime(entityObject);
                    EntityObject[] tempInstances = { entityObject };
                    TriggerArgs triggerArgs = null;

                    // The filters depend on each object's own execution time, so objects in one
                    // batch can fire different triggers.
                    beforeSaveTriggers = loopTriggers.Where(t => beforePredicate(t) && (t.ExecutionTime & executionTime) == executionTime);
                    afterSaveTriggers = loopTriggers.Where(t => postPredicate(t) && (t.ExecutionTime & executionTime) == executionTime);

                    if ((beforeSaveTriggers != null && beforeSaveTriggers.Any())
                        || (afterSaveTriggers != null && afterSaveTriggers.Any()))
                    {
                        // TriggerArgs are built for each object only when one of its triggers
                        // applies. Otherwise they stay null and ExecuteTriggers receives no
                        // triggers to run.
                        triggerArgs = TriggerArgs.Create(this, tempInstances, executionTime, null, true);
                    }

                    ExecuteTriggers(beforeSaveTriggers, tempInstances, triggerArgs);
                    // Uses the default resetCrudStatus of true, so the object's flags are reset
                    // right after its write. SaveChanges took its snapshot beforehand.
                    SaveObjectInternal(entityObject, null);
                    ExecuteTriggers(afterSaveTriggers, tempInstances, triggerArgs);
                    // Counts only objects that reached SaveObjectInternal without throwing.
                    savedChanges++;
                }
            }
            return savedChanges;
        }

        /// <summary>
        /// Handles triggers that are executed only once.
        /// </summary>
        /// <param name="triggerType"></param>
        /// <param name="modelEntityName"></param>
        /// <param name="eosToInsertByModelEntity"></param>
        /// <param name="eosToUpdateByModelEntity"></param>
        /// <param name="eosToDeleteByModelEntity"></param>
        /// <param name="insertTriggerArgs"></param>
        /// <param name="updateTriggerArgs"></param>
        /// <param name="deleteTriggerArgs"></param>
        private void ExecuteOnceTriggers(TriggerType triggerType,
                                         string modelEntityName,
                                         EntityObject[] eosToInsertByModelEntity,
                                         EntityObject[] eosToUpdateByModelEntity,
                                         EntityObject[] eosToDeleteByModelEntity,
                                         TriggerArgs insertTriggerArgs,
                                         TriggerArgs updateTriggerArgs,
                                         TriggerArgs deleteTriggerArgs)
        {
            // Selects the entity's enabled Once triggers of the given type. Each operation subset
            // then runs once against the whole set of objects for that operation, with its
            // prepared TriggerArgs; a trigger flagged for several operations runs once per
            // matching set.
            var executeOnceTriggers = Model.Entities[modelEntityName].Triggers.Where(t => !t.IsDisabled && t.ExecutionMode == TriggerExecutionMode.Once).Where(t => t.TriggerType == triggerType);
            
            if (executeOnceTriggers != null && executeOnceTriggers.Any())
            {
                ExecuteTriggers(executeOnceTriggers.Where(t => (t.ExecutionTime & TriggerExecutionTime.OnInsert) == TriggerExecutionTime.OnInsert), eosToInsertByModelEntity, insertTriggerArgs);
                ExecuteTriggers(executeOnceTriggers.Where(t => (t.ExecutionTime & TriggerExecutionTime.OnUpdate) == TriggerExecutionTime.OnUpdate), eosToUpdateByModelEntity, updateTriggerArgs);
                ExecuteTriggers(executeOnceTriggers.Where(t => (t.ExecutionTime & TriggerExecutionTime.OnDelete) == TriggerExecutionTime.OnDelete), eosToDeleteByModelEntity, deleteTriggerArgs);
            }
        }

        private void InvokeCallback(IAsyncResult asynchronousResult)
        {
            // The cast throws when the async state is not an AsyncState.
            AsyncState state = (AsyncState)asynchronousResult.AsyncState;
            state.Callback(asynchronousResult);
        }

        private void SaveModel(Model model, Guid currentSyncSource, bool checkPermissions)
        {
            // The admin role check comes first. The public entry points reach here with
            // checkPermissions true.
            if (checkPermissions)
            {
                this.CheckHasAdminRole(model);
            }
            if (!model.TrackChanges)
            {
                Logger.Write(LogLevel.Error, "Only writable models can be saved.\r\n{0}", System.Environment.StackTrace);
                throw new ArgumentException("Only writable models can be saved.");
            }

            // The culture and property rules below are enforced only outside sync mode.
            if (model != null && !model.IsSyncMode)
            {

                // When cultures exist or culture changes are pending, exactly one default culture
                // is required. For example, two cultures marked default throw the more-than-one
                // error, and none marked throws the no-default error.
                if (model.Cultures != null &&
                    (model.PendingOperations.PendingOperations.Any(o => o.Element is Culture) ||
                     model.Cultures.Any()))
                {
                    var countDefaultCultures = model.Cultures.Count(c => c.IsDefaultCulture);

                    if (countDefaultCultures > 1)
                    {
                        throw new ModelValidationException(Resource.DataContext_MoreThanOneDefaultCulture);
                    }

                    if (countDefaultCultures == 0)
                    {
                        throw new ModelValidationException(Resource.DataContext_NoDefaultCultureDefined);
                    }

                    // A pending deletion of a culture that is marked default is refused.
                    var deletedDefaultCulture = model.PendingOperations.PendingOperations.OfType<DeleteOperation>().FirstOrDefault(d => d.Element is Culture && (d.Element as Culture).IsDefaultCulture);
                    if (deletedDefaultCulture != null)
                    {
                        throw new ModelValidationException(String.Format(Resource.DataContext_DeleteDefaultCulture, deletedDefaultCulture.Element.Name));
                    }

                    // Only the first pending update on a non-localized text property is examined.
                    // If that update changed IsLocalized, turning localisation off is refused.
                    var firstPropertychange = model.PendingOperations.PendingOperations.OfType<UpdateOperation>().FirstOrDefault(d => d.Element is TextProperty && !(d.Element as TextProperty).IsLocalized);

                    if (firstPropertychange != null && firstPropertychange.PropertyName == "IsLocalized")
                    {
                        throw new ModelValidationException(String.Format(Resource.DataContext_SetLocalizedToFalse, firstPropertychange.Element.Name));
                    }
                }

                // Localized text properties require at least one culture.
                if (!model.Cultures.Any() &&
                    model.PendingOperations.PendingOperations.Any(d => d.Element is TextProperty && (d.Element as TextProperty).IsLocalized))
                {
                    throw new ModelValidationException(Resource.DataContext_NoLocalizationWithoutCulture);
                }

                // IsNullable of binary properties can never be changed through a model save. Every
                // offending property is listed as Entity.Property in the message.
                var nullableChanges = model.PendingOperations.PendingOperations
                                                            .OfType<UpdateOperation>()
                                                            .Where(o => o.Element is BinaryProperty && o.PropertyName == "IsNullable")
                                                            .ToList();

                if (nullableChanges.Count > 0)
                {
                    throw new ModelValidationException(string.Format("BinaryProperty.IsNullable can not be changed: {0}", string.Join(", ", nullableChanges.Select(p => string.Format("{0}.{1}", p.Element.Parent.Name, p.Element.Name)))));
                }
            }

            try
            {
                // A model with no pending operations saves nothing and opens no transaction.
                if (model.PendingOperations.PendingOperations.Count > 0)
                {
                    DbClient.BeginTransaction();
                    // The operations are read-only while they are written. The finally block makes
                    // them writable again even when the save fails.
                    model.PendingOperations.IsReadOnly = true;
                    try
                    {
                        // Guid.Empty is turned into null, meaning "no sync source".
                        SavePendingOperations(model, currentSyncSource != System.Guid.Empty ? currentSyncSource : (Guid?)null);
                        // RefreshModel reloads this context's Model if the stored version changed.
                        // The saved model's operations are cleared only after that succeeds.
                        RefreshModel();
                        model.PendingOperations.IsReadOnly = false;
                        model.PendingOperations.ClearPendingOperations();
                    }
                    finally
                    {
                        model.PendingOperations.IsReadOnly = false;
                    }

                    DbClient.TryCommitTransaction();
                }
            }
            catch (Exception ex)
            {
                DbClient.TryRollbackTransaction();
                Logger.Write(LogLevel.Error, "Message:{0}\nStackTracke:{1}", ex.Message, ex.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Executes a trigger on a given group of instances.
        /// </summary>
        /// <param name="triggers">Defines the triggers that are executed.</param>
        /// <param name="entityObjects">Provides the objects that are relevant for the trigger execution.</param>
        /// <param name="triggerArgs">Provides additional information for the trigger execution if necessary.
        /// These can be null if the execution does not need any additional information.</param>
        private void ExecuteTriggers(IEnumerable<Trigger> triggers, EntityObject[] entityObjects, TriggerArgs triggerArgs)
        {
            // Locks on the context, so triggers started from several threads on this context run
            // one after another.
            lock (this)
            {
                // Nothing runs when there are no triggers or no objects. The model entity is taken
                // from the first object, so every object must belong to that entity.
                if (triggers != null && triggers.Any() && entityObjects != null && entityObjects.Length > 0)
                {
                    var modelEntity = entityObjects.First().Entity;

                    // One ExecutionContext is shared by all triggers in the loop, so a trigger
                    // sees changes an earlier trigger made to it. Inserted and Deleted come from
                    // triggerArgs.
                    var context = new ExecutionContext
                    {
                        InputSet = entityObjects,
                        DataContext = this,
                        ModelEntity = modelEntity,
                        Inserted = triggerArgs.Inserted,
                        Deleted = triggerArgs.Deleted,
                    };

                    foreach (var trigger in triggers)
                    {
                        trigger.Execute(context);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares operation type, user, and new values and commites it via database client.
        /// </summary>
        /// <param name="entityObject">The affected entity object.</param>
        private void PrepareAndPersistAuditTrailEntry(EntityObject entityObject)
        {
            // The audit object is dynamic. Its members are assigned by name and resolved at run
            // time against the audit trail entity.
            dynamic auditTrailObject = entityObject.Entity.CreateAuditTrailMessage();

            // Without a sync configuration, the replica id is Guid.Empty.
            var config = DbClient.GetSyncConfig();
            if (config != null)
            {
                auditTrailObject.ClientReplicaId = config.ReplicaId;
            }
            else
            {
                auditTrailObject.ClientReplicaId = Guid.Empty;
            }

            auditTrailObject.EntityObjectUuid = entityObject.ObjectUuid;

            var objectDescription = entityObject.ToString();
            // The description is cut to the MaxStorageSize of the EntityObjectDescription
            // property. For example, a 300-character description with a limit of 255 stores the
            // first 255 characters.
            var objectDescriptionOperation = auditTrailObject.Entity.Properties["EntityObjectDescription"] as DaldaVia.Data.DataModel.TextProperty;

            if (objectDescription.Length > objectDescriptionOperation.MaxStorageSize)
            {
                auditTrailObject.EntityObjectDescription = objectDescription.Substring(0, (objectDescriptionOperation).MaxStorageSize);
            }
            else
            {
                auditTrailObject.EntityObjectDescription = entityObject.ToString();
            }

            // User fields stay unset when there is no current user. During impersonation they name
            // the impersonated user, while the Original fields set below name the logged-on user.
            if (this.Environment != null && this.Environment.CurrentUser != null)
            {
                auditTrailObject.UserDetailUuid = this.Environment.CurrentUser.ObjectUuid;
                auditTrailObject.Username = this.Environment.CurrentUser.GetMember("Username").ToString();
            }

            // Only clients other than SqlDbClient get a timestamp from here.
            if (!(DbClient is SqlDbClient))
            {
                auditTrailObject.OperationTimestamp = DateTime.UtcNow;
            }

            // The operation follows the flags: new and not deleted is Insert, stored and changed
            // is Update, stored and deleted is Delete. Anything else, such as new and deleted,
            // writes no entry.
            DatabaseOperation operation;
            if (entityObject.IsNew && !entityObject.IsDeleted)
            {
                operation = DatabaseOperation.Insert;
            }
            else if (!entityObject.IsNew && entityObject.IsChanged && !entityObject.IsDeleted)
            {
                operation = DatabaseOperation.Update;
            }
            else if (!entityObject.IsNew && entityObject.IsDeleted)
            {
                operation = DatabaseOperation.Delete;
            }
            else
            {
                // save shall be ignored
                return;
            }

            auditTrailObject.OperationType = operation.ToString();

            EntityObject tempMemberPurged = null;

            // Updates and deletes reload the stored row with permissions ignored, so the writer
            // can compare old and new values.
            if (operation == DatabaseOperation.Update || operation == DatabaseOperation.Delete)
            {
                string selectForTempMemberPurgedClause = string.Empty;

                // With the reload option, the select lists every persisted property, every
                // relation and the Uuid explicitly and auto-includes relations. Otherwise a plain
                // select by id is used.
                if (auditTrailReloadDataOfDeletedObject)
                {
                    var propertiesFromEntity = entityObject.Entity.PersistedProperties.Select(x => TCQLExpression.Member(TCQLExpression.Property(x.NonPrefixedName)));
                    var propertiesFromRelations = entityObject.Entity.Relations.Select(x => TCQLExpression.Member(TCQLExpression.Property(x.NonPrefixedName)));
                    var propertiesFromEntityUuid = TCQLExpression.Member(TCQLExpression.Property(entityObject.Entity.Name + "Uuid"));
                    var members = propertiesFromEntity.Concat(propertiesFromRelations).Concat(new List<MemberDeclarationForwarded>() { propertiesFromEntityUuid });

                    var converter = new SyntaxASTToTCQL();
                    var srcEntity = TCQLExpression.From(entityObject.ModelEntityName);

                    var filter = TCQLExpression.MakeBinary(BinaryOperator.Equals, TCQLExpression.Property(entityObject.Entity.Name + "Uuid"), TCQLExpression.Parameter("Id"));
                    string returnEntityAlias = entityObject.ModelEntityName;

                    var query = TCQLExpression.Query(srcEntity, filter, TCQLExpression.SelectNewWith(returnEntityAlias, members.ToArray()));
                    converter.VisitQuery(query);
                    selectForTempMemberPurgedClause = converter.Result;

                    tempMemberPurged = this.DbClient.Select(selectForTempMemberPurgedClause, Model, new SelectSettings { MaxRowCount = 1, Environment = this.Environment, IgnorePermissions = true, AutoIncludeRelations = true}, new QueryParameter[] { new QueryParameter("@Id", entityObject.ObjectUuid) }).FirstOrDefault();

                }
                else
                {
                    selectForTempMemberPurgedClause = string.Format(CultureInfo.InvariantCulture, "From Current In {0} Where Current.{0}Uuid = @Id Select Current", entityObject.ModelEntityName);
                    tempMemberPurged = this.DbClient.Select(selectForTempMemberPurgedClause, Model, new SelectSettings { MaxRowCount = 1, Environment = this.Environment, IgnorePermissions = true }, new QueryParameter[] { new QueryParameter("@Id", entityObject.ObjectUuid) }).FirstOrDefault();
                }
            }

            // Stored localized texts are loaded into the old row only when the entity has
            // localized text properties, the object carries localized values, and the old row was
            // found.
            if (entityObject.Entity.PersistedProperties.Where(x => x is DaldaVia.Data.DataModel.TextProperty).Cast<DaldaVia.Data.DataModel.TextProperty>().Any(x => x.IsLocalized)
                &&
                entityObject.LocalizedPropertyValues != null
                &&
                tempMemberPurged != null)
            {
                this.ReadLocalizedTextValues(tempMemberPurged);
            }

            var modifiedEntityAttributeNames = (IEnumerable<string>)null;
            var builder = new StringBuilder();
            // The XML has no declaration, is indented, and has character checking turned off, so
            // unusual text values do not stop the write.
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true, CheckCharacters = false };
            using (var writer = XmlWriter.Create(builder, settings))
            {
                // The writer compares the old row with the object, writes the XML, and reports the
                // names of the changed members.
                XmlAuditTrailWriter.WriteAuditTrail(tempMemberPurged, entityObject, writer, out modifiedEntityAttributeNames, operation);
            }

            // Stored as UTF-8 bytes. The changed member names are sorted and comma-joined, for
            // example "Amount,Description".
            auditTrailObject.LogContent = System.Text.Encoding.UTF8.GetBytes(builder.ToString());
            auditTrailObject.ChangedMembers = string.Join(",",modifiedEntityAttributeNames.OrderBy(m => m));
            auditTrailObject.OriginalUserDetailUuid = originalUserDetailUuid;
            auditTrailObject.OriginalUsername = originalUsername;

            // A delete whose stored row was not found writes no entry. Otherwise the entry goes
            // through the public SaveObject with permissions ignored, so the audit entity's own
            // triggers and transaction handling apply.
            if (operation != DatabaseOperation.Delete || tempMemberPurged != null)
            {
                this.SaveObject(auditTrailObject, new SaveSettings { IgnorePermissions = true });
            }
        }

        #endregion

        /// <summary>
        /// The delegate type returned for Create names. The params array lets scripts pass the id
        /// and the initial properties as separate arguments.
        /// </summary>
        internal delegate EntityObject CreateObjectHandler(params object[] parameter);
    }
}

namespace DaldaVia.Data.AsyncOperations
{
    using System.Collections.Generic;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;

    // Delegate types of the data context operations, for their BeginInvoke/EndInvoke pairs; imported
    // inside DataContext's namespace block so they take precedence over the TCQL syntax node names.
    internal delegate ICollection<EntityObject> Select(string query, SelectCache cache);

    internal delegate ICollection<EntityObject> SelectWithParams(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache);

    internal delegate EntityObject SelectSingle(string query, SelectCache cache);

    internal delegate EntityObject SelectSingleWithParams(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache);

    internal delegate ICollection<EntityObject> SelectTop(string query, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache);

    internal delegate EntityObject SelectByExample(IEntityObject entityObject, bool autoIncludeRelations, SelectCache cache);

    internal delegate ICollection<EntityObject> SelectAstStatement(AstStatement astStatement, SelectCache cache);

    internal delegate ICollection<EntityObject> SelectAstStatementWithParams(AstStatement astStatement, IEnumerable<QueryParameter> queryParameters, SelectCache cache);

    internal delegate ICollection<EntityObject> SelectAstStatementTop(AstStatement astStatement, int rowCount, SelectCache cache);

    internal delegate ICollection<EntityObject> SelectAstStatementTopWithParams(AstStatement astStatement, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache);

    internal delegate void Save(EntityObject entityObject);

    internal delegate int SaveChanges(ChangeTracker tracker);

    internal delegate void Delete(EntityObject entityObject);

    internal delegate void SavePendingChanges(Model model);

    internal delegate string ExecuteScript(DaldaVia.Data.Scripting.ExecutionInfo script);
}
