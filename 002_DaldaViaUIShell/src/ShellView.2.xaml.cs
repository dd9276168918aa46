/*
 * Main ribbon window of the shell, created once as a shared MEF part around ShellViewModel. The
 * constructor wires the view model's command bindings and minimise-instead-of-close behaviour
 * while autorun is set. It also fills the status bar region, stores outlook-bar width changes in
 * application settings, and optionally samples user input to tell a separate sync process to
 * defer. When the view model raises ModulesUpdated, LoadModules rebuilds the outlook-bar panes
 * from ApplicationModules and prunes cached instances. Changing the selected pane unloads the
 * previous module and loads or creates the chosen one, caching it in ModuleInstances by object
 * UUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common.Extensions;
using DaldaVia.Windows.Controls.Events;
using DaldaVia.Windows.Controls.Events.DefaultHandler;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Regions;
using DaldaVia.UI.Common.Help;
using DaldaVia.UI.Common.Events;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Threading.Tasks;
using DaldaVia.Data.Client.Wcf;
using DaldaVia.Common.Collections;
using DaldaVia.UI.Common.ViewModel;
using DaldaVia.UI.Common.Activities;
using DaldaVia.Data;
using DaldaVia.UI.Common.Converters;
using DaldaVia.UI.Common;
using System.ServiceModel;
using DaldaVia.UI.Common.Interfaces;

namespace DaldaVia.UI.Shell
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ShellView : RadRibbonWindow
    {
        /// <summary>
        /// Runs once before the first instance is built and disables the Windows theme for ribbon
        /// windows.
        /// </summary>
        static ShellView()
        {
            RadRibbonWindow.IsWindowsThemeEnabled = false;
        }

        private readonly ShellViewModel model;

        /// <summary>
        /// Pane whose module is currently loaded; OutlookBar_SelectedPaneChanged reads it to unload
        /// that module before loading the next.
        /// </summary>
        private RadOutlookBarItem selectedItem;
        /// <summary>
        /// Width remembered when the outlook bar collapses, used to restore it when the splitter is
        /// double-clicked again.
        /// </summary>
        private double outlookBarWidth;
        /// <summary>
        /// State the window had before a close was turned into minimising, restored on the next
        /// activation.
        /// </summary>
        private WindowState lastWindowState;

        [ImportingConstructor]
        public ShellView(ShellViewModel model)
        {
            // Theme and frozen palette are set before InitializeComponent, so the controls built
            // from XAML pick up the Windows8 theme.
            Telerik.Windows.Controls.StyleManager.ApplicationTheme = new Telerik.Windows.Controls.Windows8Theme();
            Telerik.Windows.Controls.Windows8Palette.Palette.Freeze();

            // The bindings come from the view model, so ribbon commands reach its handlers through
            // this window's command routing.
            CommandBindings.Add(model.ShowOptionsDialogCommandBinding);
            CommandBindings.Add(model.GetNewestVersion);
            CommandBindings.Add(model.Exit);
            CommandBindings.Add(model.ShowSyncDialog);
            CommandBindings.Add(model.Sync);
            CommandBindings.Add(model.CheckBlobs);
            CommandBindings.Add(model.DoCleansingCommandBinding);
            CommandBindings.Add(model.FindUnreferencedBlobs);
            CommandBindings.Add(model.InstallFeatures);
            CommandBindings.Add(model.UninstallFeatures);
            CommandBindings.Add(DefaultOpenApplicationPartHandler.OpenApplicationPartBinding);
            // While the autorun flag for the UI key is set, closing only minimises the window and
            // the application keeps running; the prior state is saved first.
            this.Closing += (sender, e) =>
            {
                if (MagicKeyHelper.GetAutorunState(IdentifierHelper.DaldaViaUIKey))
                {
                    e.Cancel = true;
                    lastWindowState = WindowState;
                    WindowState = WindowState.Minimized;
                }
            };

            // Reactivating a window minimised this way puts back the state it had before the close
            // attempt.
            Activated += (sender, e) =>
            {
                if (MagicKeyHelper.GetAutorunState(IdentifierHelper.DaldaViaUIKey) && WindowState == WindowState.Minimized)
                {
                    WindowState = lastWindowState;
                }
            };

            InitializeComponent();

            DataContext = model;
            this.model = model;
            this.model.Initialized += new EventHandler<EventArgs>(Model_Initialized);

            OutlookBar.SelectionChanged += new Telerik.Windows.Controls.RadSelectionChangedEventHandler(OutlookBar_SelectedPaneChanged);

            // The shared status-bar view is resolved from the catalog and shown in the region
            // named StatusBar.
            RegionManager.Current.ActivateView("StatusBar", CompositionCatalog.Current.GetExportedValue<ShellStatusBarView>());

            // Subscribed before model.Initialize() is called, so any module update raised while
            // initialising already rebuilds the panes.
            model.ModulesUpdated += (o, e) =>
                {
                    LoadModules();
                };

            this.model.Initialize();

            this.RibbonView.HelpRequested += (o, e) => {
                HelpProvider.OnHelpExecuted(o);
            };

            // Restores the outlook-bar width that the handlers below write back to application
            // settings.
            this.OutlookBarColumn.Width = new GridLength(DaldaViaApplication.Current.ApplicationSettings.OutlookBarWidth);

            // Double-clicking the splitter toggles the bar: collapsing remembers the current width
            // and shrinks the column to its MinWidth, expanding restores the remembered width;
            // either way the resulting width is saved.
            OutlookBarGridSplitter.MouseDoubleClick += (sender, e) =>
            {
                if (OutlookBar.IsMinimized)
                {
                    OutlookBar.IsMinimized = false;
                    OutlookBarColumn.Width = new GridLength(this.outlookBarWidth);
                }
                else
                {
                    this.outlookBarWidth = OutlookBarColumn.ActualWidth;
                    OutlookBar.IsMinimized = true;
                    OutlookBarColumn.Width = new GridLength(OutlookBarColumn.MinWidth);
                }

                DaldaViaApplication.Current.ApplicationSettings.OutlookBarWidth = OutlookBarColumn.ActualWidth;
            };

            // Dragging across 50 pixels also toggles the minimised state. For example, shrinking
            // from 180 to 40 stores 180 (only when not already minimised) and minimises, while
            // growing from 40 to 120 expands. Moves that stay on one side of 50 only save the
            // width.
            OutlookBarBorder.SizeChanged += (sender, e) =>
            {
                if (e.NewSize.Width <= 50 && e.PreviousSize.Width > 50)
                {
                    if (!OutlookBar.IsMinimized)
                    {
                        this.outlookBarWidth = e.PreviousSize.Width;
                    }
                    OutlookBar.IsMinimized = true;
                }
                else if (e.NewSize.Width > 50 && e.PreviousSize.Width <= 50)
                {
                    OutlookBar.IsMinimized = false;
                }

                DaldaViaApplication.Current.ApplicationSettings.OutlookBarWidth = OutlookBarColumn.ActualWidth;
            };

            // ---------------------------------------------------------------------------------------------------------
            // In order to remedy the 'deferring sync while user works' issue, we subscribe to relevant user inputs 
            // and report user activity to the sync tray process
            var mouseEvents = Observable.FromEvent<MouseButtonEventArgs>(this, "PreviewMouseDown");
            var touchEvents = Observable.FromEvent<TouchEventArgs>(this, "PreviewTouchDown");
            var stylusEvents = Observable.FromEvent<StylusDownEventArgs>(this, "PreviewStylusDown");
            var keyEvents = Observable.FromEvent<KeyEventArgs>(this, "PreviewKeyDown");
            // Each kind of press is mapped to true and merged into one stream, so only the fact
            // that input happened matters, not its kind.
            var allOfTheAbove = mouseEvents.Select(_ => true).Merge(touchEvents.Select(_ => true)).Merge(stylusEvents.Select(_ => true)).Merge(keyEvents.Select(_ => true));
            if (ShellViewModel.HandleSyncDeferral)
            {
                // Sample emits at most one value per 15-second window, and only if input occurred
                // in it, so during continuous use the pipe is called at most every 15 seconds.
                allOfTheAbove.Sample(TimeSpan.FromSeconds(15)).Subscribe((_) =>
                  {
                      try
                      {
                          // Recorded before the pipe call, so the timestamp is updated even when
                          // the tracker process cannot be reached.
                          DaldaViaApplication.Current.LastUserInteraction = DateTime.Now;

                          // A new named-pipe channel is built for each sampled event and closed
                          // right after the DeferSync call.
                          using (var client = new ChannelFactory<ISignalTrackerProcess>(new NetNamedPipeBinding(),
                            new EndpointAddress(IdentifierHelper.CreatePipeName("SignalTracker.UI.ISignalTrackerProcess", true))))
                          {
                              var proxy = client.CreateChannel();
                              proxy.DeferSync();
                              Logger.Write(LogLevel.Diagnostics, "Triggered DeferSync");
                              try
                              {
                                  client.Close();
                              }
                              finally
                              {
                                  ((IClientChannel)proxy).Close();
                              }
                          }
                      }
                      catch (Exception ex)
                      {
                          // Failures are only logged at diagnostics level, so they do not
                          // interrupt the subscription handler or reach the user.
                          Logger.Write(LogLevel.Diagnostics, ex);
                      }
                  });
            }
        }

        #region #Model

        public ShellViewModel Model
        {
            get { return model; }
        }
        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Confirmation is asked only when Cancel is still false after base.OnClosing and
            // ClosingRequiresConfirm is exactly true; a null model or current module means no
            // confirmation is needed.
            if (!e.Cancel && Model?.CurrentModule?.ClosingRequiresConfirm == true)
            {
                // The close is cancelled at once because the dialog does not block; the
                // application is shut down afterwards only if the user confirms.
                e.Cancel = true;

                var header = string.Format(Properties.Resources.Close_ConfirmHeader, GlobalApplicationResources.ApplicationSuiteName);
                var message = string.Format(Properties.Resources.Close_ConfirmQuestion, GlobalApplicationResources.ApplicationSuiteName);
                RadWindow.Confirm(new DialogParameters()
                {
                    Content = message,
                    Header = header,
                    Closed = new EventHandler<WindowClosedEventArgs>((o, ex) =>
                    {
                        if (ex.DialogResult == true)
                        {
                            // On confirmation, ShutdownClean is queued onto the dispatcher from a
                            // worker task, so it runs after this Closed handler has returned.
                            Task.Factory.StartNew(() =>
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Application.Current.ShutdownClean();
                                }));
                            }).DebugWriteExceptions();
                        }
                    })
                });
            }
        }

        private void Model_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds every outlook-bar pane from scratch whenever the view model reports changed
        /// modules, keeping the previous selection if its module is still present.
        /// </summary>
        private void LoadModules()
        {
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(Properties.Resources.StatusMessage_LoadModules));

            bool firstPane = true;
            // Captured before Items.Clear so that the previously selected module can be found
            // again by UUID.
            var selectedPane = this.OutlookBar.SelectedItem as RadOutlookBarItem;
            this.OutlookBar.Items.Clear();

            // Cached instances whose UUID no longer appears in ApplicationModules are removed;
            // ToArray snapshots the keys so the dictionary is not modified while being enumerated.
            foreach (var key in model.ModuleInstances.Keys.Where(mik => !model.ApplicationModules.Any(eo => eo.Module.ObjectUuid == mik)).ToArray())
            {
                model.ModuleInstances.Remove(key);
            }

            foreach (var def in model.ApplicationModules)
            {

                RadOutlookBarItem item = new RadOutlookBarItem();
                item.DataContext = def;
                // Header, enabled state, visibility and icons are bound to the
                // ShellModuleViewModel, so later changes to it update the pane without a reload.
                item.SetBinding(RadOutlookBarItem.HeaderProperty, new Binding("Header"));
                item.SetBinding(RadOutlookBarItem.IsEnabledProperty, new Binding("IsEnabled"));
                item.SetBinding(RadOutlookBarItem.VisibilityProperty, new Binding("IsVisible") { Converter = DaldaVia.UI.Common.Converters.BooleanToVisibilityConverter.Instance });
                item.SetBinding(RadOutlookBarItem.SmallIconProperty, new Binding("SmallIcon"));
                item.SetBinding(RadOutlookBarItem.IconProperty, new Binding("LargeIcon"));

                this.OutlookBar.Items.Add(item);

                if ((def.IsVisible) && (def.IsEnabled))
                {
                    // With no previous selection, the first visible and enabled module is
                    // selected; otherwise the one whose UUID matches. For example, with panes A, B
                    // and C and B previously selected, B is reselected; if B is gone or hidden,
                    // nothing is selected.
                    if (firstPane && selectedPane == null || selectedPane != null && ((ShellModuleViewModel)selectedPane.DataContext).Module.ObjectUuid == def.Module.ObjectUuid)
                    {
                        // Setting SelectedItem raises SelectionChanged, which runs
                        // OutlookBar_SelectedPaneChanged and loads that module.
                        this.OutlookBar.SelectedItem = item;
                        firstPane = false;
                    }
                }
            }
            // An empty status message clears the loading text published at the start.
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(string.Empty));
        }

        /// <summary>
        /// Unloads the module of the previously selected pane, then loads or creates the module for
        /// the new selection and shows its task-area content inside that pane.
        /// </summary>
        private void OutlookBar_SelectedPaneChanged(object sender, EventArgs e)
        {
            var exports = CompositionCatalog.Current.GetExports<ApplicationModule, ApplicationModuleMetadata>();
            #region Deselect last
            if (this.selectedItem != null)
            {
                ShellModuleViewModel selectedModuleEntityObject = (ShellModuleViewModel)selectedItem.DataContext;
                // The previous module is looked up by UUID in ModuleInstances, where the entry may
                // be null if no export was found when it was created.
                ApplicationModule lastModuleInstance = this.model.ModuleInstances[selectedModuleEntityObject.Module.ObjectUuid];

                if (lastModuleInstance != null)
                {
                    lastModuleInstance.Unload();

                    // Detaching TaskAreaContent from its hosting content control frees it to be
                    // placed in a pane again, since a WPF element can only have one logical
                    // parent.
                    if ((lastModuleInstance.TaskAreaContent != null) && (lastModuleInstance.TaskAreaContent.Parent != null))
                    {
                        ((ContentControl)lastModuleInstance.TaskAreaContent.Parent).Content = null;
                    }

                    this.selectedItem = null;
                    this.model.CurrentModule = null;
                }
            }
            #endregion
            #region Select new
            if (this.OutlookBar.SelectedItem != null)
            {
                var newItem = this.OutlookBar.SelectedItem as RadOutlookBarItem;
                ShellModuleViewModel selectedModuleEntityObject = (ShellModuleViewModel)newItem.DataContext;

                // A module is created only the first time its UUID is selected; later selections
                // reuse the cached instance.
                if(!model.ModuleInstances.TryGetValue(selectedModuleEntityObject.Module.ObjectUuid, out var currentModule))
                {
                    // The export whose metadata type name equals the module's TypeName is used; if
                    // none matches, the first export that is not the administration module is
                    // taken, and null is cached when neither exists.
                    currentModule = (exports.FirstOrDefault(m => m.Metadata.Type.ToString() == selectedModuleEntityObject.TypeName)
                        ?? exports.FirstOrDefault(m => m.Metadata.Type.ToString() != "DaldaVia.UI.Modules.Administration.AdministrationModule"))
                        ?.Value;
                    model.ModuleInstances.Add(selectedModuleEntityObject.Module.ObjectUuid, currentModule);
                }

                if (currentModule != null)
                {
                    var selectedModuleSetting = ((RadOutlookBarItem)newItem).DataContext as ShellModuleViewModel;

                    // Disabled or hidden modules are not loaded and do not become CurrentModule,
                    // even though their pane is selected.
                    if ((selectedModuleSetting.IsEnabled) && (selectedModuleSetting.IsVisible))
                    {
                        currentModule.Load(selectedModuleSetting.Module);

                        ((ContentControl)newItem).Content = currentModule.TaskAreaContent;
                        // The header of the selected pane becomes the title of the current module.
                        model.CurrentModuleTitle = selectedModuleSetting.Header;

                        this.selectedItem = newItem;
                        this.model.CurrentModule = currentModule;

                        Application.Current.MainWindow.Focus();
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// These four handlers copy the checked state of the debugging options straight into the
        /// static default debug settings of DataContextScriptHost.
        /// </summary>
        private void Debugging_Enabled_Checked(object sender, RoutedEventArgs e)
        {
            Data.DataContextScriptHost.DefaultDebugSettings.EnableDebugging = true;
        }
        private void Debugging_Enabled_Unchecked(object sender, RoutedEventArgs e)
        {
            Data.DataContextScriptHost.DefaultDebugSettings.EnableDebugging = false;
        }
        private void Debugging_BreakOnStartup_Checked(object sender, RoutedEventArgs e)
        {
            Data.DataContextScriptHost.DefaultDebugSettings.BreakOnStartup = true;
        }
        private void Debugging_BreakOnStartup_Unchecked(object sender, RoutedEventArgs e)
        {
            Data.DataContextScriptHost.DefaultDebugSettings.BreakOnStartup = false;
        }
    }
}
