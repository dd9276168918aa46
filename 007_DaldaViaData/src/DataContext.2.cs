using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xaml;
using System.Xml;
using DaldaVia.Common;
using DaldaVia.Data.AuditTrail;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Syntax;
using DaldaVia.Data.RoutingService;
using DaldaVia.Data.Scripting;
using DaldaVia.Data.Security;
using DaldaVia.Data.Sync;
using WebManagementService;

namespace DaldaVia.Data
{
    /// <summary>
    /// Per user session datacontext for retrieving, saving and deleting entity objects.
    /// </summary>
    [DataContract]
    public sealed class DataContext : DynamicObject, IDisposable, IDataContext
    {
        DaldaVia.Data.DataModel.Model IDataContext.Model
        {
            get
            {
                return this.Model;
            }
        }

        NameLocalizer IDataContext.Localizer
        {
            get
            {
                return this.Localizer;
            }
        }

        Task IDataContext.SaveObjectAsync(EntityObject entityObject)
        {
            return this.SaveObjectAsync(entityObject).ToTask();
        }

        Task IDataContext.DeleteObjectAsync(EntityObject entityObject)
        {
            return this.DeleteObjectAsync(entityObject).ToTask();
        }

        Task IDataContext.SaveChangesAsync(ChangeTracker changes)
        {
            return this.SaveChangesAsync(changes).ToTask();
        }

        Task IDataContext.SelectMultipleAsync(QueryRequest[] queries, System.Threading.CancellationToken cancellationToken)
        {
            return this.SelectMultipleAsync(queries, cancellationToken);
        }

        /// <summary>
        /// Executes the specified model action.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        /// <param name="executionContext">The context the action is executed in.</param>
        /// <returns>The result of the action, containing the exception if the execution failed.</returns>
        public ActionResult ExecuteAction(ModelAction action, ExecutionContext executionContext)
        {
            try
            {
                action.Execute(executionContext);
                return new ActionResult(executionContext.ScriptOutput, executionContext.InputSet, null, executionContext.ActionResult);
            }
            catch (Exception ex)
            {
                // On failure the script output is reported as empty, and the exception travels in
                // the result instead of being thrown.
                return new ActionResult(string.Empty, executionContext.InputSet, ex, null);
            }
        }

        /// <summary>
        /// Asynchronously executes the script of the listname in the request object.
        /// </summary>
        /// <param name="request">Request containing listname and condition</param>
        /// <returns>Task with EntityObject[] containing the result of the script</returns>
        public Task<EntityObject[]> GetScriptListResultAsync(ScriptListRequest request)
        {
            return Task.Factory.StartNewWithCulture(() =>
                this.GetScriptResultByListName(request.ListName, "getItems", request.QueryParameters, request.Condition)
                .ToArray()
            );
        }

        #region ctor

        private DataContext() { }
        #endregion

        #region props
        /// <summary>
        /// Gets the model instance.
        /// </summary>
        /// <value>The model.</value>
        [DataMember]
        public DaldaVia.Data.DataModel.Model Model { get; private set; }
        
        /// <summary>
        /// Gets or sets the calculation environment. 
        /// </summary>
        /// <value>The environment.</value>
        public Environment Environment
        {
            get
            {
                return this.environment;
            }
            private set
            {
                this.environment = value;
            }
        }

        private Environment environment;

        /// <summary>
        /// Datacontext type. A server data context is used to synchronize data, a client data context is a portable silverlight data context, and app is default.
        /// </summary>
        public DataContextType DataContextType
        {
            get
            {
                return this.dataContextType;
            }
            private set
            {
                this.dataContextType = value;
            }
        }

        private DataContextType dataContextType;

        /// <summary>
        /// Gets or sets the localizer on server side. The default value is null.
        /// </summary>
        /// <value>The localizer.</value>
        public NameLocalizer Localizer { get; private set; }

        #endregion

        #region helper methods
        /// <summary>
        /// The root object keeps its binary values, and related objects lose theirs. Visited is
        /// tracked per relation, so cycles stop, but a relation met again on another path is not
        /// followed a second time.
        /// </summary>
        internal static void PruneBinaryProperties(EntityObject baseObject, bool isRoot, HashSet<Relation> visited = null)
        {
            if (!isRoot)
            {
                foreach (var binaryProperty in baseObject.Entity.Properties.OfType<BinaryProperty>())
                {
                    if (baseObject.GetMember(binaryProperty.Name) is byte[])
                    {
                        baseObject.SetMember(binaryProperty.Name, null, true, false);
                    }
                }
            }
            if (visited == null)
            {
                visited = new HashSet<Relation>();
            }

            foreach (var relation in baseObject.Entity.Relations)
            {
                if (!visited.Contains(relation))
                {
                    visited.Add(relation);
                    int position;
                    bool isPerRecord;
                    int cultureInfoIndex;
                    string chaarsetName;
                    if (baseObject.ContentMap.TryGetFullInfo(relation.Name, out position, out isPerRecord, out cultureInfoIndex, out chaarsetName))
                    {
                        var obj = baseObject.GetMember(position) as EntityObject;
                        if (obj != null)
                        {
                            PruneBinaryProperties(obj, false, visited);
                        }
                    }
                }
            }
        }

