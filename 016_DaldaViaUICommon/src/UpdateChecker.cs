using System;
using System.Linq;
using System.Timers;
using DaldaVia.Common;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// Checks the server for new versions of the client at regular intervals
    /// </summary>
    public class UpdateChecker
    {
        #region Private members

        /// <summary>
        /// Variable that contains a timer so we can schedule update checks
        /// </summary>
        private Timer timer;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructs the checker
        /// </summary>
        public UpdateChecker()
        {
            // The interval is in milliseconds: 12 * 60 * 60 * 1000 = 43,200,000, so a check runs
            // twice a day.
            timer = new Timer(12 * 60 * 60 * 1000);
            timer.Elapsed += (o, e) => Check();

            timer.Enabled = true;
            timer.AutoReset = true;

            // The timer fires only after its first interval, so one check is started right away on
            // a background task to avoid waiting twelve hours.
            System.Threading.Tasks.Task.Factory.StartNew(() => Check());
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the token used to download a newer version
        /// </summary>
        public Guid DownloadToken { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks the server for available updates
        /// </summary>
        public void Check()
        {
            // The service is created outside the try block, so a failure here is not caught and
            // logged like the other failures below.
            var service = CreateRoutingService(DaldaViaApplication.Current.ApplicationSettings.ServiceUser, DaldaViaApplication.Current.ApplicationSettings.ServicePassword);

            try
            {
                if (!service.GetStatus().IsAvailable)
                {
                    Logger.Write(LogLevel.Warning, "Could not check for updates: routing service not available");
                    return;
                }
                var recent = service.GetVersionInformation();
                var info = service.GetConnectionInformation(DaldaViaApplication.Current.ApplicationSettings.ServiceUser, DaldaViaApplication.Current.ApplicationSettings.ServicePassword);

                DownloadToken = recent.DownloadToken;

                var current = new System.Version(IdentifierHelper.Version);


                // Both latest versions must be present, otherwise the comparison is skipped and
                // nothing is published.
                if (recent.LatestUserInstallableVersion != null && recent.LatestAdminInstallableVersion != null && current != new System.Version(0, 0, 0, 0))
                {
                    var recentUser = new System.Version(recent.LatestUserInstallableVersion.Version);
                    var recentAdmin = new System.Version(recent.LatestAdminInstallableVersion.Version);
                    // Admins are told about admin-installable versions as well; every user is told
                    // when a user-installable version is newer.
                    if ((info.IsTenantAdmin && recentAdmin > current) || recentUser > current)
                    {
                        // Publish an event that we have a newer version
                        EventAggregator.Instance.GetEvent<NewerVersionAvailableEvent>().Publish(null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure only logs a warning, so a broken check never stops the timer or the
                // caller.
                Logger.Write(LogLevel.Warning, "Could not check for updates: {0}", ex.ToString());
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates a routingservice to talk to the server
        /// </summary>
        /// <param name="userName">User name to conect with</param>
        /// <param name="password">Password to connect with</param>
        /// <returns>The routingservice object</returns>
        private IRoutingService CreateRoutingService(string userName, string password)
        {
            var search = CompositionCatalog.Current.GetExports<IRoutingService>();
            // An exported IRoutingService from the composition catalog takes precedence over
            // creating a proxy from the settings.
            if (search.Count() > 0)
            {
                return search.First().Value;
            }
            else
            {
                var client = ManagementServiceProxy.Create(userName, password, DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointName, null);
                client.ChangeCredentialsFunction = (r) => DaldaViaApplication.Current.ChangePasswordFunction(r);

                return client;
            }
        }

        #endregion



    }
}
