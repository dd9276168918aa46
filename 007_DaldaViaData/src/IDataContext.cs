/*
 * Gathers in one interface what callers need from a data context: read access to the model,
 * environment, localizer and database client, queries in blocking, observable, task and Begin/End
 * forms, saving and deleting objects, refreshing model and environment, and running model actions.
 * Most operations come as a blocking and a Task-based pair, such as SaveObject and
 * SaveObjectAsync. Because it extends IDisposable, whoever creates a context is responsible for
 * disposing it.
 */
namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.Localization;
    using DaldaVia.Data.QueryLanguage;

    /// <summary>
    /// The data context as the user interface and the modules see it: model, environment, queries, saves and actions.
    /// </summary>
    public interface IDataContext : IDisposable
    {
        Model Model { get; }

        Environment Environment { get; }

        NameLocalizer Localizer { get; }

        DbClient DbClient { get; }

        bool HasPendingChanges { get; }

        bool UserHasAdminRole(Model model = null);

        /// <summary>
        /// The query methods take query text. Overloads with IEnumerable&lt;QueryParameter&gt; pass
        /// parameter values alongside that text. The optional SelectCache defaults to null, so
        /// callers may omit it.
        /// </summary>
        ICollection<EntityObject> Select(string query, SelectCache cache = null);

        ICollection<EntityObject> Select(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null);

        EntityObject SelectSingle(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null);

        /// <summary>
        /// These variants return IObservable&lt;EntityObject&gt; rather than a Task. Callers
        /// subscribe to a stream of entity objects instead of awaiting one collection.
        /// </summary>
        IObservable<EntityObject> SelectAsync(string query, SelectCache cache = null);

        IObservable<EntityObject> SelectAsync(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null);

        IObservable<EntityObject> SelectSingleAsync(string query, SelectCache cache = null);

        IObservable<EntityObject> SelectSingleAsync(string query, IEnumerable<QueryParameter> queryParameters, SelectCache cache = null);

        /// <summary>
        /// Selects by an existing object's identity, which IEntityObject exposes as its uuid and
        /// model entity name. Whether relations are included is left to autoIncludeRelations.
        /// </summary>
        IObservable<EntityObject> SelectSingleAsync(IEntityObject entityObject, bool autoIncludeRelations, SelectCache cache = null);

        /// <summary>
        /// Runs several QueryRequest queries in one call. The Task carries no result value, and
        /// cancellation goes through the token.
        /// </summary>
        Task SelectMultipleAsync(QueryRequest[] queries, CancellationToken cancellationToken);

        Task<EntityObject[]> GetScriptListResultAsync(ScriptListRequest request);

        /// <summary>
        /// Begin and End follow the IAsyncResult pattern. The state passed to BeginSelect comes
        /// back through EndSelect's out parameter as a T, which must be a reference type.
        /// </summary>
        void BeginSelect(string query, AsyncCallback callback, object state);

        ICollection<EntityObject> EndSelect<T>(IAsyncResult asynchronousResult, out T state) where T : class;

        EntityObject GetObjectByUuid(Guid objectUuid);

        T ExecuteSoloXPath<T>(string xpath) where T : class;

        void SaveObject(EntityObject entityObject);

        Task SaveObjectAsync(EntityObject entityObject);

        void DeleteObject(EntityObject entityObject);

        Task DeleteObjectAsync(EntityObject entityObject);

        Task SaveChangesAsync(ChangeTracker changes);

        void SubmitChanges();

        void RefreshModel();

        Task RefreshModelAsync();

        void RefreshEnvironment();

        /// <summary>
        /// An action's input set can be given as entity objects or only as their uuids. modelEntity
        /// and parameter are optional and default to null.
        /// </summary>
        ActionResult ExecuteAction(ModelAction action, IEnumerable<EntityObject> inputSet, ModelEntityBase modelEntity = null, EntityObject parameter = null);

        ActionResult ExecuteAction(ModelAction action, IEnumerable<Guid> inputSetUuids, ModelEntityBase modelEntity = null, EntityObject parameter = null);

        Task<ActionResult> ExecuteActionAsync(ModelAction action, IEnumerable<EntityObject> inputSet, ModelEntityBase modelEntity = null, EntityObject parameter = null);

        Task<ActionResult> ExecuteActionAsync(ModelAction action, IEnumerable<Guid> inputSetUuids, ModelEntityBase modelEntity = null, EntityObject parameter = null);
    }
}
