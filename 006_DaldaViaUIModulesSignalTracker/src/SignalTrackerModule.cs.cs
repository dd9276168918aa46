/*
 * Hosts this module object as a single-instance WCF service on a named pipe, so the separate
 * tracking process can call back into the UI, and wires the tracking views into the shell. Load
 * activates the configuration view and ribbon tab, then opens the service host on a worker task.
 * Unload closes the host before taking the views down. OnStartup, OnShutdown and OnPause arrive on
 * WCF threads and queue their work to the UI dispatcher, where they refresh the manager view model
 * or its client and re-evaluate command states.
 */
using System;
using System.Linq;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Controls;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Regions;
using DaldaVia.UI.Common;
using System.ServiceModel;
using System.Threading.Tasks;
using DaldaVia.Common;

namespace DaldaVia.UI.Modules.SignalTracker
{
    /// <summary>
    /// SignalTracker 模块，负责配置信号跟踪、UI 以及与 SignalTracker 服务进程的 wcf 通信。
    /// </summary>
    [ApplicationModuleMetadata(
        InvariantFriendlyName = "Signal Tracker",
        Type = typeof(SignalTrackerModule))]
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class SignalTrackerModule : ApplicationModule, ISignalTrackerUI
    {
        /// <summary>
        /// The one host for this instance. StartService replaces it and StopService sets it back to
        /// null, so null means no service is open.
        /// </summary>
        private ServiceHost serviceHost;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SignalTrackerModule()
            : base()
        {
            // Resolved from the composition catalog at construction, before Load runs.
            TaskAreaContent = CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerView>();
        }

        /// <summary>
        /// 加载 SignalTrackerModule 模块
        /// </summary>
        /// <param name="module">模块实体</param>
        public override void Load(Data.EntityObject module)
        {
            // Base loading runs before the views are activated. The service host is then opened on
            // a background task, so Load returns without waiting for the pipe to open, and an
            // exception from StartService surfaces only through that task.
            base.Load(module);

            // configuration view and ribbon tab
            var configurationView = CompositionCatalog.Current.GetExportedValue<SignalTrackerConfigurationView>();
            RegionManager.Current.ActivateView("Content", configurationView);
            RegionManager.Current.ActivateRibbonTab(CompositionCatalog.Current.GetExportedValue<SignalTrackerRibbonTabView>(), Properties.Resources.SignalTrackerModule_RibbonTitle);

            // start service
            Task.Factory.StartNew(() => { StartService(); }).DebugWriteExceptions();
        }

        /// <summary>
        /// 卸载 SignalTrackerModule 模块
        /// </summary>
        public override void Unload()
        {
            // stop service
            StopService();

            // unload
            base.Unload();

            // configuration view and ribbon tab
            RegionManager.Current.DeactivateView("Content", CompositionCatalog.Current.GetExportedValue<SignalTrackerConfigurationView>());
            RegionManager.Current.DeactivateRibbonTab(CompositionCatalog.Current.GetExportedValue<SignalTrackerRibbonTabView>());
        }

        /// <summary>
        /// 实现 ISignalTracker 接口： SignalTrackerModule 从 SignalTracker 服务 收到启动的 Event
        /// </summary>
        public void OnStartup()
        {
            // Runs on a WCF thread when the tracking process reports startup, so the view model
            // work is queued to the UI dispatcher. Connection is asserted only when the client is
            // not already connected; then the model is refreshed and an info status message is
            // published.
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    var viewModel = CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerViewModel>();
                    if (!viewModel.SignalTrackerManagerClient.Connected)
                        viewModel.SignalTrackerManagerClient.AssertConnection();
                    viewModel.UpdateModel();
                    DaldaVia.UI.Common.Events.EventAggregator.Instance.GetEvent<DaldaVia.UI.Common.Events.StatusMessageEvent>().Publish(new DaldaVia.UI.Common.Events.StatusMessage("Signal Tracker Prozess erfolgreich gestartet.", DaldaVia.UI.Common.Events.StatusMessageType.Info));
                    // Asks WPF to re-evaluate CanExecute for commands such as the start and connect
                    // commands, whose results depend on the client's connection state.
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }));
        }

        /// <summary>
        /// 实现 ISignalTracker 接口： SignalTrackerModule 从 SignalTracker 服务 收到结束的 Event
        /// </summary>
        public void OnShutdown()
        {
            // Disconnects the shared client on the UI thread, which clears one of the two
            // conditions that keep SignalTrackerProcessStartCommand disabled.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var client = CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerClient>();
                client.Disconnect();
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }));
        }

        /// <summary>
        /// 实现 ISignalTracker 接口： SignalTrackerModule 从 SignalTracker 服务 收到暂停的 Event
        /// </summary>
        public void OnPause()
        {
            // Only the paused state of the view model is refreshed, not the whole model as in
            // OnStartup.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var model = CompositionCatalog.Current.GetExportedValue<SignalTrackerManagerViewModel>();
                model.UpdatePaused();
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }));
        }

        /// <summary>
        /// Runs on a worker task from Load. An already opened host is closed first so the new host
        /// does not collide on the same pipe address; a host in any other state is just replaced.
        /// The host wraps this instance, matching the Single instance mode on the class, and
        /// exposes ISignalTrackerUI at the relative address Service under the pipe base address.
        /// </summary>
        private void StartService()
        {
            // close open service
            if (serviceHost != null && serviceHost.State == CommunicationState.Opened)
            {
                serviceHost.Close();
                serviceHost = null;
            }
            var baseAddresses = new Uri[] { new Uri(IdentifierHelper.CreatePipeName("UI.Modules.SignalTracker", false)) };
            serviceHost = new ServiceHost(this, baseAddresses);
            serviceHost.AddServiceEndpoint(typeof(ISignalTrackerUI), new NetNamedPipeBinding(), "Service");
            serviceHost.Open();
        }

        /// <summary>
        /// Closes and releases the host whatever its state, and does nothing when no host exists.
        /// </summary>
        private void StopService()
        {
            if (serviceHost != null)
            {
                if (serviceHost.State == CommunicationState.Faulted)
                    serviceHost.Abort();
                else
                    serviceHost.Close();
                serviceHost = null;
            }
        }
    }
}
