using System.ServiceModel;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common
{
	/// <summary>
	/// Contract to receive messages about application related tasks
	/// </summary>
	[ServiceContract]
	public interface IApplicationMessageService
	{
		/// <summary>
		/// Application message
		/// </summary>
		/// <param name="message"></param>
		[OperationContract]
		void ShowApplicationMessage(string message);

		/// <summary>
		/// Sync message
		/// </summary>
		/// <param name="message"></param>
		[OperationContract]
		void ShowSyncMessage(string message);

		/// <summary>
		/// Sync related error message
		/// </summary>
		/// <param name="message"></param>
		[OperationContract]
		void ShowSyncErrorMessage(string message);

		/// <summary>
		/// Sync status changed
		/// </summary>
		/// <param name="started"></param>
		[OperationContract]
		void SyncStatusChanged(bool started);

		/// <summary>
		/// Sync with the routing service is finished
		/// </summary>
		/// <param name="changedData">Kinds of data that are different after Sync with RoutingService.</param>
		[OperationContract]
		void OnSyncHasFinishedSuccessfully(EntityObjectTypes changedData);

		/// <summary>
		/// OnCleansingHasFinished
		/// </summary>
		[OperationContract]
		void OnCleansingHasFinished(Duration duration);

		/// <summary>
		/// OnDataContextUpdated
		/// </summary>
		[OperationContract]
		void OnDataContextUpdated();

		/// <summary>
		/// Without IsOneWay, every operation here is request-reply, so the calling process waits
		/// until the handler returns.
		/// </summary>
		[OperationContract]
		void OnApplicationConfigurationRequired();

		/// <summary>
		/// Carries no arguments, so the receiver gets no changed values with the call.
		/// </summary>
		[OperationContract]
		void OnApplicationConfigurationChanged();
	}
}
