/*
 * Contract whose one method creates the data context connections, returning a bool.
 */
namespace DaldaVia.UI.Common
{
	public interface IDataContextConnectionsConfigurator
	{
		bool CreateDataContextConnections();
	}
}
