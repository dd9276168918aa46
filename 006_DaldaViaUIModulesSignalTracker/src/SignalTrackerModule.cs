/*
 * Application module that places the signal tracker views into the shell regions on Load and hosts
 * itself as a single-instance ISignalTrackerUI service on a named pipe. The OnStartup, OnShutdown
 * and OnPause callbacks each queue their work on Dispatcher. There they reconnect and refresh the
 * manager view model, disconnect the shared client, or refresh the paused state. Unload closes the
 * host before it removes the views.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using DaldaVia.Data;
using DaldaVia.SignalTracker;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Regions;
using DaldaVia.UI.Common.Events;
using DaldaVia.Common;
using System.ServiceModel.Description;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [ApplicationModuleMetadata(InvariantFriendlyName="Signal Tracker", Type=typeof(SignalTrackerModule))]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class SignalTrackerModule : ApplicationModule, ISignalTrackerUI
    {
        private ServiceHost serviceHost;
        public SignalTrackerModule()
        {
            // The task-area view is resolved when the module is constructed, before Load runs.
            TaskAreaContent = CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerView>();
        }
        public override void Load(EntityObject module)
        {
            base.Load(module);
            var configView = CompositionCatalog.Current.GetExportedValue<SignalTrackerConfigurationView>();
            RegionManager.Current.ActivateView("Content", configView);
            RegionManager.Current.ActivateRibbonTab(CompositionCatalog.Current.GetExportedValue<SignalTrackerRibbonTabView>(), Properties.Resources.SignalTrackerModule_RibbonTitle);

            // The service host is opened on a background task, so the views are shown without
            // waiting for the pipe endpoint.
            Task.Factory.StartNew(() => StartService()).DebugWriteExceptions();
        }
        public override void Unload()
        {
            // The host is closed first so that no callbacks arrive while the views are being
            // removed.
            StopService();
            base.Unload();
            RegionManager.Current.DeactivateView("Content", CompositionCatalog.Current.GetExportedValue<SignalTrackerConfigurationView>());
            RegionManager.Current.DeactivateRibbonTab(CompositionCatalog.Current.GetExportedValue<SignalTrackerRibbonTabView>());
        }

        public void OnStartup()
        {
            // Queued on Dispatcher so that the connection check and model refresh run on its
            // thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var managerViewModel = CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerViewModel>();
                // Connects only if the client is not already connected, then refreshes the model
                // from the service.
                if (!managerViewModel.SignalTrackerManagerClient.Connected)
                    managerViewModel.SignalTrackerManagerClient.AssertConnection();
                managerViewModel.UpdateModel();
                EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage("Signal Tracker Prozess erfolgreich gestartet."));
            }));
            // Runs right away, outside the queued action, and asks WPF to re-evaluate command
            // CanExecute states.
            CommandManager.InvalidateRequerySuggested();
        }

        public void OnShutdown()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Uses the shared client export, the same instance the manager view model works
                // with.
                CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerClient>().Disconnect();
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        public void OnPause()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerViewModel>().UpdatePaused();
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        private void StartService()
        {
            // A host that is still open from an earlier start is closed and replaced.
            if (serviceHost != null && serviceHost.State == CommunicationState.Opened)
            {
                serviceHost.Close();
                serviceHost = null;
            }
            var baseAddresses = new[]
            {
                new Uri(IdentifierHelper.CreatePipeName("UI.Modules.SignalTracker", false))
            };
            serviceHost = new ServiceHost(this, baseAddresses);
            // The endpoint address is relative, so it is the pipe base address with "Service"
            // appended.
            serviceHost.AddServiceEndpoint(typeof(ISignalTrackerUI), new NetNamedPipeBinding(), "Service");
            serviceHost.Open();
        }

        /// <summary>
        /// Safe to call when the service never started, because a null host is skipped.
        /// </summary>
        private void StopService()
        {
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }
        }
    }
}
