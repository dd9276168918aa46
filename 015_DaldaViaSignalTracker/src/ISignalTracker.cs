/*
 * A tracker exposes its name and running state and its settings, and starts and stops. It is
 * initialized with a data context, clock, write queue, settings and a lineage entity.
 */
using System.ComponentModel;

namespace DaldaVia.SignalTracker
{
    public interface ISignalTracker : INotifyPropertyChanged
    {
        bool IsRunning { get; }

        string Name { get; }

        SignalTrackerBaseConfig ConfigurationObject { get; set; }

        void Start();

        void Stop();

        void Initialize(Data.DataContext dataContext, IDateTimeProvider dateTimeProvider, SignalWriteQueue signalWriteQueue, SignalTrackerBaseConfig config, Data.EntityObject lineage);
        SignalTrackerBaseConfig CreateDefaultConfigurationObject(Data.DataContext dataContext);
    }
}
