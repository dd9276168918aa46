/*
 * Declares a WCF service contract that signals the signal tracker UI to start up, shut down or
 * pause.
 */
using System.ServiceModel;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [ServiceContract]
    public interface ISignalTrackerUI
    {
        [OperationContract]
        void OnStartup();

        [OperationContract]
        void OnShutdown();

        [OperationContract]
        void OnPause();
    }
}
