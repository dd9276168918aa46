/*
 * Keeps one SignalTrackerModel per installed tracker in step with the manager client's connection.
 * The list fills when the client connects and empties when it disconnects, and UpdateModel
 * rebuilds it while keeping the selection by name. The Play, Stop and Pause command bindings pass
 * either the explicit command parameter or the selected tracker to StartCommand and StopCommand.
 * Paused keeps no state of its own and reads and writes the client's value. The class is a shared
 * export, so every view that imports it sees the same list and selection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.SignalTracker.Events;

namespace DaldaVia.UI.Modules.SignalTracker
{
    /// <summary>
    /// Shared by the manager view, the configuration view and the ribbon tab: one SignalTrackerModel per
    /// tracker the process has installed, the selected one, and the pause state of the process.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SignalTrackerManagerViewModel : ViewModel
    {
        private SignalTrackerModel selectedSignalTracker;
        /// <summary>
        /// Holds the last Connected value seen, so the handler reacts only to a real change and not
        /// to repeated notifications with the same value.
        /// </summary>
        private bool wasConnected;

        [ImportingConstructor]
        public SignalTrackerManagerViewModel(SignalTrackerManagerClient signalTrackerManagerClient,
            StartCommand startCommand, StopCommand stopCommand, ApplyConfigurationCommand applyConfigurationCommand,
            ResetConfigurationCommand resetConfigurationCommand, SignalTrackerProcessStartCommand processStartCommand,
            SignalTrackerTryConnectCommand tryConnectCommand)
        {
            SignalTrackerManagerClient = signalTrackerManagerClient;
            StartCommand = startCommand;
            StopCommand = stopCommand;
            ApplyConfigurationCommand = applyConfigurationCommand;
            ResetConfigurationCommand = resetConfigurationCommand;
            SignalTrackerProcessStartCommand = processStartCommand;
            SignalTrackerTryConnectCommand = tryConnectCommand;
            SignalTrackers = new ObservableCollection<SignalTrackerModel>();

            // Play and Stop run on the tracker handed as parameter (or the selected one); Pause toggles the process.
            PauseCommandBinding = new CommandBinding(MediaCommands.Pause,
                (s, e) => Paused = !Paused,
                (s, e) => e.CanExecute = SignalTrackerManagerClient.Connected);
            // With no CommandParameter, e.Parameter is null and the selected tracker is used, so a
            // plain ribbon button acts on the current selection.
            StartCommandBinding = new CommandBinding(MediaCommands.Play,
                (s, e) => StartCommand.Execute(e.Parameter ?? SelectedSignalTracker),
                (s, e) => e.CanExecute = StartCommand.CanExecute(e.Parameter ?? SelectedSignalTracker));
            StopCommandBinding = new CommandBinding(MediaCommands.Stop,
                (s, e) => StopCommand.Execute(e.Parameter ?? SelectedSignalTracker),
                (s, e) => e.CanExecute = StopCommand.CanExecute(e.Parameter ?? SelectedSignalTracker));

            // A connection made by the try-connect command or a restarted process fills the list again.
            SignalTrackerManagerClient.PropertyChanged += SignalTrackerManagerClientPropertyChanged;
            // The client may already be connected when this view model is built; no Connected
            // change will arrive then, so the list is filled here.
            wasConnected = SignalTrackerManagerClient.Connected;
            if (wasConnected)
                UpdateModel();
        }

        public SignalTrackerManagerClient SignalTrackerManagerClient { get; private set; }

        public ObservableCollection<SignalTrackerModel> SignalTrackers { get; private set; }

        public SignalTrackerModel SelectedSignalTracker
        {
            get { return selectedSignalTracker; }
            set
            {
                // There is no equality check, so assigning the same model again still raises
                // PropertyChanged.
                selectedSignalTracker = value;
                OnPropertyChanged("SelectedSignalTracker");
            }
        }

        public bool Paused
        {
            get { return SignalTrackerManagerClient.Paused; }
            set
            {
                // The client is written first, so bindings that re-read Paused after the
                // notification get the client's new value.
                SignalTrackerManagerClient.Paused = value;
                OnPropertyChanged("Paused");
            }
        }

        public CommandBinding PauseCommandBinding { get; private set; }
        public CommandBinding StartCommandBinding { get; private set; }
        public CommandBinding StopCommandBinding { get; private set; }

        public StartCommand StartCommand { get; private set; }
        public StopCommand StopCommand { get; private set; }
        public ApplyConfigurationCommand ApplyConfigurationCommand { get; private set; }
        public ResetConfigurationCommand ResetConfigurationCommand { get; private set; }
        public SignalTrackerProcessStartCommand SignalTrackerProcessStartCommand { get; private set; }
        public SignalTrackerTryConnectCommand SignalTrackerTryConnectCommand { get; private set; }

        /// <summary>
        /// Builds one model per installed tracker (a tracker without a configuration is logged and left out) and
        /// keeps the selection on the tracker of the same name.
        /// </summary>
        public void UpdateModel()
        {
            // The name is taken before Clear, because the rebuilt list holds new model instances
            // and the selection can only be restored by name.
            var selectedName = SelectedSignalTracker != null ? SelectedSignalTracker.Name : null;
            var dataContext = DataContextConnections.Default.DataContext as DataContext;
            SignalTrackers.Clear();
            foreach (var name in SignalTrackerManagerClient.Installed)
            {
                try
                {
                    // Only InvalidOperationException is caught, so one failing tracker is skipped
                    // and the rest are still added; any other exception ends the loop and leaves
                    // the list partly filled.
                    SignalTrackers.Add(new SignalTrackerModel(this, dataContext, name));
                }
                catch (System.InvalidOperationException ex)
                {
                    Logger.Write(LogLevel.Error, ex.Message);
                }
            }

            // Example: "B" was selected and the installed trackers are now "A" and "C"; "B" is not
            // found, so "A" is selected. An empty list selects null.
            SelectedSignalTracker = SignalTrackers.FirstOrDefault(t => t.Name == selectedName) ?? SignalTrackers.FirstOrDefault();
            // Raises Paused so bindings re-read the client's pause state, which may have changed
            // while the list was being rebuilt.
            UpdatePaused();
        }

        public void UpdatePaused()
        {
            OnPropertyChanged("Paused");
        }

        private void SignalTrackerManagerClientPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores other properties and Connected notifications that repeat the value already
            // stored in wasConnected.
            if (e.PropertyName != "Connected" || wasConnected == SignalTrackerManagerClient.Connected)
                return;
            wasConnected = SignalTrackerManagerClient.Connected;
            // A transition to connected rebuilds the list, and a transition to disconnected
            // empties it.
            if (wasConnected)
                UpdateModel();
            else
                SignalTrackers.Clear();
        }
    }
}
