/*
 * Keeps one process-wide list of data connections in a static collection and finds connections by
 * type; the instance Connections property returns that same static list, so every instance sees
 * the same connections.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.UI.Common
{
    public class DataContextConnections
    {
        private static DataContextConnection defaultConnection = null;
        private static ObservableCollection<DataContextConnection> connections = new ObservableCollection<DataContextConnection>();
        public static ObservableCollection<DataContextConnection> Current { get { return DataContextConnections.connections; } }

		public static DataContextConnection ApplicationServer
		{
			get
			{
				// Null when no server connection exists; SingleOrDefault throws if there is more
				// than one.
				return connections.SingleOrDefault(c => c.ConnectionType == ConnectionType.ApplicationServer);
			}
		}

		/// <summary>
		/// Returns the default connection if 'defaultConnection' is explicitly set,
		/// otherwise the single connection is returned.
		/// </summary>
		public static DataContextConnection Default {
            // Without an explicit default, Single throws unless exactly one connection is
            // registered; assigning null brings back that rule.
            get { return (defaultConnection != null) ? defaultConnection : connections.Single(); }
            set { defaultConnection = value; }
        }

		public static DataContextConnection ApplicationClient
		{
			get
			{
				// Null when no client connection exists; throws if there is more than one.
				return connections.SingleOrDefault(c => c.ConnectionType == ConnectionType.ApplicationClient);
			}
		}

		public ObservableCollection<DataContextConnection> Connections { get { return connections; }}
    }
}
