/*
 * WCF service contract for querying sync and cleansing state, starting cleansing and removing
 * signals within a date range.
 */
using System;
using System.ServiceModel;

namespace DaldaVia.UI.Common.Interfaces
{
	[ServiceContract]
	public interface ISyncCleansingOrchestrator
	{
		bool SyncInProgress
		{
			// OperationContract goes on the getter because WCF applies the attribute to methods,
			// not properties.
			[OperationContract]
			get;
		}

		bool CleansingInProgress
		{
			[OperationContract]
			get;
		}

		[OperationContract]
		bool InitializeCleansing();

        [OperationContract]
		void RemoveSignalsWithinRange(DateTime begin, DateTime end, Guid deviceUuid, Guid entityUuid);
	}
}
