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
		Client,

		// The shell's names of the application's two connections: signals are processed in the
		// local database, and Input is the server context (the only one with ServerContextOnly).
		Processing = ApplicationClient,
		Input = ApplicationServer,
		// The signal tracker's name of the application's local connection, which its sync manager syncs.
		SignalTracker = ApplicationClient,

		ClientOffline,
		FullServerDataContext,
		WorkManager,
		Automatic,
		Database,
		ReplicaDatabase,
		Sync,
		Local,
		Remote,
		Online,
		WCF,
		SilverlightOut,
		Individual,
		Admin,
		DeveloperSeperated,
		AdministratorSeperated,
	}
}
