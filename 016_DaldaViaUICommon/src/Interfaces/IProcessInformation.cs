using System.ServiceModel;

namespace DaldaVia.UI.Common.Interfaces
{
	/// <summary>
	/// Defines methods to get information about a process
	/// </summary>
	[ServiceContract]
	public interface IProcessInformation
	{
		/// <summary>
		/// Return process id
		/// </summary>
		/// <returns></returns>
		[OperationContract]
		int GetId();

		/// <summary>
		/// Return process version
		/// </summary>
		/// <returns></returns>
		[OperationContract]
		string GetVersion();

		/// <summary>
		/// Restart the process
		/// </summary>
		[OperationContract]
		void Restart();
	}
}