        internal static string BuildLocalizedSecurityMessage(IEnumerable<Permission> permissions, NameLocalizer localizer)
        {
            if (permissions != null)
            {
                IEnumerable<string> messages = null;
                if (localizer != null)
                {
                    // If no localized text exists for the current culture, the permission's own
                    // message is used.
                    messages = permissions.Select(x => localizer.GetLocalizedMessage(x, CultureInfo.CurrentCulture) ?? x.Message).ToArray();
                }
                else
                {
                    messages = permissions.Select(x => x.Message).ToArray();
                }
                return string.Join("\n", messages.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Gets the database connection client for this data context.
        /// </summary>
        /// <value>The db client.</value>
        public DbClient DbClient
        {
            get
            {
                return this.dbClient;
            }
            private set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.dbClient = value;
            }
        }

        private DbClient dbClient;

        /// <summary>
        /// Gets/Sets the collection of operation validation certificates. 
        /// </summary>
        /// <value>The certificates.</value>
        internal IEnumerable<X509Certificate2> Certificates
        {
            get
            {
                return this.certificates;
            }
            set
            {
                this.certificates = value;
            }
        }

        private IEnumerable<X509Certificate2> certificates;

        /// <summary>
        /// Indicates whether signature validation of script operations should be performed (only relevant on client side).
        /// </summary>
        /// <value>The validate operation.</value>
        internal bool AllowUnsignedScripts { get; set; }

        #region static methods
        /// <summary>
        /// Creates a new data context with the specified settings.
        /// </summary>
        /// <param name="settings">The settings for the data context.</param>
        /// <returns>Returns a new, empty, data context.</returns>
        public static DataContext Create(DataContextSettings settings)
        {
            // Exactly one of DbClient and DbClientSettings must be given, unless
            // SkipDbClientCreation is set. If both are null, or both are set, the two null tests
            // are equal and creation throws. With SkipDbClientCreation the context may end up with
            // no DbClient at all.
            if ((settings.DbClient == null) == (settings.DbClientSettings == null) && !settings.SkipDbClientCreation)
            {
                throw new ArgumentException("You have to specify either settings.DbClient or settings.DbClientSettings");
            }

            var context = new DataContext();

            if (settings.DbClient != null)
            {
                context.DbClient = settings.DbClient;
            }
            else if (!settings.SkipDbClientCreation)
            {
                context.DbClient = DbClient.Create(settings.DbClientSettings);
            }

            if (settings.InitializationXamlModelStream != null)
            {
                context.Model = XamlServices.Load(settings.InitializationXamlModelStream) as DaldaVia.Data.DataModel.Model;
                if (context.Model == null)
                {
                    throw new ArgumentException("Could not successfully read XAML from stream.");
                }
            }
            else if (settings.Model != null)
            {
                context.Model = settings.Model;
            }
            else
            {
                context.Model = context.GetWritableModel();
            }

            context.Model.IsSyncMode = settings.IsSyncMode;
            context.Model.GenerateClrProperties = settings.GenerateClrProperties;

            context.AllowUnsignedScripts = settings.AllowUnsignedScripts;

            context.Localizer = settings.Localizer;
            context.auditTrailReloadDataOfDeletedObject = settings.AuditTrailReloadDataOfDeletedObject;

            if (!context.AllowUnsignedScripts)
            {
                context.Certificates = settings.Certificates;
            }

            // This is decided by settings.Model alone. A model loaded from XAML or deserialized
            // from the database also counts as new and runs in system mode until creation ends.
            var creatingNewModel = settings.Model == null;
            if (creatingNewModel)
            {
                context.EnableSystemMode();
            }

            // An unfrozen model is a model being edited. Its changes must be tracked so that they
            // can be saved as pending operations.
            if (!context.Model.IsFrozen) // Starting model editor on existing model
            {
                context.Model.TrackChanges = true;
            }

            // Create operations are queued for the loaded XAML model, and the database model is
            // then merged into it through DeserializeModel.
            if (settings.InitializationXamlModelStream != null)
            {
                context.Model.EnqueueModelCreateOperations();
                context.DbClient.DeserializeModel(context.Model);
            }

            if (settings.InstallMissingSystemEntities)
            {
                // Execute install components 
                var installationManager = InstallationManager.Create(context, context.Model);
                using (var installSystemEntitiesStream = typeof(DbClient).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemEntities.xaml"))
                {
                    var installationGroup = XamlServices.Load(installSystemEntitiesStream) as InstallationGroup;

                    installationManager.InstallMissingUpdateBatches(installationGroup.Components, null);
                }
            }
            else if (settings.PerformVersionCheck)
            {
                try
                {
                    context.PerformSystemBatchChecks();
                }
                catch (VersionCheckException)
                {
                    // The DbClient is only disposed here when this method created it. A client
                    // passed in by the caller is left for the caller to dispose.
                    if (settings.DbClient == null)
                    {
                        context.dbClient.Dispose();
                    }
                    throw;
                }
            }

                // only finalize the model when it's not a sync datacontext
                if (settings.DataContextType != DataContextType.Server || !context.Model.IsSyncMode)
                {
                    if (!context.Model.IsFrozen)
                    {
                        context.Model.Freeze();
                        context.Model.TrackChanges = false;
                    }
                }

                if (creatingNewModel)
                {
                    context.DisableSystemMode();
                }

                context.DataContextType = settings.DataContextType;

                // A supplied environment is cloned for this context. Otherwise one is built for
                // the DbClient account, unless no DbClient was created.
                if (settings.Environment != null)
                {
                    context.Environment = settings.Environment.CloneForFork(context);
                }
                else if (!settings.SkipDbClientCreation)
                {
                    context.InitializeEnvironment(context.DbClient.UserAccountId, true);
                }

                if (context.Localizer != null && settings.PrepareLocalizations)
                {
                    context.Localizer.PrepareLocalizations(context);
                }


                // An explicit original user, such as one passed on from an impersonating context,
                // takes priority over the user the environment was built for.
                if (settings.OriginalUserDetailUuid != null && settings.OriginalUserDetailUuid != Guid.Empty)
                {
                    context.originalUserDetailUuid = settings.OriginalUserDetailUuid.Value;
                    context.originalUsername = settings.OriginalUsername;
                }
                else if (context.Environment != null && context.Environment.CurrentUser != null)
                {
                    context.originalUserDetailUuid = (Guid)context.Environment.CurrentUser.GetMember("APP_UserDetailUuid");
                    context.originalUsername = context.Environment.CurrentUser.GetMember("APP_Username") as string;
                }

                return context;
            }

        /// <summary>
        /// Creates a new data context with predefined environment settings
        /// </summary>
        /// <param name="userName">Username to use for authentication</param>
        /// <param name="password">Password to use for authentication</param>
        /// <param name="endpointName">Endpoint name used to connect to ManagementService (optional)</param>
        /// <param name="settings">DataContextSettings, this function will supplement the DbClientSettings property</param>
        /// <param name="endpointAddress">Endpoint address used to connect to ManagementService (optional)</param>
        /// <returns>A data context</returns>
        public static DataContext Create(string userName, string password, string endpointName, DataContextSettings settings, string endpointAddress = null)
        {
            ManagementService channel = null;

            channel = ManagementServiceProxy.Create(userName, password, endpointName, endpointAddress);            

            // Get the environment settings from the service
            var infoOverview = channel.GetConnectionInformationExtended(userName);

            var connectionStringBuilder = new SqlConnectionStringBuilder(infoOverview.ConnectionString);

            // Connections always request encryption. Server certificate checks are relaxed only
            // when MagicKeyHelper says so.
            connectionStringBuilder.TrustServerCertificate = MagicKeyHelper.HasRelaxedAzureSSLValidation;
            connectionStringBuilder.Encrypt = true;
            settings.DbClientSettings.ProviderName = "System.Data.SqlClient";
            settings.DbClientSettings.ConnectionString = connectionStringBuilder.ConnectionString;
            settings.DbClientSettings.AzureBlobStorageAccountName = infoOverview.BlobStorageAccountName;
            settings.DbClientSettings.AzureSharedAccessKey = infoOverview.SharedAccessKey;
            settings.DbClientSettings.TenantSchema = infoOverview.Tenant;
            // Contexts made from service credentials always run the version checks and never
            // install system objects or entities.
            settings.DbClientSettings.PerformVersionCheck = true;
            settings.DbClientSettings.InstallMissingSystemObjects = false;
            settings.DbClientSettings.UserAccountId = infoOverview.UserAccountId;
            settings.PerformVersionCheck = true;
            settings.InstallMissingSystemEntities = false; 
            settings.DataContextType = DataContextType.Server;

            return DataContext.Create(settings);
        }

        /// <summary>
        /// Creates a new data context with predefined environment settings
        /// </summary>
        /// <returns>A data context</returns>
        public static DataContext Create(string userName, string password, string endpointName, string endpointAddress)
        {
            return DataContext.Create(userName, password, endpointName, new DataContextSettings { DbClientSettings = new DbClientSettings() }, endpointAddress);
        }

        /// <summary>
        /// Creates a new data context with predefined environment settings, supplementing the ambient db client settings.
        /// </summary>
        /// <returns>A data context</returns>
        public static DataContext Create(string userName, string password, string endpointName)
        {
            return DataContext.Create(userName, password, endpointName, new DataContextSettings { DbClientSettings = new DbClientSettings() });
        }

        /// <summary>
        /// Creates a new data context with predefined environment settings, supplementing the ambient db client settings.
        /// </summary>
        /// <returns>A data context</returns>
        public static DataContext Create(string userName, string password)
        {
            return DataContext.Create(userName, password, string.Empty);
        }

        /// <summary>
        /// Retrieves the version of the product and of each database.
        /// </summary>
        /// <param name="userName">Username to use for authentication</param>
        /// <param name="password">Password to use for authentication</param>
        /// <param name="endpointName">Endpoint name used to connect to ManagementService (optional)</param>
        /// <param name="endpointAddress">Endpoint address used to connect to ManagementService (optional)</param>
        /// <returns>The version information overview.</returns>
        public static VersionInformationOverview GetVersionInformation(string userName, string password, string endpointName, string endpointAddress = null)
        {
            ManagementService channel = ManagementServiceProxy.Create(userName, password, endpointName, endpointAddress);

            return channel.GetVersionInformation();
        }
        #endregion
        #endregion

        #region observables
        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public IObservable<EntityObject> SelectAsync(string query, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter> queryParameters, DaldaVia.Data.Database.SelectCache cache = null)
        {
            SelectWithParams func = this.Select;

            var selectAsyncFunc = Observable.FromAsyncPattern<string, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter>, DaldaVia.Data.Database.SelectCache, ICollection<EntityObject>>
                        (func.BeginInvoke, func.EndInvoke);

            // Defer runs the query on every subscription, not when the observable is created.
            // SelectMany flattens the returned collection into single items.
            return
                Observable.Defer(
             () =>
             selectAsyncFunc(query, queryParameters, cache)
             ).SelectMany(t => t);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public IObservable<EntityObject> SelectAsync(DaldaVia.Data.QueryLanguage.Syntax.Query query, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter> queryParameters, DaldaVia.Data.Database.SelectCache cache = null)
        {
            return SelectAsync(query.ToTCQL(), queryParameters, cache);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An IObservable of EntityObject.</returns>
        public IObservable<EntityObject> SelectSingleAsync(string query, DaldaVia.Data.Database.SelectCache cache = null)
        {
            SelectSingle func = this.SelectSingle;

            var selectSingleAsyncFunc = Observable.FromAsyncPattern<string, DaldaVia.Data.Database.SelectCache, EntityObject>
                (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectSingleAsyncFunc(query, cache)
             );
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="queryParameters">Parameters related to the query</param>
        /// <returns>An IObservable of EntityObject.</returns>
        public IObservable<EntityObject> SelectSingleAsync(DaldaVia.Data.QueryLanguage.Syntax.Query query, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter> queryParameters)
        {
            return SelectSingleAsync(query.ToTCQL(), queryParameters);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        public IObservable<EntityObject> SelectSingleAsync(string query, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter> queryParameters, DaldaVia.Data.Database.SelectCache cache = null)
        {
            SelectSingleWithParams func = this.SelectSingle;

            var selectSingleAsyncfunc = Observable.FromAsyncPattern<string, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter>, DaldaVia.Data.Database.SelectCache, EntityObject>
                    (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectSingleAsyncfunc(query, queryParameters, cache)
             );
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="rowCount">Number of rows to fetch.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public IObservable<EntityObject> SelectTopAsync(string query, int rowCount, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter> queryParameters, DaldaVia.Data.Database.SelectCache cache = null)
        {
            SelectTop func = this.SelectTop;

            var selectTopAsyncFunc = Observable.FromAsyncPattern<string, int, IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter>, DaldaVia.Data.Database.SelectCache, ICollection<EntityObject>>
                    (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectTopAsyncFunc(query, rowCount, queryParameters, cache)
             ).SelectMany(t => t);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="entityObject">The proxy object to query the data context for.</param>
        /// <returns>An IObservable of EntityObject.</returns>
        public IObservable<EntityObject> SelectSingleAsync(IEntityObject entityObject)
        {
            return SelectSingleAsync(entityObject, false, null);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="entityObject">The proxy object to query the data context for.</param>
        /// <param name="autoIncludeRelations">Automatically include all relations</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An IObservable of EntityObject.</returns>
        public IObservable<EntityObject> SelectSingleAsync(IEntityObject entityObject, bool autoIncludeRelations, DaldaVia.Data.Database.SelectCache cache = null)
        {
            SelectByExample func = this.SelectSingle;

            var selectByExampleAsyncFunc = Observable.FromAsyncPattern<IEntityObject, bool, DaldaVia.Data.Database.SelectCache, EntityObject>
                                (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectByExampleAsyncFunc(entityObject, autoIncludeRelations, cache)
             );
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="rowCount">Number of rows to fetch.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public IObservable<EntityObject> SelectTopAsync(string query, int rowCount, DaldaVia.Data.Database.SelectCache cache = null)
        {
            SelectTop func = this.SelectTop;

            var selectTopAsyncFunc = Observable.FromAsyncPattern<string, int, DaldaVia.Data.QueryLanguage.QueryParameter[], DaldaVia.Data.Database.SelectCache, ICollection<EntityObject>>
                                (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectTopAsyncFunc(query, rowCount, new DaldaVia.Data.QueryLanguage.QueryParameter[] { }, cache)
             ).SelectMany(t => t);
        }
        #endregion

        #region Select

        /// <summary>
        /// Asynchronously begins a query to the data context.
        /// </summary>
        /// <param name="query">The TCQL query the database.</param>
        /// <param name="callback">The callback method to invoke when the database has returned a result on the query.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSelect(string query, AsyncCallback callback, object state)
        {
            Select func = this.Select;

            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(query, null, BeginSelectCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a query to the data context.
        /// </summary>
        /// <param name="query">The query string to query the database with.</param>
        /// <param name="queryParameters">Enumerable of query parameters passed to the database, can be null.</param>
        /// <param name="callback">The callback method to invoke when the database has returned a result on the query.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSelect(string query, IEnumerable<QueryParameter> queryParameters, AsyncCallback callback, object state)
        {
            SelectWithParams func = this.Select;

            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(query, queryParameters, null, BeginSelectWithParamsCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a query to the data context.
        /// </summary>
        /// <param name="query">The TCQL query the database.</param>
        /// <param name="callback">The callback method to invoke when the database has returned a result on the query.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSelectSingle(string query, AsyncCallback callback, object state)
        {
            SelectSingle func = this.SelectSingle;

            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(query, null, BeginSelectSingleCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a query to the data context.
        /// </summary>
        /// <param name="query">The query string to query the database with.</param>
        /// <param name="queryParameters">Enumerable of query parameters passed to the database, can be null.</param>
        /// <param name="callback">The callback method to invoke when the database has returned a result on the query.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSelectSingle(string query, IEnumerable<QueryParameter> queryParameters, AsyncCallback callback, object state)
        {
            SelectSingleWithParams func = this.SelectSingle;

            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(query, queryParameters, null, BeginSelectSingleWithParamsCallback, asyncState);
        }

        /// <summary>
        /// Queries an entity object from the data context whose identity is specified by an ObjectUuid and an ModelEntityName
        /// </summary>
        /// <param name="entityObject">The proxy object to query the data context for</param>
        /// <param name="callback">The callback method to invoke when the database has returned a result on the query.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSelectSingle(IEntityObject entityObject, AsyncCallback callback, object state)
        {
            SelectByExample func = this.SelectSingle;

            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(entityObject, true, null, BeginSelectByExampleCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a save operation to the data context.
        /// </summary>
        /// <param name="entity">The EntityObject to save changes to.</param>
        /// <param name="callback">The callback method to invoke when the save operation have been commited to the database.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSave(EntityObject entity, AsyncCallback callback, object state)
        {
            Save func = this.SaveObject;
            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(entity, BeginSaveCallBack, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a delete operation to the data context.
        /// </summary>
        /// <param name="entity">The EntityObject to delete.</param>
        /// <param name="callback">The callback method to invoke when the delete operation have been commited to the database.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginDelete(EntityObject entity, AsyncCallback callback, object state)
        {
            Delete func = this.DeleteObject;
            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(entity, BeginDeleteCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a save operation to the data context.
        /// </summary>
        /// <param name="model">The Model to save changes to.</param>
        /// <param name="callback">The callback method to invoke when the save operation have been commited to the database.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSavePendingChanges(DaldaVia.Data.DataModel.Model model, AsyncCallback callback, object state)
        {
            SavePendingChanges func = this.SaveModel;
            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(model, BeginSavePendingChangesCallback, asyncState);
        }

        /// <summary>
        /// Asynchronously begins a query to the data context. Makes use of an asynchronous pattern.
        /// </summary>
        /// <param name="query">The TCQL query the database.</param>
        /// <param name="rowCount">Number of rows to return</param>
        /// <param name="callback">The callback method to invoke when the database has returned a result on the query.</param>
        /// <param name="state">An object that can be used to identify the current operation. This object will be passed to the callback method.</param>
        public void BeginSelectTop(string query, int rowCount, AsyncCallback callback, object state)
        {
            SelectTop func = this.SelectTop;

            var asyncState = new AsyncState(callback, state);

            func.BeginInvoke(query, rowCount, new QueryParameter[] { }, null, BeginSelectTopCallback, asyncState);
        }

        /// <summary>
        /// Ends a query to the data context.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginQuery was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginQuery.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginQuery is returned.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> EndSelect<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            // The delegate type shows which BeginSelect overload started the call, so the right
            // EndInvoke is used.
            if (result.AsyncDelegate is Select)
                return ((Select)result.AsyncDelegate).EndInvoke(asynchronousResult);
            else
                return ((SelectWithParams)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        /// <summary>
        /// Ends a query to the data context.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginQuery was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginQuery.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginQuery is returned.</param>
        /// <returns>The EntityObject that was identified in the query.</returns>
        public EntityObject EndSelectSingle<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            if (result.AsyncDelegate is SelectSingle)
                return ((SelectSingle)result.AsyncDelegate).EndInvoke(asynchronousResult);
            else
                if (result.AsyncDelegate is SelectByExample)
                    return ((SelectByExample)result.AsyncDelegate).EndInvoke(asynchronousResult);
                else
                    return ((SelectSingleWithParams)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        /// <summary>
        /// Ends the execution of a script and send out the standard output from the script.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginExecuteScript was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginExecuteScript.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginExecuteScript is returned.</param>
        public string EndExecuteScript<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            return ((ExecuteScript)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        /// <summary>
        /// Ends a query to the data context with no returned result.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginQuery was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginQuery.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginQuery is returned.</param>
        public void EndSavePendingChanges<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            ((SavePendingChanges)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        /// <summary>
        /// Ends a save operation.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginSave was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginSave.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginSave is returned.</param>
        public void EndSave<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            ((Save)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        /// <summary>
        /// Ends a delete operation.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginDelete was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginDelete.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginDelete is returned.</param>
        public void EndDelete<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            ((Delete)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        /// <summary>
        /// Ends a query to the data context.
        /// </summary>
        /// <typeparam name="T">A class. If it is provided when BeginQuery was called, the state of that object is returned.</typeparam>
        /// <param name="asynchronousResult">The <see cref="T:System.IAsyncResult"/> instance returned by BeginQuery.</param>
        /// <param name="state">Out parameter to which the client application state passed to BeginQuery is returned.</param>
        public void EndSelectTop<T>(IAsyncResult asynchronousResult, out T state) where T : class
        {
            var asyncState = (AsyncState)asynchronousResult.AsyncState;
            var result = (AsyncResult)asynchronousResult;
            state = asyncState.State as T;

            ((SelectTop)result.AsyncDelegate).EndInvoke(asynchronousResult);
        }

        #endregion

        [Obsolete("Avoid until task based implementation becomes available.")]
        /// <summary>
        /// Asynchronously queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>
        /// An IObservable of EntityObjects
        /// </returns>
        public IObservable<EntityObject> SelectAsync(string query, DaldaVia.Data.Database.SelectCache cache = null)
        {
            Select func = this.Select;

            var selectAsyncFunc = Observable.FromAsyncPattern<string, DaldaVia.Data.Database.SelectCache, ICollection<EntityObject>>
                                (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () => 
             selectAsyncFunc(query, cache)
             ).SelectMany(t => t);
        }

        [Obsolete("Avoid until task based implementation becomes available.")]
        /// <summary>
        /// Performs an asynchronous save operation.
        /// </summary>
        /// <param name="entityObject">EntityObject to save.</param>
        public IObservable<Unit> SaveObjectAsync(EntityObject entityObject)
        {
            Save func = this.SaveObject;

            var saveAsyncFunc = Observable.FromAsyncPattern<EntityObject>(func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () => 
             saveAsyncFunc(entityObject)
             );
        }

        [Obsolete("Avoid until task based implementation becomes available.")]
        /// <summary>
        /// Performs an asynchronous save operation of all objects in the provided change tracker.
        /// </summary>
        /// <param name="tracker">ChangeTracker containing all changed objects.</param>
        /// <returns>Number of objects saved</returns>
        public IObservable<int> SaveChangesAsync(ChangeTracker tracker)
        {
            SaveChanges func = this.SaveChanges;

            var saveChangesAsyncFunc = Observable.FromAsyncPattern<ChangeTracker, int>(func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             saveChangesAsyncFunc(tracker)
             );
        }

        [Obsolete("Avoid until task based implementation becomes available.")]
        /// <summary>
        /// Performs an asynchronous delete operation.
        /// </summary>
        /// <param name="entityObject">EntityObject to delete.</param>
        public IObservable<Unit> DeleteObjectAsync(EntityObject entityObject)
        {
            Delete func = this.DeleteObject;

            var deleteAsyncFunc = Observable.FromAsyncPattern<EntityObject>(func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             deleteAsyncFunc(entityObject)
             );
        }

        /// <summary>
        /// Executes multiple queries asynchronously.
        /// </summary>
        /// <param name="queries">The queries to execute.</param>
        /// <param name="cancellationToken">Token to cancel the queries.</param>
        /// <returns>A task that completes when all queries have completed.</returns>
        public Task SelectMultipleAsync(QueryRequest[] queries, System.Threading.CancellationToken cancellationToken)
        {
            foreach (var query in queries)
            {
                // Only queries without settings are given the current environment. Settings
                // supplied by the caller are kept as they are.
                if (query.Settings == null)
                    query.Settings = new SelectSettings { Environment = this.Environment };
            }
            // The DbClient call starts the queries. The returned task completes when every
            // QueryTask has completed and faults if any of them fails.
            this.DbClient.SelectMultipleAsync(queries, this.Model, cancellationToken);
            return Task.WhenAll(queries.Select(x => x.QueryTask));
        }

        /// <summary>
        /// Executes the script with the specified listName and returns the returned ICollection of EntityObjects.
        /// </summary>
        /// <param name="listName">Name of the list.</param>
        /// <param name="methodName">Name of the method. Default should be 'getItems'</param>
        /// <param name="queryParameters">Parameters passed to the script.</param>
        /// <param name="condition">Condition passed to the script.</param>
        /// <returns>The entity objects returned by the script.</returns>
        public ICollection<EntityObject> GetScriptResultByListName(string listName, string methodName, IEnumerable<QueryParameter> queryParameters, string condition = null)
        {
            EntityView entityview = null;
            if (Model.EntityViews.TryGetValue(listName, out entityview))
            {
                //Get all hyperlink nodes and remove it to prevent parse errors & performance problems
                var parameters = new object[] { this, queryParameters, condition };
                var markup = entityview.ConfigurationMarkup;
                // Hyperlink elements are cut out of the markup before it is parsed into a List.
                // The lazy "+?" makes each match stop at the first closing Hyperlink tag, so two
                // links in a row are removed one at a time rather than as one span. Every match is
                // removed with string.Replace, so any identical copy elsewhere in the markup goes
                // as well.
                var matches = Regex.Matches(entityview.ConfigurationMarkup, @"<[\w\s]+.Hyperlink\w*>[\s\S\w\W]+?</[\w\s]+.Hyperlink\w*>");
                foreach (var match in matches)
                {
                    markup = markup.Replace(match.ToString(), string.Empty);
                }
                
                var lv = new EntityView() { ConfigurationMarkup = markup };                
                var exec = new ExecutionInfo() { Script = ((List)lv.Configuration).ScriptSource };

                if (!String.IsNullOrEmpty(listName))
                    exec.ModelElementPath = Path.Combine("List", listName);

                var result = this.GetFunctionScriptResultWithoutAdminPermissions<IEnumerable<EntityObject>>(exec, methodName, parameters);

                // this value can be null, even when the return statement returned null
                if (result == null)
                {
                    Logger.Write(LogLevel.Warn, "Script result of list '{0}' is null. Either null is explicitly returned or a return statement is missing.", listName);
                    result = Enumerable.Empty<EntityObject>();
                }
                return result.ToList();
            }

            throw new SemanticException(String.Format("List with name '{0}' does not exist", listName));
        }

        /// <summary>
        /// Returns ModelEntity which contains the returned instance provided by a list script
        /// </summary>
        /// <param name="listName">Listname to search for</param>
        /// <param name="methodName">Methodname to invoke which is expected to return ModelEntityBase</param>
        /// <returns>ModelEntityBase</returns>
        public ModelEntityBase GetScriptResultModelEntityByListName(string listName, string methodName)
        {
            EntityView entityview = null;
            if (Model.EntityViews.TryGetValue(listName, out entityview))
            {
                //Get all hyperlink nodes and remove it to prevent parse errors & performance problems 
                var markup = entityview.ConfigurationMarkup;
                // Same hyperlink stripping as in GetScriptResultByListName. The two copies must
                // stay in step so that both methods parse the same markup.
                var matches = Regex.Matches(entityview.ConfigurationMarkup, @"<[\w\s]+.Hyperlink\w*>[\s\S\w\W]+?</[\w\s]+.Hyperlink\w*>");
                foreach (var match in matches)
                {
                    markup = markup.Replace(match.ToString(), string.Empty);
                }
                
                var lv = new EntityView() { ConfigurationMarkup = markup };                
                var exec = new ExecutionInfo() { Script = ((List)lv.Configuration).ScriptSource };

                if (!String.IsNullOrEmpty(listName))
                    exec.ModelElementPath = Path.Combine("List", listName);

                // Unlike the list variant, a null result is returned to the caller as null.
                var result = this.GetFunctionScriptResultWithoutAdminPermissions<ModelEntityBase>(exec, methodName, this);

                // this value can be null, even when the return statement returned null
                if (result == null)
                {
                    Logger.Write(LogLevel.Warn, "Result model entity of list '{0}' is null. Either null is explicitly returned or a return statement is missing.", listName);
                }
                return result;
            }

            throw new SemanticException(String.Format("List with name '{0}' does not exist", listName));
        }

        /// <summary>
        /// Reloads the environment.
        /// Use this after fork if the data context has to be reused with newer data.
        /// </summary>
        public void RefreshEnvironment()
        {
            if (this.Environment != null && this.Environment.CurrentUser != null)
            {
                var currentUser = this.Environment.CurrentUser.GetMember("APP_UserAccount") as EntityObject;
                if (currentUser != null)
                    this.Environment = this.InitializeEnvironment(currentUser.ObjectUuid);
            }
            else
            {
                Logger.Write(LogLevel.Warn, "DataContext.RefreshEnvironment: No previous Environment/CurrentUser present.");
            }
        }

        internal static void GenerateSelectSingleQuery(
            IEntityObject entityObject,
            Environment environment,
            bool autoIncludeRelations,
            out string query,
            out SelectSettings settings,
            out QueryParameter[] parameters)
        {
            // For example, the entity name "APP_Project" gives "From Current In APP_Project Where
            // Current.APP_ProjectUuid = @Id Select Current".
            query = string.Format(
                CultureInfo.InvariantCulture,
                "From Current In {0} Where Current.{0}Uuid = @Id Select Current",
                entityObject.ModelEntityName);

            settings = new SelectSettings
            {
                MaxRowCount = 1,
                Environment = environment,
                IncludeAll = autoIncludeRelations
            };

            // The Uuid is passed as a parameter, never formatted into the query text.
            parameters = new[] { new QueryParameter("@Id", entityObject.ObjectUuid) };
        }


        internal static IEnumerable<InstallationComponent> GetSystemEntitiesInstallationComponents()
        {
            using (var installUserManagementStream =
                typeof(DataContext).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemEntities.xaml"))
            {
                var installUserManagementGroup = XamlServices.Load(installUserManagementStream) as InstallationGroup;

                return installUserManagementGroup.Components;
            }
        }

        internal void PrepareQuery(string query, IEnumerable<QueryParameter> parameters, SelectSettings settings)
        {
            this.DbClient.PrepareQuery(DbClient.ParseQuery(query), this.Model, parameters, settings);
        }

        internal void ClearPreparedQueries(bool clearCache = false)
        {
            this.DbClient.ClearPreparedQueries(clearCache);
        }

        internal ICollection<EntityObject> Select(string query, IEnumerable<QueryParameter> queryParameters, SelectSettings settings, SelectCache cache = null)
        {
            settings.Environment = this.Environment;
            return this.DbClient.Select(query, this.Model, settings, queryParameters, cache);
        }

        internal IObservable<EntityObject> SelectAsync(AstStatement astStatement, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            SelectAstStatementWithParams func = this.Select;

            var selectAsyncFunc = Observable.FromAsyncPattern<AstStatement, IEnumerable<QueryParameter>, SelectCache, ICollection<EntityObject>>
                        (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectAsyncFunc(astStatement, queryParameters, cache)
             ).SelectMany(t => t);
        }

        internal IObservable<EntityObject> SelectAsync(AstStatement astStatement, SelectCache cache)
        {
            SelectAstStatement func = this.Select;

            var selectAsyncFunc = Observable.FromAsyncPattern<AstStatement, SelectCache, ICollection<EntityObject>>
                        (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectAsyncFunc(astStatement, cache)
             ).SelectMany(t => t);
        }

        internal IObservable<EntityObject> SelectTopAsync(AstStatement astStatement, int rowCount, SelectCache cache = null)
        {
            SelectAstStatementTop func = this.SelectTop;

            var selectTopAsyncFunc = Observable.FromAsyncPattern<AstStatement, int, SelectCache, ICollection<EntityObject>>
                                (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectTopAsyncFunc(astStatement, rowCount, cache)
             ).SelectMany(t => t);
        }

        internal IObservable<EntityObject> SelectTopAsync(AstStatement astStatement, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            SelectAstStatementTopWithParams func = this.SelectTop;

            var selectTopAsyncFunc = Observable.FromAsyncPattern<AstStatement, int, IEnumerable<QueryParameter>, SelectCache, ICollection<EntityObject>>
                                (func.BeginInvoke, func.EndInvoke);

            return
                Observable.Defer(
             () =>
             selectTopAsyncFunc(astStatement, rowCount, queryParameters, cache)
             ).SelectMany(t => t);
        }


        internal InstallationComponent[] GetSystemInstallationComponents()
        {
            return
                DbClient.GetSystemObjectsInstallationComponents().
                Union(GetSystemEntitiesInstallationComponents()).ToArray();
        }

        internal void PerformSystemBatchChecks()
        {
            // Compare local versions with installed versions:
            var componentStatus = InstallationManager.Create(this).GetInstallationComponentStatus(GetSystemInstallationComponents(),
                ibi => !ibi.FeatureGuid.HasValue /* performe check for system installation components */);

            // Either flag blocks the context. The binaries need components the database lacks, or
            // the database holds components the binaries do not know.
            if ((componentStatus & InstallationComponentStatus.BinariesContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Database is missing mandatory installation components.")
                {
                    InstallationComponentStatus = componentStatus
                };
            }

            if ((componentStatus & InstallationComponentStatus.DatabaseContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Database has unknown installation components installed.")
                {
                    InstallationComponentStatus = componentStatus
                };
            }

        }

        internal void PerformFeatureBatchChecks(IEnumerable<Feature> features)
        {
            var installationManager = InstallationManager.Create(this);
            var localVersions = features.SelectMany(c => c.InstallComponents);

            var componentStatus = installationManager.GetInstallationComponentStatus(localVersions,
                ibi => ibi.FeatureGuid.HasValue /* performe check for features */);

            if ((componentStatus & InstallationComponentStatus.DatabaseContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Binaries are missing mandatory features.")
                {
                    InstallationComponentStatus = componentStatus
                };
            }

            if ((componentStatus & InstallationComponentStatus.BinariesContainsMoreMandatory) != 0)
            {
                throw new VersionCheckException("Database is missing mandatory features.")
                {
                    InstallationComponentStatus = componentStatus
                };
            }
        }

        internal void PerformOptionalBatchChecks(IEnumerable<Feature> features)
        {
            var installationManager = InstallationManager.Create(this);

            IEnumerable<InstallationComponent> localVersions = GetSystemInstallationComponents();

            if (features != null)
            {
                localVersions = features.SelectMany(c => c.InstallComponents).Union(localVersions);
            }

            var componentStatus = installationManager.GetInstallationComponentStatus(localVersions, _ => true);

            // This only throws when all bits of BinariesContainsMore are set, not just some of
            // them.
            if ((componentStatus & InstallationComponentStatus.BinariesContainsMore) == InstallationComponentStatus.BinariesContainsMore)
            {
                throw new VersionCheckException("Database is missing optional features.")
                {
                    InstallationComponentStatus = componentStatus
                };
            }
        }

        internal void ExecuteOperation(Operation operation, Guid? currentSyncSource)
        {
            this.DbClient.ExecuteOperation(operation, currentSyncSource);
        }

        internal void SaveObjectInternal(EntityObject entityObject, Guid? currentSyncSource, bool resetCrudStatus = true, SaveSettings settings = null)
        {
            // Entities without their own table, and SYS_Entity rows, are refused before any
            // permission or trigger work.
            if (entityObject.Entity.PersistBehavior != PersistBehavior.Full)
            {
                throw new InvalidOperationException("An object with PersistBehavior.MetadataOnly or PersistBehavior.None cannot be saved as there exists not explicit table to save to!");
            }

            if (entityObject.Entity.Name == "SYS_Entity")
            {
                throw new InvalidOperationException("Cannot add, edit or delete instances of SYS_Entity!");
            }

            //The object is not persisted AND it is deleted, forego the persisting, while return no indication of failure.
            if (!entityObject.HasBeenPersisted && entityObject.IsDeleted)
            {
                return;
            }

            var m = Model.GetModel(entityObject.Entity);
            if (settings == null || !settings.IgnorePermissions)
            {
                if (!m.IsSystemMode && !m.IsSyncMode)
                {
                    // Permission evaluation and the EveryQuerySet refresh only run when the
                    // entity, one of its properties or one of its relations defines a permission.
                    // An entity with none is saved without any check.
                    if (entityObject.Entity.Permissions.Any() || entityObject.Entity.Properties.Any(p => p.Permissions.Any()) || entityObject.Entity.Relations.Any(p => p.Permissions.Any()))
                    {
                        // EveryQuerySets are refreshed before permissions are evaluated, so the
                        // checks below see the current set contents rather than the ones from an
                        // earlier save.
                        Environment.RefreshEveryQuerySets();
                        PermissionEvaluator.RefreshPermissions(entityObject, Environment);

                        Action<bool, IEnumerable<Permission>, PermissionType>
                            throwExceptionIfNoPermission = (hasPerm, perms, permType) =>
                            {
                                if (!hasPerm)
                                {
                                    // A missing Insert, Update or Delete right is reported with
                                    // the permissions of that type and with Write permissions,
                                    // because a Write permission covers all three. Only when no
                                    // such permission exists is the generic resource message used.
                                    var permissionsThatHasThisType = perms.Where(p => p.AccessType == permType || p.AccessType == PermissionType.Write);
                                    if (permissionsThatHasThisType.Count() > 0)
                                    {
                                        throw new SecurityException(BuildLocalizedSecurityMessage(permissionsThatHasThisType, this.Localizer));
                                    }
                                    // The UI culture is aligned with the culture before the
                                    // resource strings are read, so the generic message comes out
                                    // in the same language as the formatted data.
                                    System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                                    switch (permType)
                                    {
                                        case PermissionType.Insert:
                                            throw new SecurityException(Properties.Resource.DataContext_NoInsertPermissionDefined);
                                        case PermissionType.Update:
                                            throw new SecurityException(Properties.Resource.DataContext_NoUpdatePermissionDefined);
                                        case PermissionType.Delete:
                                            throw new SecurityException(Properties.Resource.DataContext_NoDeletePermissionDefined);
                                        case PermissionType.Write:
                                            throw new SecurityException(Properties.Resource.DataContext_NoWritePermissionDefined);
                                    }
                                }
                            };

                        bool success = false;
                        if (entityObject.IsNew)
                        {
                            // Both the current state and the initial state of the object must
                            // grant the right. A change that would only become allowed because of
                            // the new values is still refused.
                            success = PermissionEvaluator.HasEntityPermission(entityObject, PermissionType.Insert) && PermissionEvaluator.HasInitialEntityPermission(entityObject, PermissionType.Insert);
                            throwExceptionIfNoPermission(success, entityObject.Entity.EnabledPermissions, PermissionType.Insert);
                        }
                        else if (entityObject.IsDeleted)
                        {
                            success = PermissionEvaluator.HasEntityPermission(entityObject, PermissionType.Delete) && PermissionEvaluator.HasInitialEntityPermission(entityObject, PermissionType.Delete);
                            throwExceptionIfNoPermission(success, entityObject.Entity.EnabledPermissions, PermissionType.Delete);
                        }
                        else
                        {
                            success = PermissionEvaluator.HasEntityPermission(entityObject, PermissionType.Update) && PermissionEvaluator.HasInitialEntityPermission(entityObject, PermissionType.Update);
                            throwExceptionIfNoPermission(success, entityObject.Entity.EnabledPermissions, PermissionType.Update);
                        }

                        // Each changed member is checked on its own after the entity-level check,
                        // so a user allowed to update the record can still be stopped from
                        // changing a single property or relation.
                        foreach (var changedMember in entityObject.GetChangedMembers())
                        {
                            success = false;

                            if (entityObject.IsNew)
                            {
                                success =
                                    PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMember, PermissionType.Insert) &&
                                    PermissionEvaluator.HasMemberPermission(entityObject, changedMember, PermissionType.Insert);
                            }
                            else if (entityObject.IsDeleted)
                            {
                                success =
                                    PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMember, PermissionType.Delete) &&
                                    PermissionEvaluator.HasMemberPermission(entityObject, changedMember, PermissionType.Delete);
                            }
                            else if (!entityObject.IsNew)
                            {
                                success =
                                    PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMember, PermissionType.Update) &&
                                    PermissionEvaluator.HasMemberPermission(entityObject, changedMember, PermissionType.Update);
                            }
                            else
                            {
                                success =
                                    PermissionEvaluator.HasInitialMemberPermission(entityObject, changedMember, PermissionType.Write) &&
                                    PermissionEvaluator.HasMemberPermission(entityObject, changedMember, PermissionType.Write);
                            }

                            if (!m.IsSystemMode && !success)
                            {
                                bool perPerson;
                                string culture;
                                int position;
                                // When the flag returned by TryGetFullInfo is set, the member is
                                // reported with the permissions of the relation of that name.
                                // Otherwise it is reported with the property's permissions. The
                                // message lists the permissions of the member, not the ones that
                                // failed.
                                if (entityObject.ContentMap.TryGetFullInfo(changedMember, out position, out perPerson, out int _, out culture))
                                {
                                    if (perPerson)
                                    {
                                        //Found one relation.
                                        throw new SecurityException(BuildLocalizedSecurityMessage(entityObject.Entity.Relations[changedMember].EnabledPermissions, this.Localizer));
                                    }
                                    //Found a property.
                                    else throw new SecurityException(BuildLocalizedSecurityMessage(entityObject.Entity.Properties[changedMember].EnabledPermissions, this.Localizer));
                                }
                            }
                        }
                    }
                }
            }
            // Validation is skipped for deletes and in sync mode. Deleted objects do not need
            // valid values, and synced rows are taken as they come from the other replica.
            if (!Model.IsSyncMode && !entityObject.IsDeleted)
            {
                entityObject.Validate(this.Localizer);
            }

            entityObject.CurrentSyncSource = currentSyncSource;
            if (entityObject.IsNew || entityObject.IsChanged || entityObject.IsDeleted)
            {
                // An object that was never persisted and is now deleted gets no audit entry, since
                // there is no stored row for the entry to describe.
                var hasObjectBeenPersistedOrItIsNotDeleted = (!entityObject.IsDeleted || entityObject.HasBeenPersisted);
                if (!auditTrailDisabled && !Model.IsSyncMode && (entityObject.Entity.AuditMode == AuditMode.Audited) && hasObjectBeenPersistedOrItIsNotDeleted)
                {
                    this.PrepareAndPersistAuditTrailEntry(entityObject);
                }
                try
                {
                    this.DbClient.SaveObject(entityObject, currentSyncSource.HasValue, this.Model);
                    entityObject.HasBeenPersisted = true;
                }
                catch (SqlException e)
                {
                    // SQL Server reports foreign key failures only as message text, so the
                    // referenced table is recovered by matching that text. For example, 'table
                    // "dbo.APP_Project"' gives "APP_Project", which is then looked up among the
                    // relation targets of the entity. If no relation matches, the relation name in
                    // the message is left empty.
                    if (e.Message.Contains("statement conflicted with the FOREIGN KEY constraint"))
                    {
                        //-- the statement has been terminated...(Table:Relation_XX_FK).
                        // the entityObject is missing a reference to another entity, e.g., ownerId pointing to an entity in another tenant
                        Relation foreignKeyRelation = null;
                        var matches = Regex.Matches(e.Message, "table \"\\w+.\\w+\"");

                        if (matches.Count > 0)
                        {
                            var parts = matches[0].Value.Replace("\"", string.Empty).Replace("table ", String.Empty);
                            string relationTargetName = parts.Substring(parts.IndexOf(".") + 1);
                            foreignKeyRelation = entityObject.Entity.Relations.Where(r => r.Target.Name == relationTargetName).FirstOrDefault();
                        }

                        var entityFriendlyName = Localizer != null ? Localizer.GetLocalizedFriendlyName(entityObject.Entity, System.Threading.Thread.CurrentThread.CurrentUICulture) : entityObject.Entity.Name;
                        var relationFriendlyName = foreignKeyRelation == null ? string.Empty : (Localizer != null ? Localizer.GetLocalizedFriendlyName(foreignKeyRelation, System.Threading.Thread.CurrentThread.CurrentUICulture) : foreignKeyRelation.Name);
                        throw new Database.ForeignKeyException(string.Format(Properties.Resource.DbClient_ForeignKeyExceptionMessage, entityObject, entityFriendlyName, relationFriendlyName), entityObject, foreignKeyRelation, e); 
                    }

                    if (e.Message.Contains("The DELETE statement conflicted with the REFERENCE constraint"))
                    {
                        var tname = string.Empty;
                        var matches = Regex.Matches(e.Message, @"table "".+""");

                        if (matches.Count > 0)
                        {
                            // Substring(6) removes 'table ', the quotes are trimmed, and the part
                            // after the last dot is kept. For example, 'table "dbo.APP_Timesheet"'
                            // gives "APP_Timesheet".
                            tname = matches[0].Value.Substring(6).Trim(new[] { '"' }).Split('.').Last();
                        }

                        // The raw table name is kept when no localizer is set or when the table is
                        // not a model entity.
                        if (Localizer != null && Model.Entities.Contains(tname))
                        {
                            tname = Localizer.GetLocalizedFriendlyName(Model.Entities[tname], System.Threading.Thread.CurrentThread.CurrentUICulture);
                        }

                        throw new ForeignKeyDeleteConflictException(string.Format("Item cannot be deleted because items of type {0} contain references to this item.", tname), e);
                    }

                    // SQL errors that are not one of the two recognised constraint messages are
                    // rethrown unchanged.
                    throw;
                }
                // Callers that save several objects as one unit can pass false so that the flags
                // stay set until the whole unit commits.
                if (resetCrudStatus)
                {
                    entityObject.ResetCrudStatus();
                }
            }
        }

        internal void DeleteObjectInternal(EntityObject entityObject, Guid? currentSyncSource)
        {
            entityObject.MarkAsDeleted();
            this.SaveObjectInternal(entityObject, currentSyncSource);
        }

        internal void SaveModel(DaldaVia.Data.DataModel.Model model, Guid currentSyncSource)
        {
            this.SaveModel(model, currentSyncSource, true);
        }

        internal void DeleteObjects(IEnumerable<EntityObjectIdentification> objects, Guid? currentSyncSource)
        {
            this.DbClient.DeleteObjects(Model, this.Environment, objects, currentSyncSource);
        }

        internal void SavePendingOperations(DaldaVia.Data.DataModel.Model model, Guid? currentSyncSource)
        {
            try
            {
                DbClient.BeginTransaction();

                foreach (var operation in model.PendingOperations.PendingOperations)
                {
                    var uo = operation as UpdateOperation;

                    // Outside system mode, system and application-specific elements may only
                    // receive updates to ModelElement.UpdateableProperties. Any other update, and
                    // any delete, stops the whole batch and rolls it back.
                    if (!model.IsSystemMode && operation.Element.IsSystemOrApplicationSpecificElement)
                    {
                        if (uo != null && ModelElement.UpdateableProperties.Contains(uo.PropertyName))
                        {
                            Logger.Write(LogLevel.Info, "Either InvariantFrienldyName or DefaultDisplayProperty of an APP/SYS entity have been changed.");
                        }
                        else
                        {
                            string exceptionMessage = string.Format("Deletes or updates cannot be performed on system entities or properties when the data context is not in system mode.");
                            Logger.Write(LogLevel.Error, exceptionMessage);
                            throw new InsufficentRightsException(exceptionMessage);
                        }
                    }

                    this.ExecuteOperation(operation, currentSyncSource);
                }

                // Operations run in their list order inside one transaction, so either all of them
                // are applied or none is.
                DbClient.TryCommitTransaction();
            }
            catch (Exception ex)
            {
                DbClient.TryRollbackTransaction();
                Logger.Write(LogLevel.Error, "An error occurred while saving the model.\n\nMessage:{0}\n\nStackTrace:{1}", ex.Message, ex.StackTrace);
                throw;
            }
        }

        internal DaldaVia.Data.DataModel.Model GetWritableModel(bool duringSync)
        {
            // A Client context may still get a writable model while a sync runs, because sync
            // needs to apply model changes.
            if (this.DataContextType == DataContextType.Client && !duringSync)
            {
                throw new InvalidOperationException("A writable model cannot be requested, as the data context is of type \"client\".");
            }
            var writableModel = new DaldaVia.Data.DataModel.Model();
            this.DbClient.DeserializeModel(writableModel);
            // The new model copies the system, sync and CLR-property flags, so edits made through
            // it are checked the same way as the live model.
            if (Model != null)
            {
                writableModel.IsSystemMode = Model.IsSystemMode;
                writableModel.IsSyncMode = Model.IsSyncMode;
                writableModel.GenerateClrProperties = Model.GenerateClrProperties;
            }
            // TrackChanges makes the edits queue as pending operations, which SaveModel requires
            // before it will save the model.
            writableModel.TrackChanges = true;
            return writableModel;
        }

        internal ICollection<EntityObject> Select(DaldaVia.Data.QueryLanguage.AstStatement astStatement, SelectCache cache = null)
        {
            return this.DbClient.Select(astStatement, this.Model, new SelectSettings { Environment = this.Environment }, null, cache).ToEnumerable().ToList();
        }

        internal ICollection<EntityObject> SelectTop(DaldaVia.Data.QueryLanguage.AstStatement astStatement, int rowCount, SelectCache cache = null)
        {
            var settings = new SelectSettings { MaxRowCount = rowCount, Environment = this.Environment };
            return this.DbClient.Select(astStatement, this.Model, settings, null, cache).ToEnumerable().ToList();
        }

        internal ICollection<EntityObject> SelectTop(DaldaVia.Data.QueryLanguage.AstStatement astStatement, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            var settings = new SelectSettings { MaxRowCount = rowCount, Environment = this.Environment };
            return this.DbClient.Select(astStatement, this.Model, settings, queryParameters, cache).ToEnumerable().ToList();
        }

        internal ICollection<EntityObject> Select(DaldaVia.Data.QueryLanguage.AstStatement astStatement, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            return this.DbClient.Select(astStatement, this.Model, new SelectSettings { Environment = this.Environment }, queryParameters, cache).ToEnumerable().ToList();
        }

        internal EntityObject SelectSingle(DaldaVia.Data.QueryLanguage.AstStatement astStatement, IEnumerable<QueryParameter> queryParameters)
        {
            var collection = this.DbClient.Select(astStatement, this.Model, new SelectSettings { MaxRowCount = 1, Environment = this.Environment }, queryParameters, null).ToEnumerable().ToList();
            if (collection.Count() > 0)
            {
                return collection.First();
            }

            return null;
        }

        internal void ImpersonateUser(Guid userGuid)
        {
            this.environment = this.InitializeEnvironment(userGuid);
        }

        internal void BeginImpersonateUser(Guid userGuid)
        {
            this.CheckHasAdminRole(null);
            // The admin check runs before the environment is switched, so a failed check leaves
            // the current user unchanged.
            this.ImpersonateUser(userGuid);
            Logger.Write(LogLevel.Warn, "User {0} started the impersonation of {1}!", this.DbClient.UserAccountId, userGuid);
        }

        internal void EndImpersonateUser()
        {
            var impersonatedUser = Guid.Empty;
            if (this.environment != null && this.environment.CurrentUser != null)
            {
                impersonatedUser = this.environment.CurrentUser.ObjectUuid;
            }
            // Ending impersonation always returns to the DbClient account, not to the previous
            // user.
            this.ImpersonateUser(this.DbClient.UserAccountId);
            Logger.Write(LogLevel.Warn, "User {0} ended the impersonation of {1}!", this.DbClient.UserAccountId, impersonatedUser);
        }

        internal IObservable<EntityObject> ReloadRelationsFromDatabaseAsync(EntityObject entityObject, string includeClause)
        {
            var includes = new List<string[]>();
            if (!string.IsNullOrEmpty(includeClause))
            {
                foreach (var match in Regex.Matches(includeClause, @"\.Include\(['""][\w\.]+['""]\)"))
                {
                    // Each match looks like ".Include('A.B')". Substring(10, length - 12) drops
                    // the 10-character ".Include('" prefix and the 2-character "')" suffix. For
                    // example, ".Include('Project.Customer')" gives "Project.Customer", which is
                    // then split into ["Project", "Customer"].
                    includes.Add(match.ToString().Substring(10, match.ToString().Length - 12).Split('.'));
                }
            }

            IObservable<EntityObject> result = null;
            foreach (var relation in entityObject.Entity.Relations)
            {
                var relationObject = entityObject.GetMember(relation.Name) as EntityObject;
                if (relationObject != null)
                {
                    string include = string.Empty;
                    // An empty clause asks for the whole graph. A null clause goes to the else
                    // branch, where the include list is empty, so the relation is reloaded with no
                    // Include at all.
                    if (includeClause == string.Empty)
                    {
                        // Complete ObjectGraph.
                        include = ".Include(*)";
                    }
                    else
                    {
                        // Only paths whose first segment names this relation's target, prefixed or
                        // not, and that go at least one level deeper are used. The first segment
                        // is dropped because the new query already starts at the target. For
                        // example, ["Project", "Customer", "Country"] on a Project relation
                        // becomes ".Include('Customer.Country')".
                        includes.Where(i => (i.First() == relation.Target.Name || i.First() == relation.Target.NonPrefixedName) && i.Count() > 1).ToList().ForEach(i =>
                        {
                            include += ".Include('" + i.Skip(1).Aggregate(string.Empty, (sum, next) => sum + (sum.Length > 0 ? "." : string.Empty) + next.ToString()) + "')";
                        });
                    }

                    // The loop variable is copied so that the Do callback, which runs later on the
                    // dispatcher, sets the member of this relation and not the member of the last
                    // one.
                    var relationName = relation.Name; //This local variable will be captured in the closure for the lambda.
                    var resultTask =
                        from dataContext in this.SelectSingleAsync(
                            string.Format(CultureInfo.InvariantCulture, "From C In {0}{1} Where C.{0}Uuid = @RelationObjectUuid Select C", relation.Target.Name, include),
                            new List<QueryParameter> { new QueryParameter("@RelationObjectUuid", relationObject.ObjectUuid) }).ObserveOnDispatcher().Do(
                                eo =>
                                {
                                    entityObject.SetMember(relationName, eo, false, true);
                                })
                        select entityObject;

                    if (result == null)
                    {
                        result = resultTask;
                    }
                    else
                    {
                        // ForkJoin waits until all reload queries finish. The selector keeps the
                        // right-hand value, and every branch yields the same entityObject, so the
                        // combined stream still emits that object.
                        result = result.ForkJoin(resultTask, (l, r) => r);
                    }
                }
            }

            if (result == null)
            {
                // With no related objects to reload, the entity itself is emitted once and the
                // stream completes, so subscribers always get one value.
                result = Observable.Create<EntityObject>(observable =>
                {
                    observable.OnNext(entityObject);
                    observable.OnCompleted();
                    return () => { Console.WriteLine("Observer has unsubscribed"); };
                });
            }

            return result;
        }

        #region private methods
        private static IEnumerable<DaldaVia.Data.QueryLanguage.QueryParameter> ProcessDlrQueryCollection(IEnumerable<KeyValuePair<object, object>> properties, out string query, out int rowCount)
        {
            var exceptionMessage = "You have to pass a 'Query' parameter.";

            // Keys starting with "@" become query parameters. All other keys are settings such as
            // Query, RowCount and QueryParameters. For example, {Query: "...", "@Id": g} gives the
            // query text and one parameter named "@Id".
            var dict = properties.GroupBy(p => p.Key.ToString().StartsWith("@")).ToDictionary(g => g.Key);

            // Without any non-"@" key there can be no Query entry, so this fails early with the
            // same message as the missing-Query case.
            if (!dict.ContainsKey(false))
            {
                throw new ArgumentException(exceptionMessage);
            }

            var dictionary = dict[false].ToDictionary(p => p.Key, p => p.Value);

            if (dictionary.ContainsKey("Query"))
            {
                query = dictionary["Query"].ToString();
            }
            else
            {
                throw new ArgumentException(exceptionMessage);
            }

            if (dictionary.ContainsKey("RowCount"))
            {
                rowCount = Convert.ToInt32(dictionary["RowCount"]);
            }
            else
            {
                // -1 marks "no row limit". SelectWithParameters then calls Select instead of
                // SelectTop.
                rowCount = -1;
            }

            List<DaldaVia.Data.QueryLanguage.QueryParameter> queryParameters = new List<DaldaVia.Data.QueryLanguage.QueryParameter>();

            if (dict.ContainsKey(true))
            {
                queryParameters.AddRange(dict[true].Select(p => new DaldaVia.Data.QueryLanguage.QueryParameter(p.Key.ToString(), p.Value)));
            }

            // An explicit QueryParameters list is added after the "@" keys. A name given both ways
            // therefore appears twice in the list.
            if (dictionary.ContainsKey("QueryParameters") && dictionary["QueryParameters"] is IEnumerable<QueryParameter>)
            {
                queryParameters.AddRange(dictionary["QueryParameters"] as IEnumerable<QueryParameter>);
            }

            return queryParameters;
        }

        private static TriggerExecutionTime GetExecutionTime(EntityObject entityObject)
        {
            // New wins over deleted. An object that is new and also marked deleted counts as
            // OnInsert here.
            var execTime = TriggerExecutionTime.OnUpdate;

            if (entityObject.IsNew)
            {
                execTime = TriggerExecutionTime.OnInsert;
            }
            else if (entityObject.IsChanged && !entityObject.IsDeleted)
            {
                execTime = TriggerExecutionTime.OnUpdate;
            }
            else if (entityObject.IsDeleted)
            {
                execTime = TriggerExecutionTime.OnDelete;
            }

            return execTime;
        }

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

        private IObservable<DaldaVia.Data.DataModel.Model> GetModelAsync()
        {
            return Observable.Defer(() => Observable.Return(this.Model));
        }

        private int SaveChanges(EntityObject[] instances, int savedChanges, string modelEntityName)
        {
            var workingTriggers =
                       from t in this.Model.Entities[modelEntityName].Triggers
                       where !t.IsDisabled && t.ExecutionMode == TriggerExecutionMode.OnEverySave
                       select t;

            Func<Trigger, bool> beforePredicate = (Trigger t) => t.TriggerType == TriggerType.BeforeSave;
            Func<Trigger, bool> afterPredicate = (Trigger t) => t.TriggerType == TriggerType.AfterSave;

            IEnumerable<Trigger> beforeTriggers = null;
            IEnumerable<Trigger> afterTriggers = null;
            foreach (var eo in instances)
            {
                // Objects that were never stored and are now deleted are skipped. They get no
                // triggers and are not counted in savedChanges.
                if (eo.HasBeenPersisted || !eo.IsDeleted)
                {
                    var execTime = GetExecutionTime(eo);

                    var instanceArray = new EntityObject[] { eo };

                    TriggerArgs args = null;
                    // A trigger runs when its ExecutionTime flags include the current time. For
                    // example, a trigger flagged OnInsert | OnUpdate matches both an insert and an
                    // update.
                    beforeTriggers = workingTriggers.Where(t => (beforePredicate(t) && (t.ExecutionTime & execTime) == execTime));
                    afterTriggers = workingTriggers.Where(t => (afterPredicate(t) && (t.ExecutionTime & execTime) == execTime));
                    // TriggerArgs.Create is only called when a trigger will run, so saves without
                    // triggers avoid building it.
                    if ((beforeTriggers != null && beforeTriggers.Any()) || (afterTriggers != null && afterTriggers.Any()))
                    {
                        args = TriggerArgs.Create(this, instanceArray, execTime);
                    }

                    // Before-triggers, the save and after-triggers run in this order for each
                    // object, so an after-trigger sees the stored state of that object.
                    ExecuteTriggers(beforeTriggers, instanceArray, args);
                    SaveObjectInternal(eo, null);
                    ExecuteTriggers(afterTriggers, instanceArray, args);
                    savedChanges++;
                }
            }

            return savedChanges;
        }

        private void ExecuteOnceTriggers(TriggerType triggerType, string modelEntityName, EntityObject[] eosToInsertByModelEntity, EntityObject[] eosToUpdateByModelEntity, EntityObject[] eosToDeleteByModelEntity, TriggerArgs insertTriggerArgs, TriggerArgs updateTriggerArgs, TriggerArgs deleteTriggerArgs)
        {
            var workingTriggers =
                       from t in this.Model.Entities[modelEntityName].Triggers
                       where !t.IsDisabled && t.ExecutionMode == TriggerExecutionMode.Once && t.TriggerType == triggerType
                       select t;

            if (workingTriggers != null && workingTriggers.Any())
            {
                // Once-triggers get the whole insert, update or delete set of the entity in one
                // call, each set with its own TriggerArgs.
                ExecuteTriggers(workingTriggers.Where(t => (t.ExecutionTime & TriggerExecutionTime.OnInsert) == TriggerExecutionTime.OnInsert), eosToInsertByModelEntity, insertTriggerArgs);
                ExecuteTriggers(workingTriggers.Where(t => (t.ExecutionTime & TriggerExecutionTime.OnUpdate) == TriggerExecutionTime.OnUpdate), eosToUpdateByModelEntity, updateTriggerArgs);
                ExecuteTriggers(workingTriggers.Where(t => (t.ExecutionTime & TriggerExecutionTime.OnDelete) == TriggerExecutionTime.OnDelete), eosToDeleteByModelEntity, deleteTriggerArgs);
            }
        }

        /// <summary>
        /// Invokes the callback, which in turn invokes a function provided by the client.
        /// </summary>
        /// <param name="asynchronousResult">The asynchronous result, which contains the async state object. The async state object always wraps the client's IAsyncResult.</param>
        private void InvokeCallback(IAsyncResult asynchronousResult)
        {
            var state = (AsyncState)asynchronousResult.AsyncState;

            state.Callback(asynchronousResult);
        }

        private void SaveModel(DaldaVia.Data.DataModel.Model model, Guid currentSyncSource, bool checkPermissions)
        {
            if (checkPermissions)
            {
                this.CheckHasAdminRole(model);
            }

            if (!model.TrackChanges)
            {
                Logger.Write(LogLevel.Error, "Only writable models can be saved.\r\n{0}", System.Environment.StackTrace);
                throw new ArgumentException("Only writable models can be saved.");
            }

            if (model != null && !model.IsSyncMode)
            {
                // The culture checks only run when cultures exist or a culture is being changed.
                // Exactly one default culture is required, the default culture may not be deleted,
                // and a text property may not be switched from localized to non-localized.
                if ((model.Cultures != null &&
                     (model.PendingOperations.PendingOperations.Any(o => o.Element is Culture) || model.Cultures.Any())))
                {
                    //Check if there is exacly one Culture with IsDefaultCulture == true
                    int numOfDefaultCultures = model.Cultures.Count(c => c.IsDefaultCulture);
                    if (numOfDefaultCultures > 1)
                    {
                        throw new ModelValidationException(Properties.Resource.DataContext_MoreThanOneDefaultCulture);
                    }
                    if (numOfDefaultCultures == 0)
                    {
                        throw new ModelValidationException(Properties.Resource.DataContext_NoDefaultCultureDefined);
                    }

                    //Check if IsDefaultCulture was not deleted
                    var deletedDefaultCulture =
                        model.PendingOperations.PendingOperations.OfType<DeleteOperation>().FirstOrDefault(
                            d => d.Element is Culture && ((Culture) d.Element).IsDefaultCulture);
                    if (deletedDefaultCulture != null)
                    {
                        throw new ModelValidationException(string.Format(Properties.Resource.DataContext_DeleteDefaultCulture, deletedDefaultCulture.Element.Name));
                    }

                    var migratedTextProperty =
                        model.PendingOperations.PendingOperations.OfType<UpdateOperation>().FirstOrDefault(
                            d => d.Element is TextProperty && !((TextProperty) d.Element).IsLocalized);
                    if (migratedTextProperty != null && migratedTextProperty.PropertyName == nameof(TextProperty.IsLocalized))
                    {
                        throw new ModelValidationException(string.Format(Properties.Resource.DataContext_SetLocalizedToFalse, migratedTextProperty.Element.Name));
                    }
                }

                // Localized text properties need at least one culture to store values in.
                if (!model.Cultures.Any() &&
                    model.PendingOperations.PendingOperations.Any(d => d.Element is TextProperty && ((TextProperty) d.Element).IsLocalized))
                {
                    throw new ModelValidationException(Properties.Resource.DataContext_NoLocalizationWithoutCulture);
                }

                // IsNullable of a binary property cannot be changed once the property exists. All
                // affected properties are listed in one message.
                var migratedBinaryProperties = model.PendingOperations.PendingOperations.OfType<UpdateOperation>().Where(o => o.Element is BinaryProperty && o.PropertyName == nameof(BinaryProperty.IsNullable)).ToList();
                if (migratedBinaryProperties.Count > 0)
                {
                    throw new ModelValidationException($"BinaryProperty.IsNullable can not be changed: {string.Join(", ", migratedBinaryProperties.Select(p => $"{p.Element.Parent.Name}.{p.Element.Name}"))}");
                }
            }

            try
            {
                // With no pending operations nothing is opened or written, and the call does
                // nothing.
                if (model.PendingOperations.PendingOperations.Count > 0)
                {
                    DbClient.BeginTransaction();
                    // The pending list is locked while it is applied, so triggers or scripts
                    // cannot add operations mid-run. The finally block unlocks it on failure, so
                    // the model can be edited again afterwards.
                    model.PendingOperations.IsReadOnly = true;
                    try
                    {
                        // Guid.Empty stands for "no sync source" and is passed on as null.
                        // SavePendingOperations opens its own transaction inside this one.
                        this.SavePendingOperations(model, currentSyncSource == Guid.Empty ? (Guid?)null : currentSyncSource);
                        // The runtime model is reloaded before the pending list is cleared, so the
                        // live context sees the new schema at once.
                        this.RefreshModel();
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
            catch (Exception e)
            {
                DbClient.TryRollbackTransaction();
                Logger.Write(LogLevel.Error, "Message:{0}\nStackTracke:{1}", e.Message, e.StackTrace);
                throw;
            }
        }

        private Environment InitializeEnvironment(Guid userGuid, bool duringDataContextCreation = false)
        {
            // query the db for the current user object
            EntityObject currentUser = null;
            EntityObject currentGlobalSettings = null;
            string cultureName = null;
            // With Guid.Empty nothing is queried, and the environment is built with no current
            // user and no global settings.
            if (userGuid != Guid.Empty)
            {
                // If the model has no APP_UserDetail entity yet, no user can be loaded, as when
                // the model is first installed.
                if (Model.Entities.Contains("APP_UserDetail"))
                {
                    var predefinedSelect =
                        this.DbClient.Select(
                            "From U In UserDetail.Include(*) Where U.UserAccount.UserAccountUuid = @UserAccountId Select U",
                            this.Model,
                            new SelectSettings
                            {
                                MaxRowCount = 1,
                                Environment = this.Environment,
                                //skip to avoid endless recursion, as this i said to have side effects!
                                SkipEveryQuerySetEvaluation = true, //this is especially true when no localization is loaded, eg. when running the installer (original creation of model to install)
                                IgnorePermissions = true
                            },
                            new[] { new QueryParameter("@UserAccountId", userGuid) },
                            null);

                    // Only exactly one match is accepted as the current user. Zero or several
                    // matches leave it null and are logged below.
                    if (predefinedSelect != null && predefinedSelect.Count == 1)
                    {
                        currentUser = predefinedSelect.Single();
                        if (currentUser != null)
                        {
                            if (Model.Entities.Contains("APP_CultureInfo"))
                            {
                                if (currentUser?.GetMember("APP_CultureInfo") is EntityObject cultureInfo)
                                {
                                    cultureName = cultureInfo.GetMember("APP_CultureInfoName").ToString();
                                }
                            }
                        }
                    }

                    if (predefinedSelect == null || predefinedSelect.Count != 1)
                    {
                        Logger.Write(LogLevel.Error, "InitializeEnvironment.CurrentUser: Found {0} users for id {1}.", predefinedSelect == null ? 0 : predefinedSelect.Count, userGuid);
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Info, "No APP_UserDetail, assuming initial creation.");
                }

                // Global settings are loaded without a filter. The first row returned is used.
                if (Model.Entities.Contains("APP_GlobalSettings"))
                {
                    var predefinedSelect2 =
                        DbClient.Select(
                            "From G In GlobalSettings.Include(*) Select G",
                            Model,
                            new SelectSettings
                            {
                                MaxRowCount = 1,
                                Environment = this.Environment,
                                SkipEveryQuerySetEvaluation = true, //See above note
                                IgnorePermissions = true
                            });
                    if (predefinedSelect2 != null && predefinedSelect2.Count > 0)
                    {
                        currentGlobalSettings = predefinedSelect2.First();
                    }
                }
            }

            var env = new Environment(this, currentUser, currentGlobalSettings);

            // During creation, this.environment is set before RefreshLogonSets so that queries
            // issued from that call already have an environment to use.
            if (duringDataContextCreation)
            {
                this.environment = env;
            }

            env.RefreshLogonSets(this, env);

            if (!String.IsNullOrEmpty(cultureName))
            {
                // The DbClient culture is only replaced when the user has a culture and it differs
                // from the current one.
                if (DbClient.CurrentUserCulture == null || DbClient.CurrentUserCulture.Name != cultureName)
                {
                    DbClient.CurrentUserCulture = CultureInfo.GetCultureInfo(cultureName);
                }
            }

            this.environment = env;
            return env;
        }

        private void ExecuteTriggers(IEnumerable<Trigger> triggers, EntityObject[] entityObjects, TriggerArgs triggerArgs)
        {
            // Triggers are serialized per context, so scripts that fire from concurrent saves on
            // the same context never run at the same time.
            lock (this)
            {
                if (triggers != null && triggers.Any() && entityObjects != null && entityObjects.Length > 0)
                {
                    // The model entity is taken from the first object. Callers pass arrays that
                    // hold a single entity type.
                    var modelEntity = entityObjects.First().Entity;
                    var executeContext = new ExecutionContext
                    {
                        InputSet = entityObjects,
                        DataContext = this,
                        ModelEntity = modelEntity,
                        Inserted = triggerArgs.Inserted,
                        Deleted = triggerArgs.Deleted
                    };

                    foreach (var t in triggers)
                    {
                        t.Execute(executeContext);
                    }
                }
            }
        }

        private void PrepareAndPersistAuditTrailEntry(EntityObject entityObject)
        {
            dynamic auditTrailEntry = entityObject.Entity.CreateAuditTrailMessage();

            #region GetClientDbReplicaId
            TenantDatabaseVersion dbClientAttr = this.DbClient.GetSyncConfig((DbConnection)null);
            if (dbClientAttr != null)
            {
                auditTrailEntry.ClientReplicaId = dbClientAttr.ReplicaId;
            }
            else
            {
                auditTrailEntry.ClientReplicaId = Guid.Empty;
            }
            auditTrailEntry.EntityObjectUuid = entityObject.ObjectUuid;
            var description = entityObject.ToString();
            var descriptionProperty = auditTrailEntry.Entity.Properties["EntityObjectDescription"] as TextProperty;

            // The description is cut to the storage size of the audit column. For example, with
            // MaxStorageSize 100, a 150-character ToString keeps its first 100 characters.
            if (description.Length > descriptionProperty.MaxStorageSize)
            {
                auditTrailEntry.EntityObjectDescription = entityObject.ToString().Substring(0, descriptionProperty.MaxStorageSize);
            }
            else
            {
                auditTrailEntry.EntityObjectDescription = entityObject.ToString();
            }

            if (Environment != null && Environment.CurrentUser != null)
            {
                auditTrailEntry.UserDetailUuid = Environment.CurrentUser.ObjectUuid;
                auditTrailEntry.Username = Environment.CurrentUser.GetMember("Username").ToString();
            }

            // For SqlCompactDbClient the operation timestamp is set here as the client's UTC time.
            if (DbClient is SqlCompactDbClient)
            {
                auditTrailEntry.OperationTimestamp = DateTime.UtcNow;
            }

            DatabaseOperation op;
            // Insert requires new and not deleted, Update requires changed and not new, and Delete
            // requires a stored object that is deleted. Anything else, such as an unchanged
            // object, writes no entry.
            if (entityObject.IsNew && !entityObject.IsDeleted)
            {
                op = DatabaseOperation.Insert;
            }
            else if (!entityObject.IsNew && entityObject.IsChanged && !entityObject.IsDeleted)
            {
                op = DatabaseOperation.Update;
            }
            else if (!entityObject.IsNew && entityObject.IsDeleted)
            {
                op = DatabaseOperation.Delete;
            }
            else
            {
                //Save of unchanged obj?, forego.
                return;
            }
            #endregion

            auditTrailEntry.OperationType = op.ToString();

            EntityObject originalEntityObject = null;

            // For updates and deletes, the stored row is read back so the entry can record old
            // values next to new ones. Permissions are ignored so that the audit does not depend
            // on the user's read rights.
            if (op == DatabaseOperation.Update || op == DatabaseOperation.Delete)
            {
                string query = string.Empty;
                // This variant selects only persisted properties, relations and the Uuid. Members
                // reachable only through extended relations are left out.
                if (this.auditTrailReloadDataOfDeletedObject)
                {
                    //only load properties and relations and ignore nodes which are reachable via extended relations
                    IEnumerable<MemberDeclarationForwarded> memberInitializations = entityObject.Entity.PersistedProperties.Select(x => TCQLExpression.Member(TCQLExpression.Property(x.NonPrefixedName))).Concat
                        (entityObject.Entity.Relations.Select(x => TCQLExpression.Member(TCQLExpression.Property(x.NonPrefixedName))));
                    memberInitializations = memberInitializations.Concat(new List<MemberDeclarationForwarded> { (TCQLExpression.Member(TCQLExpression.Property(entityObject.Entity.Name + "Uuid" ))) });

                    var queryWriter = new SyntaxASTToTCQL();
                    queryWriter.VisitQuery(TCQLExpression.Query(TCQLExpression.From(entityObject.ModelEntityName), TCQLExpression.MakeBinary(BinaryOperator.Equals, TCQLExpression.Property((entityObject.Entity.Name + "Uuid")), TCQLExpression.Parameter("Id")), TCQLExpression.SelectNewWith(entityObject.ModelEntityName,
                        memberInitializations.ToArray())));
                    query = queryWriter.Result;

                    originalEntityObject = DbClient.Select(query, Model, new SelectSettings { MaxRowCount = 1, Environment = this.Environment, IgnorePermissions = true, AutoIncludeRelations = true}, new[] { new QueryParameter("@Id", entityObject.ObjectUuid) }).FirstOrDefault();
                }
                else
                {
                    query = string.Format(CultureInfo.InvariantCulture, "From Current In {0} Where Current.{0}Uuid = @Id Select Current", entityObject.ModelEntityName);
                    originalEntityObject = DbClient.Select(query,
                        Model,
                        new SelectSettings
                        {
                            MaxRowCount = 1,
                            Environment = this.Environment, 
                            IgnorePermissions = true
                        },
                        new[] { new QueryParameter("@Id", entityObject.ObjectUuid) }).FirstOrDefault();
                }
            }

            // Localized values are read for the stored copy only when the new object carries
            // localized values, so both sides of the comparison hold the same data.
            if (entityObject.Entity.PersistedProperties.OfType<TextProperty>().Any(x => x.IsLocalized))
            {
                if (entityObject.LocalizedPropertyValues != null)
                {
                    if (originalEntityObject != null)
                    {
                        this.ReadLocalizedTextValues(originalEntityObject);
                    }
                }
            }


            IEnumerable<string> changedMembers = null;
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings() { OmitXmlDeclaration = true, Indent = true, CheckCharacters = false }))
            {
                XmlAuditTrailWriter.WriteAuditTrail(originalEntityObject, entityObject, writer, out changedMembers, op);
            }

            auditTrailEntry.LogContent = Encoding.UTF8.GetBytes(sb.ToString());
            // Changed member names are sorted so that the same set of changes always gives the
            // same string.
            auditTrailEntry.ChangedMembers = string.Join(",", changedMembers.OrderBy(m => m));

            //Original user always valid
            auditTrailEntry.OriginalUserDetailUuid = originalUserDetailUuid;
            auditTrailEntry.OriginalUsername = originalUsername;

            // A delete whose stored row could not be read back writes no entry.
            if (op != DatabaseOperation.Delete || originalEntityObject != null)
            {
                // The entry goes through the public SaveObject with IgnorePermissions set. It
                // therefore gets its own triggers and its own nested transaction call.
                this.SaveObject(auditTrailEntry, new SaveSettings { IgnorePermissions = true});
            }
        }

        private bool auditTrailDisabled;
        private bool auditTrailReloadDataOfDeletedObject;

        //Fields used to track down the original user in whose name the modification did happen.
        private Guid originalUserDetailUuid;
        private string originalUsername;


        /// <summary>
        /// Synchronizes this data context with the specified destination data context.
        /// </summary>
        /// <param name="settings">The settings for doing the synchronization.</param>
        /// <exception cref="System.ArgumentNullException">Server context must not be null</exception>
        /// <exception cref="System.ArgumentNullException">DeviceId must not be null or empty</exception>
        public void Sync(SyncSettings settings)
        {
            #region Checks

            if (settings.ServerContext == null)
            {
                throw new ArgumentNullException("Server context must not be null", "settings.ServerContext");
            }

            if (settings.CurrentDeviceId == Guid.Empty)
            {
                throw new ArgumentNullException("DeviceId must not be null or empty", "settings.CurrentDeviceId");
            }

            // Both contexts run in system and sync mode for the whole sync, and the finally block
            // switches both modes back off whether the sync succeeds or fails.
            this.EnableSystemMode();
            settings.ServerContext.EnableSystemMode();

            this.Model.IsSyncMode = true;
            settings.ServerContext.Model.IsSyncMode = true;

            var clearProperties = this.Model.GenerateClrProperties;
            // CLR property generation is turned off on both models during sync. The saved value is
            // restored afterwards.
            this.Model.GenerateClrProperties = false;
            settings.ServerContext.Model.GenerateClrProperties = false;

            #endregion

            var syncSession = SyncSession.Create(this, settings.ServerContext, settings.SyncContent, settings.UseTransaction, settings.IsInitialSync);

            syncSession.SkipChunks = settings.SkipChunks;
            syncSession.BlobRetryInfo = settings.BlobRetryInfo;
            syncSession.CurrentUserAccountUuid = settings.CurrentUserAccountUuid;
            syncSession.CurrentDeviceId = settings.CurrentDeviceId;
            // The start time comes from the database clock, not the local clock, so that different
            // replicas use one time source.
            syncSession.SyncAttemptStarted = this.DbClient.GetUtcFromDatabase().Value;

            var syncOrchestrator = new Microsoft.Synchronization.SyncOrchestrator();

            if(settings.StateChangedEventHandler != null) syncOrchestrator.StateChanged += settings.StateChangedEventHandler;
            if(settings.ProgressEventHandler != null) syncOrchestrator.SessionProgress += settings.ProgressEventHandler;

            Microsoft.Synchronization.KnowledgeSyncProvider provider;
            syncOrchestrator.RemoteProvider = provider = new ServerSyncProvider(syncSession);
            if(settings.DaldaViaProgressEventHandler != null) ((ServerSyncProvider)provider).SyncStepStarted += settings.DaldaViaProgressEventHandler;
            // With SourceWins on both providers, the side sending changes overwrites conflicting
            // rows on the receiving side.
            provider.Configuration.ConflictResolutionPolicy = Microsoft.Synchronization.ConflictResolutionPolicy.SourceWins;

            syncOrchestrator.LocalProvider = provider = new ClientSyncProvider(syncSession);
            if(settings.DaldaViaProgressEventHandler != null) ((ClientSyncProvider)provider).SyncStepStarted += settings.DaldaViaProgressEventHandler;
            provider.Configuration.ConflictResolutionPolicy = Microsoft.Synchronization.ConflictResolutionPolicy.SourceWins;

            syncOrchestrator.Direction = settings.Order;

            try
            {
                syncOrchestrator.Synchronize();
            }
            catch (Exception)
            {
                // A ForeignKeyException recorded by the session is rethrown enriched with the
                // replica, the client version and the first anchor that was not yet sent, which is
                // LastSentAnchor + 1.
                if (syncSession.Exception is ForeignKeyException)
                {
                    var foreignKeyException = syncSession.Exception as ForeignKeyException;
                    foreignKeyException.ClientReplicaId = syncSession.ClientReplicaId;
                    foreignKeyException.FirstChangeAnchor = BitConverter.GetBytes(syncSession.CurrentSyncEntity.LastSentAnchor + 1);
                    foreignKeyException.ClientVersion = BitConverter.GetBytes(syncSession.ClientVersion);
                    throw foreignKeyException;
                }
                if (syncSession.Exception != null)
                {
                    Logger.Write(LogLevel.Warn, syncSession.Exception, "syncSession.Exception");
                    throw;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                this.DisableSystemMode();
                settings.ServerContext.DisableSystemMode();

                this.Model.IsSyncMode = false;
                settings.ServerContext.Model.IsSyncMode = false;
                settings.ServerContext.Model.GenerateClrProperties = clearProperties;
            }
        }

        /// <summary>
        /// Reads the localized text values of the supplied entity object.
        /// </summary>
        /// <param name="entityObject">The entity object for which to read values for localized text properties.</param>
        public void ReadLocalizedTextValues(EntityObject entityObject)
        {
            this.DbClient.ReadLocalizedTextValues(entityObject);
        }

        /// <summary>
        /// Initializes the localization for a new object.
        /// </summary>
        /// <param name="entityObject">The entity object for which to initialize the localized text property dependencies.</param>
        public void InitializeLocalizedTextValues(EntityObject entityObject)
        {
            if (!entityObject.IsNew)
            {
                throw new InvalidOperationException("Cannot initialize the localized text value collection of an object that has been loaded from the database. Use 'ReadLocalizedTextValues' instead.");
            }

            entityObject.LocalizedPropertyValues = LocalizedTextPropertyCollection.Create(entityObject);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">The query string to query the database with.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> Select(string query, SelectCache cache = null)
        {
            return this.DbClient.Select(query,
                                        this.Model,
                                        new SelectSettings { Environment = this.Environment },
                                        null,
                                        cache);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> Select(DaldaVia.Data.QueryLanguage.Syntax.Query query, SelectCache cache = null)
        {
            return this.Select(query.ToTCQL(), cache);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="rowCount">Number of rows to fetch.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> SelectTop(string query, int rowCount, SelectCache cache = null)
        {
            var settings = new SelectSettings { MaxRowCount = rowCount, Environment = this.Environment };
            return this.DbClient.Select(query, this.Model, settings, cache: cache);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="parameters">CallSiteBinder that contains provided in python</param>
        /// <returns>An enumerable of entity objects</returns>
        public ICollection<EntityObject> SelectWithParameters(IEnumerable<KeyValuePair<object, object>> parameters)
        {
            string query;
            int rowCount;

            var queryParameters = ProcessDlrQueryCollection(parameters, out query, out rowCount);

            if (rowCount < 0)
            {
                return this.Select(query, queryParameters);
            }
            else
            {
                return this.SelectTop(query, rowCount, queryParameters);
            }
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> Select(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            return Select(query, queryParameters, new SelectSettings { Environment = this.Environment }, cache);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> Select(DaldaVia.Data.QueryLanguage.Syntax.Query query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            return this.Select(query.ToTCQL(), queryParameters, cache);
        }

        /// <summary>
        /// Queries entity objects from the data context.
        /// </summary>
        /// <param name="query">Query to execute.</param>
        /// <param name="rowCount">Number of rows to fetch.</param>
        /// <param name="queryParameters">Parameters to the query.</param>
        /// <returns>An enumerable of entity objects.</returns>
        public ICollection<EntityObject> SelectTop(string query, int rowCount, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            var settings = new SelectSettings { MaxRowCount = rowCount, Environment = this.Environment };
            return this.DbClient.Select(query, this.Model, settings, queryParameters, cache);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="query">The query string</param>		
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingle(string query, SelectCache cache = null)
        {
            return this.SelectSingle(query, null, cache);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="query">The query string</param>		
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingle(DaldaVia.Data.QueryLanguage.Syntax.Query query, SelectCache cache = null)
        {
            return this.SelectSingle(query.ToTCQL(), cache);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>        
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingleWithParameters(IEnumerable<KeyValuePair<object, object>> parameters)
        {

            string query;
            int rowCount;

            var queryParameters = ProcessDlrQueryCollection(parameters, out query, out rowCount);

            return this.SelectSingle(query, queryParameters);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>        
        /// <returns>An IObservable of EntityObject</returns>
        public IObservable<EntityObject> SelectSingleWithParametersAsync(IEnumerable<KeyValuePair<object, object>> parameters)
        {
            string query;
            int rowCount;

            var queryParameters = ProcessDlrQueryCollection(parameters, out query, out rowCount);

            return this.SelectSingleAsync(query, queryParameters);
        }
        
        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="query">The query string</param>
        /// <param name="queryParameters">Enumerable of query parameters passed to the database, can be null</param>
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingle(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            var collection = this.DbClient.Select(query, this.Model, new SelectSettings { MaxRowCount = 1, Environment = this.Environment }, queryParameters, cache);
            if (collection.Count() > 0)
            {
                return collection.First();
            }

            return null;
        }

        /// <summary>
        /// Queries an entity object from the datacontext.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="queryParameters">Enumerable of query parameters passed to the database, can be null</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingle(DaldaVia.Data.QueryLanguage.Syntax.Query query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null)
        {
            return this.SelectSingle(query.ToTCQL(), queryParameters, cache);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="entityObject">The proxy object to query the data context for.</param>
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingle(IEntityObject entityObject, SelectCache cache = null)
        {
            return this.SelectSingle(entityObject, false, cache);
        }

        /// <summary>
        /// Queries an entity object identified by an ObjectUuid and an ModelEntityName from the datacontext.
        /// </summary>
        /// <param name="entityObject">The proxy object to query the data context for.</param>
        /// <param name="autoIncludeRelations">Automatically include all relations</param>
        /// <param name="cache">Cache object that is to be used or updated.</param>
        /// <returns>An EntityObject or null</returns>
        public EntityObject SelectSingle(IEntityObject entityObject, bool autoIncludeRelations, SelectCache cache = null)
        {
            string query;
            SelectSettings settings;
            QueryParameter[] parameters;
            GenerateSelectSingleQuery(entityObject, environment, autoIncludeRelations, out query, out settings, out parameters);

            var collection = this.DbClient.Select(query, this.Model, settings, parameters, cache);

            if (collection.Count() > 0)
            {
                return collection.First();
            }

            return null;
        }

        /// <summary>
        /// Saves the pending changes of the specified model.
        /// </summary>
        /// <param name="model">The model to save.</param>
        public void SaveModel(DaldaVia.Data.DataModel.Model model)
        {
            this.SaveModel(model, Guid.Empty);
        }

        /// <summary>
        /// Validates the model and throws exception if the model is invalid.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <exception cref="DaldaVia.Data.DataModel.ValidationException">Thrown when the model is not valid.</exception>
        public void SaveModelIfValid(DaldaVia.Data.DataModel.Model model)
        {
            IList<PropertyValidationMessage> validationResult = new List<PropertyValidationMessage>();

            model.Validate(ref validationResult, true);

            // One message is thrown on its own. Several messages throw the first one, with all of
            // them wrapped in an AggregateException.
            if (validationResult.Count == 1)
            {
                throw new ValidationException(validationResult.First().ToString());
            }

            if (validationResult.Count > 0)
            {
                throw new ValidationException(
                    validationResult.First().ToString(),
                    new AggregateException(
                        validationResult.Select(m => new ValidationException(m.ToString()))));
            }

            // Runtime model validation passed, now save it.
            this.SaveModel(model);
        }

        /// <summary>
        /// Refreshes the runtime model for the data context to the latest version in the database.
        /// </summary>
        public void RefreshModel()
        {
            // The model is only rebuilt when the database's model version differs from the loaded
            // one.
            if (dbClient.GetLocalModelVersion() != Model.LocalModelVersion)
            {
                this.EnforceRefreshModel();
            }
        }

        /// <summary>
        /// Enforces the refresh model.
        /// </summary>
        public void EnforceRefreshModel()
        {
            var model = new DaldaVia.Data.DataModel.Model { TrackChanges = Model.TrackChanges };
            dbClient.DeserializeModel(model);
            // The new model copies the freeze state and mode flags, so swapping it in does not
            // change the context's behavior.
            if (Model.IsFrozen)
            {
                model.Freeze();
            }
            model.IsSystemMode = Model.IsSystemMode;
            model.IsSyncMode = Model.IsSyncMode;
            model.GenerateClrProperties = Model.GenerateClrProperties;
            Model = model;

            //If previous CurrentUser value has been set in RefreshEnvironment.
            if (this.Environment != null && this.Environment.CurrentUser != null)
            {
                // In sync mode the environment is not reloaded.
                if (!this.Model.IsSyncMode)
                {
                    this.RefreshEnvironment();
                }
            }
        }

        /// <summary>
        /// Returns an editable and extensible copy of the current Model.
        /// </summary>
        /// <returns>A writable model.</returns>
        /// <exception cref="System.InvalidOperationException">A writable model cannot be requested, as the data context is of type "client".</exception>
        public DaldaVia.Data.DataModel.Model GetWritableModel()
        {
            return this.GetWritableModel(false);
        }

        /// <summary>
        /// Saves the changes to the specified entityObject.
        /// </summary>
        /// <param name="entityObject">EntityObject to save.</param>
        public void SaveObject(EntityObject entityObject)
        {
            this.SaveObject(entityObject, null);
        }

        /// <summary>
        /// Saves the object.
        /// </summary>
        /// <param name="entityObject">object to save.</param>
        /// <param name="settings">Settings used while saving the object. If null, a SaveSettings object is instantiated with default values.</param>
        /// <exception cref="System.ArgumentException">The parameter entityObject must not be null;entityObject</exception>
        /// <exception cref="System.InvalidOperationException">An object with PersistBehavior.MetadataOnly or PersistBehavior.None cannot be saved as there exists not explicit table to save to!</exception>
        /// <exception cref="System.InvalidOperationException">Cannot add, edit or delete instances of SYS_Entity!</exception>
        /// <exception cref="DaldaVia.Data.DataModel.SecurityException"></exception>
        public void SaveObject(EntityObject entityObject, SaveSettings settings)
        {
            if (entityObject == null)
            {
                throw new ArgumentException("Value cannot be null", "entityObject");
            }

            //The object is not persisted AND it is deleted, forego the persisting, while return no indication of failure.
            if (!entityObject.HasBeenPersisted && entityObject.IsDeleted)
            {
                return;
            }

            // The CRUD flags are saved here, so a failed save can put them back and the object can
            // be saved again.
            var oldCrudValues = new { New = entityObject.IsNew, Changed = entityObject.IsChanged, Deleted = entityObject.IsDeleted };

            try
            {
                var sw = Stopwatch.StartNew();

                this.dbClient.BeginTransaction();

                var execTime = GetExecutionTime(entityObject);

                var instanceArray = new EntityObject[] { entityObject };

                TriggerArgs triggerArgs = null;
                // SkipTriggerExecution replaces both trigger lists with empty collections.
                // Permissions and the audit trail still apply.
                var beforeTriggers = settings == null || !settings.SkipTriggerExecution ? entityObject.Entity.PreSaveTriggers.Where(t => !t.IsDisabled && (t.ExecutionTime & execTime) == execTime) : Trigger.EmptyCollection;
                var afterTriggers = settings == null || !settings.SkipTriggerExecution ? entityObject.Entity.PostSaveTriggers.Where(t => !t.IsDisabled && (t.ExecutionTime & execTime) == execTime) : Trigger.EmptyCollection;
                string includeClause = null;
                var autoIncludeRelations = true;
                if (beforeTriggers.Any() || afterTriggers.Any())
                {
                    var optimizableTriggers = beforeTriggers.Union(afterTriggers);
                    var iptyTriggers = optimizableTriggers.Where(t => t.Binding is IronPythonBinding);
                    // The include optimization is only used when every trigger is IronPython. It
                    // needs all triggers to agree on one IncludeClause and AutoIncludeRelations
                    // pair. Otherwise TriggerArgs uses the defaults: no include clause and
                    // automatic includes.
                    if (optimizableTriggers.Count() == iptyTriggers.Count())
                    {
                        var bindingIncludeClauses = iptyTriggers.Select(t => t.Binding).Cast<IronPythonBinding>().Select(x => x.GetDirectives()).
                        Select(d =>
                        {
                            var parsedIncludeClause = true;
                            string nonParsedIncludeClause = null;
                            d.TryGetValue("IncludeClause", out nonParsedIncludeClause);
                            // When the directive is missing or cannot be parsed,
                            // AutoIncludeRelations stays true.
                            if (d.ContainsKey("SelectSettings.AutoIncludeRelations")) bool.TryParse((string)d["SelectSettings.AutoIncludeRelations"], out parsedIncludeClause);

                            return Tuple.Create(nonParsedIncludeClause, parsedIncludeClause);
                        }).Distinct();

                        if (bindingIncludeClauses.Count() == 1)
                        {
                            includeClause = bindingIncludeClauses.First().Item1;
                            autoIncludeRelations = bindingIncludeClauses.First().Item2;
                        }
                        else if (bindingIncludeClauses.Count() > 1)
                        {
                            Logger.Write(LogLevel.Warn, "Trigger include optimization for '{0}' failed because of multiple matches.", entityObject.Entity.Name);
                        }
                    }

                    triggerArgs = TriggerArgs.Create(this, instanceArray, execTime, includeClause, autoIncludeRelations);
                }

                ExecuteTriggers(beforeTriggers, instanceArray, triggerArgs);
                // The false-new-and-deleted case was already handled above, so SaveObjectInternal
                // here always has something to write or check.
                this.SaveObjectInternal(entityObject, null, true, settings);
                ExecuteTriggers(afterTriggers, instanceArray, triggerArgs);

                this.dbClient.TryCommitTransaction();

                // The flags are only reset after the commit. A failure before that restores the
                // snapshot taken above.
                entityObject.ResetCrudStatus();
                entityObject.HasBeenPersisted = true;

                sw.Stop();

                // ToString of an entity can run model code and throw. Logging falls back to the
                // entity name, and then to the duration only, so a logging error never fails a
                // save that has already committed.
                try
                {
                    Logger.Write(LogLevel.Debug, "Save object: {0}\r\nDuration: {1} ms", entityObject.ToString(), sw.ElapsedMilliseconds);
                }
                catch
                {
                    try
                    {
                        Logger.Write(LogLevel.Debug, "Save object: {0}\r\nDuration: {1} ms", entityObject.Entity.Name, sw.ElapsedMilliseconds);
                    }
                    catch
                    {
                        Logger.Write(LogLevel.Debug, "Save object\r\nDuration: {0} ms", sw.ElapsedMilliseconds);
                    }
                }
            }
            catch (Exception ex)
            {
                entityObject.SetCrudStatus(oldCrudValues.New, oldCrudValues.Changed, oldCrudValues.Deleted);
                this.dbClient.TryRollbackTransaction();

                Logger.Write(LogLevel.Error, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <param name="tracker">ChangeTracker containing all changed objects</param>
        /// <returns>Number of objects saved</returns>
        /// <exception cref="System.ArgumentException">The parameter must not be null;tracker</exception>
        public int SaveChanges(ChangeTracker tracker)
        {
            if (tracker == null)
            {
                throw new ArgumentException("The parameter must not be null", "tracker");
            }

            IEnumerable<ModelEntityBase> savedModelEntities = tracker.TrackedObjects.Select(o => o.Entity);

            // The snapshot is keyed by ObjectUuid, so two tracked objects with the same Uuid make
            // ToDictionary throw before anything is written.
            var crudValues = tracker.TrackedObjects.ToDictionary(e => e.ObjectUuid, e => new { New = e.IsNew, Changed = e.IsChanged, Deleted = e.IsDeleted, MemberStates = e.CopyMemberStates() });

            var orderedModelEntities = this.Model.GetModelEntitiesInOrder();
            // A second, reversed copy of the model order is used for deletes, so dependent
            // entities are deleted before the entities they reference.
            var orderedModelEntitiesInverted = this.Model.GetModelEntitiesInOrder();
            orderedModelEntitiesInverted.Reverse();

            Dictionary<string, EntityObject[]> eosGroupedByModelEntity = tracker.TrackedObjects.GroupBy(o => o.ModelEntityName).ToDictionary(g => g.Key, g => g.ToArray());

            // "Insert" here means every object that is not deleted, so updates run in this pass as
            // well.
            var eosToInsert = tracker.TrackedObjects.Where(t => t.IsDeleted == false);
            var eosToInsertByModelEntity = eosToInsert.GroupBy(o => o.ModelEntityName).ToDictionary(g => g.Key, g => g.ToArray());

            var eosToDelete = tracker.TrackedObjects.Where(t => t.IsDeleted == true);
            var eosToDeleteByModelEntity = eosToDelete.GroupBy(o => o.ModelEntityName).ToDictionary(g => g.Key, g => g.ToArray());

            int savedChanges = 0;

            try
            {
                this.dbClient.BeginTransaction();

                var insertModelEntityNames = orderedModelEntities.Select(x => x.Name).Intersect(eosToInsertByModelEntity.Keys);
                var deleteModelEntityNames = orderedModelEntitiesInverted.Select(x => x.Name).Intersect(eosToDeleteByModelEntity.Keys);

                var onceOnSaveInsertTriggerArgsByModelEntity = new Dictionary<string, TriggerArgs>();
                var onceOnSaveUpdateTriggerArgsByModelEntity = new Dictionary<string, TriggerArgs>();
                var onceOnSaveDeleteTriggerArgsByModelEntity = new Dictionary<string, TriggerArgs>();
                var eosToInsertByModelEntityAfterTriggerExecution = new Dictionary<string, EntityObject[]>();
                var eosToUpdateByModelEntityAfterTriggerExecution = new Dictionary<string, EntityObject[]>();
                var eosToDeleteByModelEntityAfterTriggerExecution = new Dictionary<string, EntityObject[]>();

                // Initialize execution trigger args outside of loops, save unnecessary operations
                foreach (var modelEntityName in savedModelEntities.Select(m => m.Name).Distinct())
                {
                    // The sets are built before any trigger runs. Once-triggers therefore see the
                    // objects as they were classified at the start, even if a trigger changes
                    // their state.
                    var inserted = eosGroupedByModelEntity[modelEntityName].Where(o => o.IsNew).ToArray();
                    var changed = eosGroupedByModelEntity[modelEntityName].Where(o => o.IsChanged && !o.IsNew).ToArray();
                    var deleted = eosGroupedByModelEntity[modelEntityName].Where(o => o.IsDeleted).ToArray();

                    // Get Trigger args for Inserted objects.
                    if (this.Model.Entities[modelEntityName].Triggers.Any(t => !t.IsDisabled && t.ExecutionTime.HasFlag(TriggerExecutionTime.OnInsert)))
                    {
                        onceOnSaveInsertTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Create(this, inserted, TriggerExecutionTime.OnInsert));
                    }
                    else
                    {
                        onceOnSaveInsertTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Empty);
                    }

                    // Get Trigger args for Updated objects.
                    if (this.Model.Entities[modelEntityName].Triggers.Any(t => !t.IsDisabled && t.ExecutionTime.HasFlag(TriggerExecutionTime.OnUpdate)))
                    {
                        onceOnSaveUpdateTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Create(this, changed, TriggerExecutionTime.OnUpdate));
                    }
                    else
                    {
                        onceOnSaveUpdateTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Empty);
                    }

                    // Get Trigger args for Deleted objects.
                    if (this.Model.Entities[modelEntityName].Triggers.Any(t => !t.IsDisabled && t.ExecutionTime.HasFlag(TriggerExecutionTime.OnDelete)))
                    {
                        onceOnSaveDeleteTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Create(this, deleted, TriggerExecutionTime.OnDelete));
                    }
                    else
                    {
                        onceOnSaveDeleteTriggerArgsByModelEntity.Add(modelEntityName, TriggerArgs.Empty);
                    }

                    eosToInsertByModelEntityAfterTriggerExecution.Add(modelEntityName, inserted);
                    eosToUpdateByModelEntityAfterTriggerExecution.Add(modelEntityName, changed);
                    eosToDeleteByModelEntityAfterTriggerExecution.Add(modelEntityName, deleted);
                }

                // Execute BeforeSaveOnce
                foreach (var modelEntityName in savedModelEntities.Select(m => m.Name).Distinct())
                {
                    this.ExecuteOnceTriggers(TriggerType.BeforeSave, modelEntityName, eosToInsertByModelEntityAfterTriggerExecution[modelEntityName], eosToUpdateByModelEntityAfterTriggerExecution[modelEntityName], eosToDeleteByModelEntityAfterTriggerExecution[modelEntityName], onceOnSaveInsertTriggerArgsByModelEntity[modelEntityName], onceOnSaveUpdateTriggerArgsByModelEntity[modelEntityName], onceOnSaveDeleteTriggerArgsByModelEntity[modelEntityName]);
                }

                // Invoke inserts and updates in order of definition in the Metamodel; top-bottom
                foreach (var modelEntityName in insertModelEntityNames)
                {
                    var instances = eosToInsertByModelEntity[modelEntityName];

                    // Sort instances so they do not break RI
                    instances = EntityObjectRelationSort.Topological(instances).Reverse().ToArray();

                    savedChanges = this.SaveChanges(instances, savedChanges, modelEntityName);
                }

                // Invoke deletes in order of definition in the Metamodel; bottom-top
                foreach (var modelEntityName in deleteModelEntityNames)
                {
                    var instances = eosToDeleteByModelEntity[modelEntityName];

                    // Sort order of instances in case of deps (relations)
                    instances = EntityObjectRelationSort.Topological(instances).ToArray();

                    savedChanges = this.SaveChanges(instances, savedChanges, modelEntityName);
                }

                // Execute AfterSaveOnce
                foreach (var modelEntityName in savedModelEntities.Select(m => m.Name).Distinct())
                {
                    this.ExecuteOnceTriggers(TriggerType.AfterSave, modelEntityName, eosToInsertByModelEntityAfterTriggerExecution[modelEntityName], eosToUpdateByModelEntityAfterTriggerExecution[modelEntityName], eosToDeleteByModelEntityAfterTriggerExecution[modelEntityName], onceOnSaveInsertTriggerArgsByModelEntity[modelEntityName], onceOnSaveUpdateTriggerArgsByModelEntity[modelEntityName], onceOnSaveDeleteTriggerArgsByModelEntity[modelEntityName]);
                }

                this.dbClient.TryCommitTransaction();

                // Flags are reset only after the whole batch commits. On failure the catch
                // restores both the flags and the member states of every tracked object.
                tracker.TrackedObjects.ToList().ForEach(eo =>
                {
                    eo.ResetCrudStatus();
                    eo.HasBeenPersisted = true;
                });
            }
            catch (Exception ex)
            {
                foreach (var eo in tracker.TrackedObjects)
                {
                    var crudValue = crudValues[eo.ObjectUuid];
                    eo.SetCrudStatus(crudValue.New, crudValue.Changed, crudValue.Deleted);
                    eo.RestoreMemberStates(crudValue.MemberStates);
                }
                this.dbClient.TryRollbackTransaction();

                Logger.Write(LogLevel.Error, ex.Message);
                throw;
            }

            return savedChanges;
        }

        /// <summary>
        /// Deletes an object from the data context.
        /// </summary>
        /// <param name="entityObject">EntityObject to delete.</param>
        public void DeleteObject(EntityObject entityObject)
        {
            entityObject.MarkAsDeleted();
            this.SaveObject(entityObject);
        }

        /// <summary>
        /// Slower alternative to entityObject class constructor when you don't know the model entity names. Can be used for simple dynamic scripts. 
        /// The output EntityObject is never persisted in the database until you call SaveObject(EntityObject obj).
        /// </summary>
        /// <param name="name">Name of the dynamic member. For "Create" + model entity name a factory is returned. Convention for its parameters: First parameter is concrete objectUuid (Guid). Each other parameter can be key value pair with any known ModelEntity attribute name and the concrete attribute value. Any order is allowed. No initialization can be used too.</param>
        /// <remarks>
        /// Usage:
        /// * Create a new object and populate it in a first step. Values are saved, relations created.
        /// <code>
        /// dynamic o1 = dataCtx.CreateOWNeR();
        /// </code>
        /// 
        /// * Create a new object with given Uuid,
        /// <code>
        /// dynamic o2 = dataCtx.CreateOWNeR(Guid.NewGuid());
        ///
        /// o2.OWNRTitle = "Schleimfraktion";
        /// o2.OWNRBUDGET = 300;
        /// 
        /// // e.g. find an object with UUID = "sdfewfg-wefqewf-wfqe-efwqf"
        /// dynamic o3 = dataCtx.SelectSingle(@from o in OWNeR where o.OWNRUuid = ""sdfewfg-wefqewf-wfqe-efwqf""");
        /// o1.Godfather = o3;
        /// o1.OWNRTitle = "Grünschnabel";
        /// o1.OWNRBUDGET = 2;
        /// </code>
        /// 
        /// * The same as above, only in one step using initializers.
        /// <code>
        /// dynamic o2 = dataCtx.CreateOWNeR(Guid.NewGuid(), new { Godfather = o3, OWNRTitle = "Schleimfraktion", OWNRBUDGET = 300});
        /// </code>
        /// 
        /// The same, only with more complex arguments:
        /// <code>
        /// dynamic o4 = dataCtx.CreateOWNeR(
        ///    Guid.NewGuid(), new {
        ///        Godfather = o3, 
        ///        factions = new object[] { 
        ///            new {
        ///                FCTNName = "Blockfke", 
        ///                FCTNOWNeR = o2
        ///            }
        ///        },
        ///        OWNRTitle = "Grünschnabel",
        ///        OWNRBUDGET = 2
        ///    });
        /// </code> 
        /// </remarks>
        /// <returns>
        /// DynamicObject
        /// </returns>
        public override object GetMember(string name)
        {
            if (name.StartsWith("Create", StringComparison.Ordinal))
            {
                // Substring(6) removes the "Create" prefix. For example, "CreateAPP_Project" asks
                // for the entity "APP_Project". A name that is not an entity falls through to
                // base.GetMember.
                var entityName = name.Substring(6);
                if (this.Model.Entities.Contains(entityName))
                {
                    return new CreateObjectHandler((object[] p) =>
                    {
                        // A Guid in the first position is used as the new object's Uuid, and the
                        // next argument holds the initial values. Without a Guid, the first
                        // argument holds the initial values and Guid.Empty is passed.
                        var hasEntityUuid = p.Length > 0 && p[0] is Guid;

                        var entityObjectGuid = hasEntityUuid ? (Guid)p[0] : Guid.Empty;

                        object initialProperties = null;
                        if (hasEntityUuid && p.Length > 1)
                        {
                            initialProperties = p[1];
                        }
                        else if (!hasEntityUuid && p.Length > 0)
                        {
                            initialProperties = p[0];
                        }

                        //If the object is not of the correct type, cast will fail
                        if (initialProperties != null && !(initialProperties is IEnumerable<KeyValuePair<object, object>>))
                        {
                            throw new ArgumentException("Initial properties must be of type IEnumerable<KeyValuePair<object, object>>");
                        }
                        return this.Model.Entities[entityName].CreateEntityObject<EntityObject>(entityObjectGuid, (IEnumerable<KeyValuePair<object, object>>)initialProperties, true, false, false, this.Environment);
                    });
                }
            }
            else if (name == "Select")
            {
                return new Func<string, IEnumerable<EntityObject>>((query) => { return this.Select(query); });
            }
            else if (name == "SelectTop")
            {
                return new Func<string, int, IEnumerable<EntityObject>>((query, rowCount) => { return this.SelectTop(query, rowCount); });
            }
            else if (name == "SelectWithParams")
            {
                return new Func<IEnumerable<KeyValuePair<object, object>>, IEnumerable<EntityObject>>((parameters) => { return this.SelectWithParameters(parameters); });
            }
            else if (name == "SelectSingle")
            {
                return new Func<string, DynamicObject>((query) => { return this.SelectSingle(query); });
            }
            else if (name == "SelectSingleWithParams")
            {
                return new Func<IEnumerable<KeyValuePair<object, object>>, DynamicObject>((query) => { return this.SelectSingleWithParameters(query); });
            }
            else if (name == "SaveModel")
            {
                return new Action<DaldaVia.Data.DataModel.Model>(this.SaveModel);
            }
            else if (name == "SaveModelIfValid")
            {
                return new Action<DaldaVia.Data.DataModel.Model>(this.SaveModelIfValid);
            }
            else if (name == "SaveObject")
            {
                return new Action<EntityObject>(this.SaveObject);
            }
            else if (name == "SaveObjectWithSettings")
            {
                return new Action<EntityObject, SaveSettings>(this.SaveObject);
            }
            else if (name == "SaveChanges")
            {
                return new Func<ChangeTracker, int>(this.SaveChanges);
            }
            else if (name == "DeleteObject")
            {
                return new Action<EntityObject>(this.DeleteObject);
            }
            else if (name == "GetWritableModel")
            {
                return new Func<DaldaVia.Data.DataModel.Model>(this.GetWritableModel);
            }
            else if (name == "RefreshModel")
            {
                return new Action(this.RefreshModel);
            }
            else if (name == "RefreshEnvironment")
            {
                return new Action(this.RefreshEnvironment);
            }
            else if (name == "ExecuteScript")
            {
                return new Func<string, string>((script) => { return DataContextScriptExtensions.ExecuteScriptReturnOutput(this, ExecutionInfo.FromString(script)); });
            }
            else if (name == "BeginTransaction")
            {
                return new Action(this.DbClient.BeginTransaction);
            }
            else if (name == "CommitTransaction")
            {
                return new Action(this.DbClient.CommitTransaction);
            }
            else if (name == "RollbackTransaction")
            {
                return new Action(this.DbClient.RollbackTransaction);
            }
            else if (name == "TryCommitTransaction")
            {
                return new Func<bool>(this.DbClient.TryCommitTransaction);
            }
            else if (name == "TryRollbackTransaction")
            {
                return new Func<bool>(this.DbClient.TryRollbackTransaction);
            }
            else if (name == "ReplicaId")
            {
                return this.DbClient.GetSyncConfig((DbConnection)null).ReplicaId;
            }
            else if (name == "EnableSystemMode")
            {
                return new Action(this.EnableSystemMode);
            }
            else if (name == "DisableSystemMode")
            {
                return new Action(this.DisableSystemMode);
            }
            else if (name == "Dispose")
            {
                return new Action(this.Dispose);
            }
            else if (name == "ReadLocalizedTextValues")
            {
                return new Action<EntityObject>(this.ReadLocalizedTextValues);
            }
            else if (name == "InitializeLocalizedTextValues")
            {
                return new Action<EntityObject>(this.InitializeLocalizedTextValues);
            }
            else if (name == "DbClientStatistics")
            {
                return this.DbClient.StatisticsText;
            }
            else if (name == "DbClientStatisticsWithQueries")
            {
                return this.DbClient.StatisticsTextWithQueries;
            }
            else if (name == "DbClientClearCache")
            {
                return new Action<bool>(this.DbClient.ClearPreparedQueries);
            }
            else if (name == "UserHasAdminRole")
            {
                return this.UserHasAdminRole(null /* current user */);
            }
            else if (name == "__exit__")
            {
                // For compatiblity with python with statements
                return new Func<object, object, object, bool>((b, c, d) =>
                {
                    this.Dispose();
                    return false;
                });
            }
            else if (name == "__enter__")
            {
                return new Func<DataContext>(() => this);
            }

            return base.GetMember(name);
        }


        /// <summary>
        /// Provides the DataContext DynamicMetaObject which binds the data context to the static "Create, Save".
        /// </summary>
        /// <param name="parameter">The expression being.</param>
        /// <returns>The meta object of the data context.</returns>
        public override System.Dynamic.DynamicMetaObject GetMetaObject(System.Linq.Expressions.Expression parameter)
        {
            return new DataContextMetaObject(this, parameter);
        }

        internal delegate EntityObject CreateObjectHandler(params object[] parameter);

        private class DataContextMetaObject : DynamicObject.DynamicMetaObject
        {
            private static readonly string[] DynamicMemberNames = 
            {  
               "Select"
               , "SelectTop"
               , "SelectWithParams"
               , "SelectSingle"
               , "SelectSingleWithParams"
               , "SaveModel"
               , "SaveModelIfValid" 
               , "SaveObject"
               , "SaveObjectWithSettings"
               , "SaveChanges"
               , "DeleteObject"
               , "GetWritableModel"
               , "RefreshModel"
               , "ExecuteScript"
               , "BeginTransaction"
               , "CommitTransaction"
               , "RollbackTransaction"
               , "TryCommitTransaction"
               , "TryRollbackTransaction"
               , "ReplicaId"
               , "EnableSystemMode"
               , "DisableSystemMode"
               , "Dispose"
               , "ReadLocalizedTextValues"
               , "UserHasAdminRole"
              };
            private static readonly string CreatePattern = "Create{0}";
            
            public DataContextMetaObject(DataContext dataContext, System.Linq.Expressions.Expression parameter)
                : base(dataContext, parameter)
            {
                this.DataContext = dataContext;
            }

            private DataContext DataContext { get; set; }

            /// <summary>
            /// Returns the enumeration of all dynamic member names.
            /// </summary>
            /// <returns>The dynamic member names.</returns>
            public override IEnumerable<string> GetDynamicMemberNames()
            {
                // Entities are offered both with and without their prefix as "Create" names.
                // Binding, however, goes through GetMember, which checks Model.Entities with the
                // name as given.
                return
                    this.DataContext.Model.Entities.Select(e => string.Format(CreatePattern, e.NonPrefixedName))
                    .Union(this.DataContext.Model.Entities.Select(e => string.Format(CreatePattern, e.Name)))
                    .Union(DynamicMemberNames)
                    .Union(this.DataContext.GetType().GetProperties().Select(p => p.Name))
                    .ToArray()
                    ;
            }
        }
        #endregion

        private static Dictionary<string, AstStatement> astCacheForDirtyCheck = new Dictionary<string, AstStatement>();
        private static object astCacheForDirtyCheckLockObject = new object();

        /// <summary>
        /// Dirty check based on the current Change Tracking Log. This only works properly if change tracking is not disabled.
        /// </summary>
        /// <param name="entityObject">The entity object to check.</param>
        /// <returns>True = EntityObject is dirty and must be reloaded to make sure its impl reflects the actual status.</returns>
        /// <remarks>This should not be public, because it should rarely be used, if at all, by third party vendors.</remarks>
        public bool IsDirty(EntityObject entityObject)
        {
            string modelEntityName = entityObject.Entity.Name;

            // The anchor starts one past the version the object was loaded with, and long.MaxValue
            // makes the range open-ended. Any later change to the row therefore counts as dirty.
            var dbParams = new[] {
                new QueryParameter("@LastSentAnchor", BitConverter.GetBytes(entityObject.LastUpdateVersion + 1)),
                new QueryParameter("@CurrentVersion", BitConverter.GetBytes(long.MaxValue)),
                new QueryParameter("@Guid", Guid.Empty),
                new QueryParameter("@Id", entityObject.ObjectUuid)
            };

            AstStatement ast = null;

            // The static cache is shared by all contexts and is only read under this lock.
            lock (astCacheForDirtyCheckLockObject)
            {
                if (DataContext.astCacheForDirtyCheck.ContainsKey(modelEntityName) == true)
                {
                    ast = DataContext.astCacheForDirtyCheck[modelEntityName];
                }
                else
                {
                    var l = new DaldaVia.Data.QueryLanguage.QueryLanguageStatement(string.Format(CultureInfo.InvariantCulture, "From X In {0} Where HasChanged(X,@LastSentAnchor,@CurrentVersion,@Guid) And X.{0}Uuid = @Id Select X With (VersionInfoOnly)", modelEntityName));
                    l.Parse();
                    ast = l.StatementSyntaxTree;
                }
            }
            // The query returns a row only when the object has changed since it was loaded, so a
            // non-null result means dirty.
            var q = this.SelectSingle(ast, dbParams);

            return q != null;
        }


        /// <summary>
        /// Closes any underlying database connection, not allowing further queries to be performed on this object.
        /// </summary>
        public void Dispose()
        {
            if (this.DbClient != null)
            {
                this.DbClient.Dispose();
                // The field is cleared directly because the DbClient setter rejects null. A second
                // Dispose then does nothing.
                this.dbClient = null;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Enables the system data protection mode. In this mode entities are inserted or updated and the property and relation permissions are not checked for changes even if there are any.
        /// </summary>
        /// <remarks>With the System Data Protection the access rights will be temporarily lifted in situations where it is deemed warranted. Similar to the UNIX "root" super-user rights modus.</remarks>
        public void EnableSystemMode()
        {
            this.Model.IsSystemMode = true;
        }

        /// <summary>
        /// Disables the system data protection mode. In this mode entities are inserted or updated and the property and relation permissions are checked for changes if there are any.
        /// </summary>
        public void DisableSystemMode()
        {
            this.Model.IsSystemMode = false;
        }

        /// <summary>
        /// Disables the audit trail for any change and export operation made to any object through this datacontext. Only users of the SysAdmin or DeveloperRole are allowed to do this.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The current user does not have admin privileges.</exception>
        public void DisableAuditTrail()
        {
            this.CheckHasAdminRole(null);

            // The flag is only ever changed after the admin check has passed.
            if (!this.auditTrailDisabled)
            {
                this.auditTrailDisabled = true;
            }
        }

        /// <summary>
        /// Enables the audit trail. Only users of the SysAdmin or DeveloperRole are allowed to do this. However Non admin users can also create audittrail entries.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">The current user does not have admin privileges.</exception>
        public void EnableAuditTrail()
        {
            this.CheckHasAdminRole(null);

            if (this.auditTrailDisabled)
            {
                this.auditTrailDisabled = false;
            }
        }
    }
}
