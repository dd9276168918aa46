namespace DaldaVia.Data.RequestHelper
{
    using System;
    using System.Runtime.Serialization.Json;

    /// <summary>
    /// Defines common methods to construct request uris.
    /// </summary>
    public class RestRequestStringBuilder
    {
        #region Constructor

        /// <summary>
        /// UriTemplate definition for an baseUri.
        /// </summary>
        private static readonly string BaseUriTemplate = "{0}/entities";

        /// <summary>
        /// UriTemplate definition for an saveChangesUri.
        /// </summary>
        private static readonly string SaveChangesTemplate = "{0}/savechanges";

        /// <summary>
        /// UriTemplate definition for an SelectTop with postparameters.
        /// </summary>
        private static readonly string SelectTopPostWithParamsUriTemplate = "{0}/entities/topwithparams?compress={1}";

        /// <summary>
        /// UriTemplate definition for an SelectByListName with postparameters.
        /// </summary>
        private static readonly string SelectByListNameUriTemplate = "{0}/list?compress={1}";

        /// <summary>
        /// UriTemplate definition for an SelectSingle with includerelations.
        /// </summary>
        private static readonly string SelectSingleIncludeRelationsUriTemplate = "{0}/entities/single/bytype/{1}/id={2}?includerelations={3}&compress={4}";

        /// <summary>
        /// UriTemplate definition for retrieving the model.
        /// </summary>
        private static readonly string GetModelUriTemplate = "{0}/model?compress={1}";

        /// <summary>
        /// UriTemplate definition for retrieving the current user.
        /// </summary>
        private static readonly string GetCurrentUserTemplate = "{0}/currentUser";

        /// <summary>
        /// UriTemplate definition for refreshing a NamedSet.
        /// </summary>
        private static readonly string RefreshNamedSetTemplate = "{0}/namedSet/{1}";

        /// <summary>
        /// UriTemplate definition for refreshing whole environment.
        /// </summary>
        private static readonly string RefreshEnvironmentTemplate = "{0}/refreshEnvironment";

        /// <summary>
        /// UriTemplate definition for an executeAction.
        /// </summary>
        private static readonly string ExecuteActionTemplate = "{0}/executeaction?compress={1}";

        /// <summary>
        /// UriTemplate definition for signing a download token.
        /// </summary>
        private static readonly string SignDownloadTokenTemplate = "{0}/signDownloadToken";

        /// <summary>
        /// The service URL
        /// </summary>
        private string serviceUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="RestRequestStringBuilder" /> class.
        /// </summary>
        /// <param name="serviceUrl">The service URL.</param>
        public RestRequestStringBuilder(string serviceUrl)
        {
            this.serviceUrl = serviceUrl;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the URI template for retrieving the model.
        /// </summary>
        /// <value>The URI template.</value>
        public string ModelUriTemplate
        {
            get
            {
                // These template properties return the unformatted template, with its placeholders
                // still in place.
                return RestRequestStringBuilder.GetModelUriTemplate;
            }
        }

        /// <summary>
        /// Gets the URI template for SaveChanges.
        /// </summary>
        /// <value>The URI template.</value>
        public string SaveChangesUriTemplate
        {
            get
            {
                return RestRequestStringBuilder.SaveChangesTemplate;
            }
        }

        /// <summary>
        /// Gets the URI Template for ExecuteAction
        /// </summary>
        public string ExecuteActionUriTemplate
        {
            get
            {
                return RestRequestStringBuilder.ExecuteActionTemplate;
            }
        }

        /// <summary>
        /// Gets the URI of the service.
        /// </summary>
        /// <value>The service URI.</value>
        public string ServiceUrl
        {
            get
            {
                return this.serviceUrl;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an <see cref="Uri" /> that points to an SaveChanges Method of an service.
        /// </summary>
        /// <returns>An <see cref="Uri" /> that points to the service.</returns>
        public string CreateSaveChangesAsyncRequestUri()
        {
            // The "{0}" placeholder in each template receives the service URL followed by
            // "Service.svc".
            return string.Format(SaveChangesTemplate, this.ServiceUrl + "Service.svc");
        }

        public string CreateExecuteActionAsyncRequestUri(bool compress)
        {
            // The bool is formatted as "True" or "False" in the query string.
            return string.Format(ExecuteActionTemplate, this.ServiceUrl + "Service.svc", compress);
        }

        /// <summary>
        /// Creates the ajax URI.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        /// <param name="autoIncludeRelations">if set to <c>true</c> [automatic include relations].</param>
        /// <param name="compress">if set to <c>true</c> [compress].</param>
        /// <returns>The uri.</returns>
        public string CreateSelectSingleAsyncRequestUri(IEntityObject entityObject, bool autoIncludeRelations, bool compress)
        {
            // Type name and uuid are escaped because they form path segments; the bool flags need
            // no escaping.
            var typeName = Uri.EscapeDataString(entityObject.ModelEntityName);
            var escUuid = Uri.EscapeDataString(entityObject.ObjectUuid.ToString());

            return string.Format(
                SelectSingleIncludeRelationsUriTemplate,
                this.ServiceUrl + "Service.svc",
                typeName,
                escUuid,
                autoIncludeRelations,
                compress);
        }

        /// <summary>
        /// Creates the URI for SelectTop with post request.
        /// </summary>
        /// <param name="compress">if set to <c>true</c> [compress].</param>
        /// <returns>The uri.</returns>
        public string CreatePostSelectTopAsyncRequestUri(bool compress)
        {
            return string.Format(SelectTopPostWithParamsUriTemplate, this.ServiceUrl + "Service.svc", compress);
        }

        public string CreatePostSelectByListNameAsyncRequestUri(bool compress)
        {
            return string.Format(SelectByListNameUriTemplate, this.ServiceUrl + "Service.svc", compress);
        }

        /// <summary>
        /// Creates an <see cref="Uri" /> that points to an Baseuri of the service.
        /// </summary>
        /// <returns>An <see cref="Uri" /> that points to the service.</returns>
        public string CreateEntitiesBaseRequestUri()
        {
            return string.Format(BaseUriTemplate, this.ServiceUrl + "Service.svc");
        }

        /// <summary>
        /// Creates an <see cref="Uri" /> that points to an current user method of the service.
        /// </summary>
        /// <returns>An <see cref="Uri" /> that points to the service.</returns>
        public string CreateCurrentUserRequestUri()
        {
            return string.Format(GetCurrentUserTemplate, this.ServiceUrl + "Service.svc");
        }

        public string CreateRefreshNamedSetRequestUri(string name)
        {
            // Unlike the select uri, the set name is inserted without escaping.
            return string.Format(RefreshNamedSetTemplate, this.ServiceUrl + "Service.svc", name);
        }

        public string CreateRefreshEnvironmentRequestUri()
        {
            return string.Format(RefreshEnvironmentTemplate, this.ServiceUrl + "Service.svc");
        }

        public string CreateSignDownloadTokenRequestUri()
        {
            return string.Format(SignDownloadTokenTemplate, this.ServiceUrl + "Service.svc");
        }

        #endregion
    }
}
