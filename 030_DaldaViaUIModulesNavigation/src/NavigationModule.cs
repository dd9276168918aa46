namespace DaldaVia.UI.Modules.Navigation
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Composition;
    using DaldaVia.UI.Common.Events;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.UI.Common.Regions;
    using DaldaVia.UI.Modules.Navigation.Properties;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Represents the Navigation module.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ApplicationModuleMetadata(InvariantFriendlyName = "Navigation", Type = typeof(NavigationModule), ApplicationModuleConfigurationType = typeof(NavigationModuleConfiguration), ApplicationModuleConfigurationViewType = typeof(NavigationModuleConfigurationView))]
    public class NavigationModule : ApplicationModule
    {
        private NavigationContentView contentView;
        private NavigationView navigationView;
        private NavigationRibbonTabView ribbonTab;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationModule"/> class.
        /// </summary>
        public NavigationModule()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the content view.
        /// </summary>
        /// <value>
        /// The content view.
        /// </value>
        public NavigationContentView ContentView
        {
            get
            {
                return this.contentView;
            }
        }

        /// <summary>
        /// Gets the navigation view.
        /// </summary>
        /// <value>
        /// The navigation view.
        /// </value>
        public NavigationView NavigationView
        {
            get
            {
                return this.navigationView;
            }
        }

        /// <summary>
        /// Gets the ribbon tab.
        /// </summary>
        /// <value>
        /// The ribbon tab.
        /// </value>
        public NavigationRibbonTabView RibbonTab
        {
            get
            {
                return this.ribbonTab;
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Loads this instance.
        /// </summary>
        public override void Load(EntityObject module)
        {
            // Initialize module
            if (this.contentView == null || this.navigationView == null)
            {
                // Views are created only on the first load or when either view is missing, so a
                // reload after Unload reuses the existing views and view models.
                this.InitializeInstance(module);
            }

            // Activate views and ribbons
            RegionManager.Current.ActivateView("Content", this.contentView);
            RegionManager.Current.ActivateRibbonTab(this.RibbonTab, Resources.NavigationModule_RibbonTitle);

            // Register views
            this.TaskAreaContent = this.navigationView;

            // Subscribe to events
            EventAggregator.Instance.GetEvent<OpenApplicationPartTabEvent>().Subscribe(this.OpenApplicationPartTab);
            // Handled on the window's preview pass, so tab cycling runs before the focused control
            // can take Ctrl+Tab itself. Unload removes this handler again.
            Application.Current.MainWindow.PreviewKeyDown += this.MainWindow_PreviewKeyDown;
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public void InitializeInstance(EntityObject module)
        {
            // Create views and ViewModels
            this.navigationView = CompositionCatalog.Current.GetExportedValue<NavigationView>();
            this.navigationView.ViewModel.Module = module;

            this.contentView = CompositionCatalog.Current.GetExportedValue<NavigationContentView>();

            // The navigation and content view models hold references to each other; both must be
            // set before the ribbon model is wired below.
            this.navigationView.ViewModel.ContentViewModel = this.contentView.ContentViewModel;
            this.contentView.ContentViewModel.NavigationViewModel = this.navigationView.ViewModel;

            this.ribbonTab = CompositionCatalog.Current.GetExportedValue<NavigationRibbonTabView>();
            this.ribbonTab.Model.ContentViewModel = this.contentView.ContentViewModel;
            this.ribbonTab.Model.NavigationViewModel = this.navigationView.ViewModel;
            this.NavigationView.ViewModel.RibbonViewModel = this.ribbonTab.Model;
            // Ribbon actions are built from the connection selected at this point, which is before
            // the configured default data context is chosen further down.
            this.ribbonTab.Model.UpdateActions(this.navigationView.ViewModel.SelectedDataContextConnection.DataContext);

            // Subscribe to update events
            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Subscribe(this.ModelUpdated);
            EventAggregator.Instance.GetEvent<DataUpdatedEvent>().Subscribe(this.DataUpdated);
            EventAggregator.Instance.GetEvent<LocalizationUpdatedEvent>().Subscribe(this.LocalizationUpdated);

            // Select default data context
            string defaultDataContextName = (string)module.GetMember("SYS_DefaultDataContext");
            // With no configured name, the navigation view model keeps whatever connection it
            // already selected.
            if (!string.IsNullOrEmpty(defaultDataContextName))
            {
                DataContextConnection dataContextConnection = DataContextConnections.Current.FirstOrDefault(x => x.Name == defaultDataContextName);
                // An unknown connection name falls back to the default connection instead of
                // leaving the selection null.
                this.navigationView.ViewModel.SelectedDataContextConnection = dataContextConnection != null ? dataContextConnection : DataContextConnections.Default;
            }
        }

        /// <summary>
        /// Navigates to the specified navigation object.
        /// </summary>
        /// <param name="navigationObject">The navigation object.</param>
        /// <param name="newTab">if set to <c>true</c> a new tab is being opened instead.</param>
        public void OnNavigate(EntityObject navigationObject, bool newTab)
        {
            this.navigationView.ViewModel.ExecuteNavigationCommand(navigationObject, newTab);
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public override void Unload()
        {
            EventAggregator.Instance.GetEvent<OpenApplicationPartTabEvent>().Unsubscribe(this.OpenApplicationPartTab);
            RegionManager.Current.DeactivateRibbonTab(this.RibbonTab);
            RegionManager.Current.DeactivateView("Content", this.contentView);
            Application.Current.MainWindow.PreviewKeyDown -= this.MainWindow_PreviewKeyDown;
        }

        /// <summary>
        /// Handles updated models.
        /// </summary>
        /// <param name="model">The model.</param>
        public void ModelUpdated(DaldaVia.Data.DataModel.Model model)
        {
            // Update events can be raised off the UI thread, so view model work is marshalled to
            // the dispatcher and waits for it.
            this.Dispatcher.Invoke(() =>
            {
                // Actions are rebuilt against the data context selected in navigation.
                this.RibbonTab.Model.UpdateActions(this.navigationView.ViewModel.SelectedDataContextConnection.DataContext);
                this.navigationView.ViewModel.LoadSections();
            });
        }

        /// <summary>
        /// Handles updated data.
        /// </summary>
        /// <param name="types">The data level to update.</param>
        public void DataUpdated(EntityObjectTypes types)
        {
            // Sections are reloaded when the section or the command flag is set (the navigation
            // tree editor saves both).
            if ((types & (EntityObjectTypes.NavigationSections | EntityObjectTypes.NavigationCommands)) != EntityObjectTypes.None)
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.navigationView.ViewModel.LoadSections();
                });
            }
        }

        /// <summary>
        /// Handle updated localization
        /// </summary>
        /// <param name="null">The event payload.</param>
        public void LocalizationUpdated(object @null)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.navigationView.ViewModel.LoadSections();
            });
        }

        /// <summary>
        /// Handles open application part event.
        /// </summary>
        /// <param name="eventArgs">The open application part event arguments.</param>
        public void OpenApplicationPartTab(OpenApplicationPartTabEventArgs eventArgs)
        {
            // A missing dock position becomes the enum's default value.
            this.contentView.ContentViewModel.OpenTab(eventArgs.Part, eventArgs.DockPosition.GetValueOrDefault(), eventArgs.Target, eventArgs.Title, null);
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Key.Next and Key.Prior are PageDown and PageUp.
                if (e.Key == Key.Tab || e.Key == Key.Next || e.Key == Key.Prior)
                {
                    RadPaneGroup paneGroup = this.contentView.PaneGroup;
                    // Without a pane group the key is still marked handled, so Ctrl+Tab never
                    // reaches other handlers.
                    if (paneGroup != null)
                    {
                        int selectedIndex = paneGroup.SelectedIndex;

                        // Shift+Tab and PageUp step back, wrapping from the first tab to the last.
                        // With 4 tabs, index 0 becomes 3.
                        if (((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && e.Key == Key.Tab) || e.Key == Key.Prior)
                        {
                            selectedIndex--;
                            // With no items, selectedIndex becomes -1 here.
                            if (selectedIndex < 0)
                            {
                                selectedIndex = paneGroup.Items.Count - 1;
                            }
                        }
                        else if (((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && e.Key == Key.Tab) || e.Key == Key.Next)
                        {
                            selectedIndex++;
                            if (selectedIndex >= paneGroup.Items.Count)
                            {
                                selectedIndex = 0;
                            }
                        }

                        paneGroup.SelectedIndex = selectedIndex;
                    }

                    // Marks the key handled for Tab, PageUp and PageDown under Ctrl, so they do
                    // not also move focus or scroll.
                    e.Handled = true;
                }
            }
        }
    }
}
