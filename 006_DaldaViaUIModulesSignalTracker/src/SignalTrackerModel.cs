/*
 * Represents one named signal tracker in the UI and keeps its running flag and an editable
 * configuration copy, fetched through the manager view model's SignalTrackerManagerClient. Each
 * configuration it holds gets the shared DataContext attached. Start and Stop send the command,
 * store the new Autostart value, and then re-read both running state and configuration.
 * ApplyConfiguration sends the local copy and reloads it, while the two reset methods replace the
 * local copy without sending anything.
 */
using System;
using System.ComponentModel;
using System.Linq;

using DaldaVia.Data;
using DaldaVia.SignalTracker;
using DaldaVia.Common;

namespace DaldaVia.UI.Modules.SignalTracker
{
    public class SignalTrackerModel : INotifyPropertyChanged
    {
        private SignalTrackerManagerViewModel managerViewModel;
        private bool running;
        private SignalTrackerBaseConfig configuration;
        private DataContext dataContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }
        public bool Running
        {
            get
            {
                return running;
            }
            private set
            {
                running = value;
                OnPropertyChanged("Running");
            }
        }
        public SignalTrackerBaseConfig Configuration
        {
            get
            {
                return configuration;
            }
            private set
            {
                // A null value is logged and ignored, so the previous configuration stays in
                // place; an unreachable service therefore never blanks a loaded configuration.
                if (value != null)
                {
                    configuration = value;
                    configuration.DataContext = dataContext;
                    OnPropertyChanged("Configuration");
                }
                else
                    Logger.Write(LogLevel.Error, "Sombody tried to set a null configuration on the SignalTrackerModel for " + Name);
            }
        }

        public SignalTrackerModel(SignalTrackerManagerViewModel managerViewModel, DataContext dataContext, string name)
        {
            this.dataContext = dataContext;
            this.managerViewModel = managerViewModel;
            Name = name;
            Running = GetRunningState();
            Configuration = GetConfiguration();
            // Because the setter ignores null, the field is still null here when neither the
            // current nor the default configuration could be fetched, and construction fails.
            if (configuration == null)
                throw new InvalidOperationException("Signal Tracker " + name + " did not provide a valid configuration object.");
        }

        public void Start()
        {
            ChangeRunningState(true);
            Running = GetRunningState();
            Configuration = GetConfiguration();
        }

        public void Stop()
        {
            ChangeRunningState(false);
            Running = GetRunningState();
            Configuration = GetConfiguration();
        }

        /// <summary>
        /// Pushes local edits to the service and then reloads, so the model shows what the service
        /// actually stored.
        /// </summary>
        public void ApplyConfiguration()
        {
            ChangeConfiguration(Configuration);
            Configuration = GetConfiguration();
            Configuration.DataContext = dataContext;
        }

        /// <summary>
        /// Replaces the local copy with the service's defaults; nothing is sent until
        /// ApplyConfiguration is called.
        /// </summary>
        public void ResetConfigurationToDefault()
        {
            Configuration = CreateDefaultConfiguration();
            Configuration.DataContext = dataContext;
        }

        /// <summary>
        /// Discards local edits by reloading the stored configuration; if the client returns null,
        /// the setter keeps the current copy.
        /// </summary>
        public void ResetConfiguration()
        {
            Configuration = managerViewModel.SignalTrackerManagerClient.GetConfiguration(Name);
            Configuration.DataContext = dataContext;
        }

        public void UpdateRunningState()
        {
            Running = GetRunningState();
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private SignalTrackerBaseConfig CreateDefaultConfiguration()
        {
            var config = managerViewModel.SignalTrackerManagerClient.GetDefaultConfiguration(Name);
            if (config != null)
                config.DataContext = dataContext;
            return config;
        }

        /// <summary>
        /// After starting or stopping, the stored configuration is fetched again and its Autostart
        /// is set to match, so the stored setting follows the last manual start or stop.
        /// </summary>
        private void ChangeRunningState(bool state)
        {
            var client = managerViewModel.SignalTrackerManagerClient;
            if (state)
                client.Start(Name);
            else
                client.Stop(Name);
            var configuration = client.GetConfiguration(Name);
            if (configuration != null)
            {
                configuration.DataContext = dataContext;
                configuration.Autostart = state;
                client.SetConfiguration(Name, configuration);
            }
            else
                Logger.Write(LogLevel.Error, "Current configuration could not be retrieved from {0} after starting/stopping.", Name);
        }

        /// <summary>
        /// True only if the service lists this tracker's Name among those running; while
        /// disconnected the list is empty, so this gives false.
        /// </summary>
        private bool GetRunningState()
        {
            return managerViewModel.SignalTrackerManagerClient.Running.Contains(Name);
        }

        private void ChangeConfiguration(SignalTrackerBaseConfig configuration)
        {
            managerViewModel.SignalTrackerManagerClient.SetConfiguration(Name, configuration);
        }

        /// <summary>
        /// Falls back to the default configuration when the service returns none for this tracker;
        /// the result is null only if both calls fail.
        /// </summary>
        private SignalTrackerBaseConfig GetConfiguration()
        {
            var client = managerViewModel.SignalTrackerManagerClient;
            var configuration = client.GetConfiguration(Name);
            if (configuration == null)
                configuration = client.GetDefaultConfiguration(Name);
 
            if (configuration != null)
                configuration.DataContext = dataContext;
            return configuration;
        }
    }
}
