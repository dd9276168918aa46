/*
 * Builds the main window from a shared view model: it wires the model's commands, keeps the side
 * bar's width and collapsed state in step with the stored settings, and swaps one module's content
 * at a time into the side bar. The constructor's order matters: theme first, then command bindings
 * and close/activate handlers, then InitializeComponent, and finally the model events, which are
 * hooked before model.Initialize so that a ModulesUpdated raised during initialization already
 * rebuilds the bar. LoadModules rebuilds the bar items from model.ApplicationModules and prunes
 * model.ModuleInstances. Each selection change then unloads the previous module and loads the new
 * one, using selectedItem and model.CurrentModule as the shared record of what is loaded.
 * OnClosing cancels the close and asks first when the current module requires confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Converters;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Help;
using DaldaVia.UI.Common.Interfaces;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Regions;
using DaldaVia.UI.Modules.Timesheet.Events;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.UI.Shell.Properties;
using DaldaVia.Windows.Controls.Events.DefaultHandler;

namespace DaldaVia.UI.Shell
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ShellView : RadRibbonWindow
    {
        /// <summary>
        /// Shared with the bindings through DataContext and holding the module cache that
        /// LoadModules and the selection handler both read and write.
        /// </summary>
        private readonly ShellViewModel model;
        /// <summary>
        /// The side bar item whose module is currently loaded; the selection handler unloads that
        /// module on the next change, and it is null while nothing is loaded.
        /// </summary>
        private RadOutlookBarItem selectedItem;
        /// <summary>
        /// Width saved at the last collapse by double-click, used to restore the column; it is 0
        /// until the first collapse.
        /// </summary>
        private double outlookBarWidth = 0;
        /// <summary>
        /// Window state saved when an autorun close is turned into a minimize; its default is
        /// WindowState.Normal, the first enum value.
        /// </summary>
        private WindowState lastWindowState;

        /// <summary>
        /// A static constructor runs before the first instance is built, so the Windows theme is
        /// already off when the window is created.
        /// </summary>
        static ShellView()
        {
            RadRibbonWindow.IsWindowsThemeEnabled = false;
        }

        [ImportingConstructor]
        public ShellView(ShellViewModel model)
        {
            // Set before InitializeComponent so that the controls created from XAML pick up this
            // theme.
            StyleManager.ApplicationTheme = new Windows8Theme();
            Windows8Palette.Palette.Freeze();

            // Bindings on the window handle these commands when they are raised from any element
            // inside it.
            this.CommandBindings.Add(model.ShowOptionsDialogCommandBinding);
            this.CommandBindings.Add(model.GetNewestVersion);
            this.CommandBindings.Add(model.Exit);
            this.CommandBindings.Add(model.ShowSyncDialog);
            this.CommandBindings.Add(model.Sync);
            this.CommandBindings.Add(model.CheckBlobs);
            this.CommandBindings.Add(model.DoCleansingCommandBinding);
            this.CommandBindings.Add(model.FindUnreferencedBlobs);
            this.CommandBindings.Add(model.InstallFeatures);
            this.CommandBindings.Add(model.UninstallFeatures);
            this.CommandBindings.Add(DefaultOpenApplicationPartHandler.OpenApplicationPartBinding);

            // Under autorun, a close request only minimizes the window and remembers the state it
            // had before.
            this.Closing += (sender, e) =>
            {
                if (MagicKeyHelper.GetAutorunState(IdentifierHelper.DaldaViaUIKey))
                {
                    e.Cancel = true;
                    this.lastWindowState = WindowState;
                    WindowState = WindowState.Minimized;
                }
            };

            // Undoes the autorun minimize when the window is activated again.
            this.Activated += (sender, e) =>
            {
                if ((MagicKeyHelper.GetAutorunState(IdentifierHelper.DaldaViaUIKey) && (WindowState == WindowState.Minimized)))
                {
                    WindowState = this.lastWindowState;
                }
            };

            // Must run before any named element from the XAML (OutlookBar, RibbonView, the column,
            // the splitter, the border) is used below.
            InitializeComponent();

            this.DataContext = model;
            this.model = model;

            // Hooked before model.Initialize so that events raised during initialization are not
            // missed.
            this.model.Initialized += this.Model_Initialized;

            this.OutlookBar.SelectionChanged += this.OutlookBar_SelectedPaneChanged;

            // Puts the shared status bar view into the "StatusBar" region.
            RegionManager.Current.ActivateView("StatusBar", CompositionCatalog.Current.GetExportedValue<ShellStatusBarView>());


            this.model.ModulesUpdated += (o, e) =>
                {
                    this.LoadModules();
                };

            // May raise ModulesUpdated, which fills the side bar through LoadModules.
            this.model.Initialize();

            this.RibbonView.HelpRequested += (o, e) => HelpProvider.OnHelpExecuted(o);

            // Restores the side bar width stored in the application settings.
            this.OutlookBarColumn.Width = new GridLength(DaldaViaApplication.Current.ApplicationSettings.OutlookBarWidth);

            // A double-click on the splitter toggles the side bar between its saved width and
            // MinWidth, then stores the new width.
            this.OutlookBarGridSplitter.MouseDoubleClick += (sender, e) =>
            {
                if (this.OutlookBar.IsMinimized)
                {
                    this.OutlookBar.IsMinimized = false;

                    this.OutlookBarColumn.Width = new GridLength(this.outlookBarWidth);
                }
                else
                {
                    // The width is captured before collapsing; otherwise an expand could not
                    // return to it.
                    this.outlookBarWidth = this.OutlookBarColumn.ActualWidth;

                    this.OutlookBar.IsMinimized = true;

                    this.OutlookBarColumn.Width = new GridLength(this.OutlookBarColumn.MinWidth);
                }

                DaldaViaApplication.Current.ApplicationSettings.OutlookBarWidth = this.OutlookBarColumn.ActualWidth;
            };

            // Flips IsMinimized only when the border's width crosses 50 pixels. For example, 120
            // to 40 minimizes, 40 to 30 changes nothing, and 30 to 80 expands. Every resize also
            // stores the column width.
            this.OutlookBarBorder.SizeChanged += (sender, e) =>
            {
                if (e.NewSize.Width <= 50.0)
                {
                    if (e.PreviousSize.Width > 50.0)
                    {
                        if (!this.OutlookBar.IsMinimized)
                        {
                            this.outlookBarWidth = e.PreviousSize.Width;
                        }

                        this.OutlookBar.IsMinimized = true;
                    }
                }
                else if (e.NewSize.Width > 50.0)
                {
                    if (e.PreviousSize.Width <= 50.0)
                    {
                        this.OutlookBar.IsMinimized = false;
                    }
                }

                DaldaViaApplication.Current.ApplicationSettings.OutlookBarWidth = this.OutlookBarColumn.ActualWidth;
            };

            // Preview events tunnel from the window downwards, so input is seen even when a child
            // control handles it.
            var mouseDown = Observable
                .FromEventPattern<MouseButtonEventArgs>(this, "PreviewMouseDown")
                .Select(_ => true);

            var touchDown = Observable
                .FromEventPattern<TouchEventArgs>(this, "PreviewTouchDown")
                .Select(_ => true);

            var stylusDown = Observable
                .FromEventPattern<StylusDownEventArgs>(this, "PreviewStylusDown")
                .Select(_ => true);

            var keyDown = Observable
                .FromEventPattern<KeyEventArgs>(this, "PreviewKeyDown")
                .Select(_ => true);

            // Any mouse, touch, stylus or key press counts as user activity.
            var userInteracted = Observable.Merge(mouseDown, touchDown, stylusDown, keyDown);

            // Sample passes at most one value per 15 seconds, and only for windows in which some
            // input happened. For example, constant typing for a minute gives about four calls,
            // and an idle window gives none.
            if (ShellViewModel.HandleSyncDeferral)
            {
                userInteracted
                    .Sample(TimeSpan.FromSeconds(15))
                    .Subscribe(_ =>
                    {
                        // Rx runs the sample callback on a scheduler thread, not the UI thread.
                        // Every failure is caught and logged here, so a missing tracker pipe never
                        // ends the subscription.
                        try
                        {
                            DaldaViaApplication.Current.LastUserInteraction = DateTime.Now;
                            // A new named-pipe channel is opened for each sample, asked to defer
                            // syncing, and then closed, so no connection stays open between
                            // samples.
                            using (ChannelFactory<ISignalTrackerProcess> factory = new ChannelFactory<ISignalTrackerProcess>(new NetNamedPipeBinding(), new EndpointAddress(IdentifierHelper.CreatePipeName("SignalTracker.UI.ISignalTrackerProcess", true))))
                            {
                                ISignalTrackerProcess proxy = factory.CreateChannel();
                                proxy.DeferSync(null);
                                Logger.Write(LogLevel.Warning, "Triggered DeferSync");
                                try
                                {
                                    factory.Close();
                                }
                                finally
                                {
                                    ((IClientChannel)proxy).Close();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Write(LogLevel.Warning, e);
                        }
                    });
            }
        }

        public ShellViewModel Model
        {
            get
            {
                return this.model;
            }
        }

        /// <summary>
        /// base.OnClosing raises the Closing event, so the autorun handler has already run when the
        /// confirmation check below starts.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel && Model.CurrentModule != null && Model.CurrentModule.ClosingRequiresConfirm)
            {
                // The close is always cancelled here because RadWindow.Confirm returns before the
                // user answers. Shutdown happens later, only from the dialog's Closed callback.
                e.Cancel = true;
                string header = string.Format(Properties.Resources.Close_ConfirmHeader, GlobalApplicationResources.ApplicationSuiteName);
                string message = string.Format(Properties.Resources.Close_ConfirmQuestion, GlobalApplicationResources.ApplicationSuiteName);
                RadWindow.Confirm(new DialogParameters
                {
                    Content = message,
                    Header = header,
                    Closed = (o, ex) =>
                       {
                           // A null or false DialogResult, meaning the dialog was dismissed or
                           // refused, leaves the window open.
                           if (ex.DialogResult.HasValue && ex.DialogResult.Value)
                           {
                               // The shutdown is queued back onto the dispatcher so that it runs
                               // after the dialog's Closed callback has returned.
                               Task.Factory
                                   .StartNew(() =>
                                   {
                                       Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                       {
                                           Application.Current.ShutdownClean(0);
                                       }));
                                   })
                                   .DebugWriteExceptions();
                           }
                       }
                });
            }
        }

        private void Model_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds every side bar item and keeps the previous selection by module ObjectUuid where
        /// it still exists.
        /// </summary>
        private void LoadModules()
        {
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(Properties.Resources.StatusMessage_LoadModules, StatusMessageType.Unspecified));

            // store the selected item since clearing the items will lose the selection
            RadOutlookBarItem previouslySelectedRadOutlookBarItem = this.OutlookBar.SelectedItem as RadOutlookBarItem;

            // clear all items in the very outlook bar
            this.OutlookBar.Items.Clear();

            // Drops cached module instances whose ObjectUuid no longer appears in
            // ApplicationModules. ToArray copies the keys first, because removing entries while
            // enumerating the dictionary's keys would throw.
            foreach (Guid key in this.model.ModuleInstances.Keys.Where(mik => !this.model.ApplicationModules.Any(eo => eo.Module.ObjectUuid == mik)).ToArray())
            {
                this.model.ModuleInstances.Remove(key);
            }

            // add now all the outlook bar items from the currently set into the WPF control
            ShellModuleViewModel firstModule = ShellModuleViewModel.SelectFirst(this.model.ApplicationModules, ShellViewModel.ModuleToLoad);
            foreach (ShellModuleViewModel entityObject in this.model.ApplicationModules)
            {
                RadOutlookBarItem outlookItem = new RadOutlookBarItem();
                outlookItem.DataContext = entityObject;
                BindingOperations.SetBinding(outlookItem, RadOutlookBarItem.HeaderProperty, new Binding("Header"));
                BindingOperations.SetBinding(outlookItem, RadOutlookBarItem.IsEnabledProperty, new Binding("IsEnabled"));
                BindingOperations.SetBinding(outlookItem, RadOutlookBarItem.VisibilityProperty, new Binding("IsVisible") { Converter = DaldaVia.UI.Common.Converters.BooleanToVisibilityConverter.Instance });
                BindingOperations.SetBinding(outlookItem, RadOutlookBarItem.SmallIconProperty, new Binding("SmallIcon"));
                BindingOperations.SetBinding(outlookItem, RadOutlookBarItem.IconProperty, new Binding("LargeIcon"));

                this.OutlookBar.Items.Add(outlookItem);
                // Hidden or disabled modules are never selected. For example, with modules A
                // (hidden), B and C and no earlier selection, B is selected, or C when the command
                // line named C; if C was selected before, C is selected again. If the earlier
                // module is gone or disabled, nothing is selected.
                if (entityObject.IsVisible && entityObject.IsEnabled)
                {
                    if ((entityObject == firstModule && previouslySelectedRadOutlookBarItem is null)
                        || ((previouslySelectedRadOutlookBarItem != null) && ((ShellModuleViewModel)previouslySelectedRadOutlookBarItem.DataContext).Module.ObjectUuid
                            == entityObject.Module.ObjectUuid))
                    {
                        this.OutlookBar.SelectedItem = outlookItem;
                    }
                }
            }

            // An empty message clears the loading text from the status bar.
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(string.Empty, StatusMessageType.Unspecified));
        }

        /// <summary>
        /// Unloads the module shown so far, then loads the module of the new selection, creating
        /// and caching its instance on first use.
        /// </summary>
        private void OutlookBar_SelectedPaneChanged(object sender, EventArgs e)
        {
            IEnumerable<Lazy<ApplicationModule, ApplicationModuleMetadata>> moduleTypes = CompositionCatalog.Current.GetExports<ApplicationModule, ApplicationModuleMetadata>();

            // remove the selected item for unloading
            if (this.selectedItem != null)
            {
                ShellModuleViewModel entityObject = (ShellModuleViewModel)this.selectedItem.DataContext;
                // The indexer requires that the previously loaded item's ObjectUuid is still a key
                // in ModuleInstances.
                ApplicationModule module = this.model.ModuleInstances[entityObject.Module.ObjectUuid];
                if (module != null)
                {
                    module.Unload();

                    // Detaches the module's content from the item that hosted it; a WPF element
                    // can have only one parent, so it could not otherwise be shown again later.
                    if (module.TaskAreaContent != null && module.TaskAreaContent.Parent != null)
                    {
                        ((ContentControl)module.TaskAreaContent.Parent).Content = null;
                    }

                    this.selectedItem = null;
                    this.model.CurrentModule = null;
                }
            }

            // sets the newly selected item
            if (this.OutlookBar.SelectedItem != null)
            {
                RadOutlookBarItem selectedRadOutlookBarItem = this.OutlookBar.SelectedItem as RadOutlookBarItem;
                ShellModuleViewModel selectedModuleEntityObject = (ShellModuleViewModel)selectedRadOutlookBarItem.DataContext;
                // A cached instance, even a null one, is reused. Creation happens only once per
                // ObjectUuid.
                if (!this.model.ModuleInstances.TryGetValue(selectedModuleEntityObject.Module.ObjectUuid, out var applicationModule))
                {
                    // Prefers the export whose metadata type name equals TypeName, otherwise the
                    // first export that is not the administration module. Value creates the
                    // export, and the result is null only when neither lookup finds one.
                    applicationModule =
                        (moduleTypes.FirstOrDefault(m => m.Metadata.Type.ToString() == selectedModuleEntityObject.TypeName)
                        ?? moduleTypes.FirstOrDefault(m => m.Metadata.Type.ToString() != "DaldaVia.UI.Modules.Administration.AdministrationModule"))
                            ?.Value;

                    this.model.ModuleInstances.Add(selectedModuleEntityObject.Module.ObjectUuid, applicationModule);
                }

                if (applicationModule != null)
                {
                    ShellModuleViewModel entityObject = selectedRadOutlookBarItem.DataContext as ShellModuleViewModel;
                    // A module on a disabled or hidden item is not loaded, and selectedItem stays
                    // null.
                    if (entityObject.IsEnabled && entityObject.IsVisible)
                    {
                        // Load must run before TaskAreaContent is read, since the item shows that
                        // content.
                        applicationModule.Load(entityObject.Module);

                        selectedRadOutlookBarItem.Content = applicationModule.TaskAreaContent;

                        this.model.CurrentModuleTitle = entityObject.Header;
                        this.selectedItem = selectedRadOutlookBarItem;
                        this.model.CurrentModule = applicationModule;

                        Application.Current.MainWindow.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// The ribbon's debugging toggles only set flags on
        /// DataContextScriptHost.DefaultDebugSettings; each checked and unchecked pair writes true
        /// and false.
        /// </summary>
        private void Debugging_Enabled_Checked(object sender, RoutedEventArgs e)
        {
            DaldaVia.Data.DataContextScriptHost.DefaultDebugSettings.EnableDebugging = true;
        }

        private void Debugging_Enabled_Unchecked(object sender, RoutedEventArgs e)
        {
            DaldaVia.Data.DataContextScriptHost.DefaultDebugSettings.EnableDebugging = false;
        }

        private void Debugging_BreakOnStartup_Checked(object sender, RoutedEventArgs e)
        {
            DaldaVia.Data.DataContextScriptHost.DefaultDebugSettings.BreakOnStartup = true;
        }

        private void Debugging_BreakOnStartup_Unchecked(object sender, RoutedEventArgs e)
        {
            DaldaVia.Data.DataContextScriptHost.DefaultDebugSettings.BreakOnStartup = false;
        }
    }
}
