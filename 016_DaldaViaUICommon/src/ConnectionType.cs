using DaldaVia.Common;

namespace DaldaVia.UI.Common
{
	/// <summary>
	/// Default value 0 is ApplicationServer, so an unset field reads as that.
	/// </summary>
	public enum ConnectionType
	{
		ApplicationServer,
		ApplicationClient,
		Server,
		Client
	}
}
