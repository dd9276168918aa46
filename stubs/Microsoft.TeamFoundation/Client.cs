// Plain stand-in of the TFS connection: there is no TFS server here, so authentication never succeeds and no service is handed out.
using System;

namespace Microsoft.TeamFoundation.Client
{
    public class TeamFoundationIdentity
    {
        public string DisplayName { get; set; }

        public string GetAttribute(string name, string defaultValue)
        {
            return defaultValue;
        }
    }

    public abstract class TfsConnection
    {
        protected TfsConnection(Uri uri)
        {
            Uri = uri;
            Name = uri.AbsoluteUri;
        }

        public Uri Uri { get; }

        public string Name { get; }

        public bool HasAuthenticated { get; private set; }

        public TeamFoundationIdentity AuthorizedIdentity { get; private set; }

        /// <summary>
        /// The real client authenticates with the server or throws; this stub leaves
        /// HasAuthenticated false.
        /// </summary>
        public void EnsureAuthenticated()
        {
            HasAuthenticated = false;
        }

        /// <summary>
        /// Always throws here, unlike the real client, which returns the service.
        /// </summary>
        public T GetService<T>()
        {
            throw new InvalidOperationException("No TFS server at " + Name + ".");
        }
    }

    public class TfsTeamProjectCollection : TfsConnection
    {
        public TfsTeamProjectCollection(Uri uri)
            : base(uri)
        {
        }
    }

    public static class TfsTeamProjectCollectionFactory
    {
        public static TfsTeamProjectCollection GetTeamProjectCollection(Uri uri)
        {
            return new TfsTeamProjectCollection(uri);
        }
    }
}
