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

		// The program's two connections under the names its parts give them: the server context
		// (the account wizard's Server, the shell's Input, the only one with ServerContextOnly),
		// where the administration changes the model, and the local database (Client, the shell's
		// Processing, where signals are processed). Impersonation takes both (SilverlightOut, Local).
		Server = ApplicationServer,
		Client = ApplicationClient,
		Processing = ApplicationClient,
		Input = ApplicationServer,
		SilverlightOut = ApplicationServer,
		Local = ApplicationClient,
		// The signal tracker's name of the local connection, which its sync manager syncs.
		SignalTracker = ApplicationClient,

		ClientOffline,
		FullServerDataContext,
		WorkManager,
		Automatic,
		Database,
		ReplicaDatabase,
		Sync,
		Remote,
		Online,
		WCF,
		Individual,
		Admin,
		DeveloperSeperated,
		AdministratorSeperated,
	}
}
