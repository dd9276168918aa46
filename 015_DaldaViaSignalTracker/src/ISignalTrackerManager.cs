/*
 * WCF contract through which other processes list installed and running trackers by name, read or
 * set a paused flag, get, default or replace a tracker's settings, and start or stop it. Known
 * types for settings subclasses come from SignalTrackerManager's GetKnownTypes.
 */
using System.ServiceModel;

namespace DaldaVia.SignalTracker
{
    [ServiceContract]
    [ServiceKnownType("GetKnownTypes", typeof(SignalTrackerManager))]
    public interface ISignalTrackerManager
    {
        string[] Installed { [OperationContract] get; }

        string[] Running { [OperationContract] get; }

        bool Paused { [OperationContract] get; [OperationContract] set; }

        [OperationContract]
        SignalTrackerBaseConfig GetConfiguration(string signalTrackerName);

        [OperationContract]
        SignalTrackerBaseConfig GetDefaultConfiguration(string signalTrackerName);

        [OperationContract]
        void SetConfiguration(string signalTrackerName, SignalTrackerBaseConfig config);

        [OperationContract]
        void Start(string signalTrackerName);

        [OperationContract]
        void Stop(string signalTrackerName);
    }
}
