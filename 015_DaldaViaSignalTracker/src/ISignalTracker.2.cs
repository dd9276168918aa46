/*
 * Defines a signal tracker that can be started and stopped, raises property-change notifications,
 * and exposes its name, running state and configuration.
 */
using System.ComponentModel;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker
{
    public interface ISignalTracker : INotifyPropertyChanged
    {
        bool IsRunning { get; }

        string Name { get; }

        /// <summary>
        /// Get or set the signaltrackers <see cref="SignalTrackerBaseConfig"/>           
        /// </summary>
        SignalTrackerBaseConfig ConfigurationObject { get; set; }

        void Start();
        void Stop();
        /// <summary>
        /// Hands the tracker its data context, time source, write queue, configuration and lineage
        /// entity in one call.
        /// </summary>
        void Initialize(DataContext dataContext, IDateTimeProvider dateTimeProvider, SignalWriteQueue signalWriteQueue, SignalTrackerBaseConfig config, EntityObject lineage);
        SignalTrackerBaseConfig CreateDefaultConfigurationObject(DataContext dataContext);
    }
}
