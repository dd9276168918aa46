using System;
using System.ServiceModel;

namespace DaldaVia.UI.Common.Interfaces
{
	/// <summary>
	/// DeferSync takes a nullable TimeSpan, so callers may omit the delay; the implementation
	/// decides what null means.
	/// </summary>
	[ServiceContract]
	public interface ISignalTrackerProcess
	{
		/// <summary>
		/// Shows the sync dialog.
		/// </summary>
		[OperationContract]
		void ShowSyncDialog();

        /// <summary>
        /// Executes the sync.
        /// </summary>
        [OperationContract]
        void ExecuteSync();

        /// <summary>
        /// Defers the sync.
        /// </summary>
        /// <param name="timeSpan">if set to <c>null</c> [time span].</param>
        [OperationContract]
        void DeferSync(TimeSpan? timeSpan);
	}
}
