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
    using DaldaVia.Data.AsyncOperations;

    /// <summary>
    /// The Begin/End (APM) variants of the data context operations and the synchronization with a server context.
    /// </summary>
    public sealed partial class DataContext
    {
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
                throw new ArgumentNullException("settings.ServerContext", "Server context must not be null");
            }

            if (settings.CurrentDeviceId == Guid.Empty)
            {
                throw new ArgumentNullException("settings.CurrentDeviceId", "DeviceId must not be null or empty");
            }

            // Both contexts run in system and sync mode for the whole sync, and the finally block
            // switches both modes back off whether the sync succeeds or fails.
            this.EnableSystemMode();
            settings.ServerContext.EnableSystemMode();

            this.Model.IsSyncMode = true;
            settings.ServerContext.Model.IsSyncMode = true;

            var generateClrProperties = this.Model.GenerateClrProperties;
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
                this.Model.GenerateClrProperties = generateClrProperties;
                settings.ServerContext.Model.GenerateClrProperties = generateClrProperties;
            }
        }
    }
}
