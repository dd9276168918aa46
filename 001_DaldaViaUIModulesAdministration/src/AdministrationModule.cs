/*
 * Puts the administration module into the shell and takes it out again. The constructor gets the
 * object explorer, administration view and ribbon tab from the composition catalog and gives each
 * model a reference back to this module. Load stores the module entity on the administration view
 * model. On the first Load it selects the connection named by the entity's SYS_DefaultDataContext
 * member. It then activates the content view and ribbon tab and hooks a main window key handler,
 * and Unload undoes this. The key handler moves between panes of the administration view with
 * Ctrl+Tab and Ctrl+PageUp/PageDown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Regions;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.Administration
{
    [ApplicationModuleMetadata(
        InvariantFriendlyName = "Administration",
        Type = typeof(AdministrationModule))]
    public class AdministrationModule : ApplicationModule
    {
        /// <summary>
        /// Set once InitializeModule has run, so the default connection is applied on the first
        /// Load only and later loads keep whatever connection is selected.
        /// </summary>
        private bool initialized;

        public AdministrationModule()
        {
            // Object explorer
            this.ObjectExplorer = CompositionCatalog.Current.GetExportedValue<ObjectExplorerView>();
            this.ObjectExplorer.ViewModel.AdministrationModule = this;

            // Administration
            this.AdministrationView = CompositionCatalog.Current.GetExportedValue<AdministrationView>();
            this.AdministrationView.Model.AdministrationModule = this;

            // Ribbon
            this.AdministrationRibbonTab = CompositionCatalog.Current.GetExportedValue<AdministrationRibbonTabView>();
            this.AdministrationRibbonTab.Model.AdministrationModule = this;

            this.TaskAreaContent = this.ObjectExplorer;
        }

        // Object explorer
        public ObjectExplorerView ObjectExplorer { get; set; }

        // Administration
        public AdministrationView AdministrationView { get; set; }

        // Ribbon
        public AdministrationRibbonTabView AdministrationRibbonTab { get; set; }

        /// <summary>
        /// The connection selected in the object explorer, which editors start on.
        /// </summary>
        public static DataContextConnection DataContextConnection
        {
            // Being static, it reaches the object explorer view model through the composition
            // catalog rather than through the ObjectExplorer property.
            get { return CompositionCatalog.Current.GetExportedValue<ObjectExplorerViewModel>().SelectedDataContextConnection; }
        }

        #region Methods
        public override bool ClosingRequiresConfirm
        {
            // Confirmation is asked whenever at least one pane is open in the administration dock
            // site.
            get { return AdministrationView.DockSite.Panes.Count() > 0; }
        }

        public void InitializeModule()
        {                  
            var defaultDataContextName = (string)this.AdministrationView.Model.Module.GetMember("SYS_DefaultDataContext");

            if (!String.IsNullOrEmpty(defaultDataContextName))
            {
                var dataContext = DataContextConnections.Current.FirstOrDefault(x => x.Name == defaultDataContextName);

                // A name that matches no known connection falls back to the default connection,
                // and the setter runs only when the selection would actually change. An empty or
                // missing name leaves the selection untouched.
                if (ObjectExplorer.ViewModel.SelectedDataContextConnection != (dataContext ?? DataContextConnections.Default))
                {
                    ObjectExplorer.ViewModel.SelectedDataContextConnection = (dataContext ?? DataContextConnections.Default);
                }   
            }

            // Set even when no default name was configured, so the lookup is not repeated on later
            // loads.
            this.initialized = true;
        }

        public override void Load(EntityObject module)
        {
            base.Load(module);

            // Must be assigned before InitializeModule, which reads SYS_DefaultDataContext from
            // this entity.
            this.AdministrationView.Model.Module = module;

            if (!this.initialized)
            {
                this.InitializeModule();    
            }            

            RegionManager.Current.ActivateView("Content", this.AdministrationView);
            RegionManager.Current.ActivateRibbonTab(this.AdministrationRibbonTab, Properties.Resources.AdministrationModule_RibbonTitle);

            // Added on each Load. Unload can remove it with a freshly built delegate because
            // delegates with the same target and method compare equal.
            Application.Current.MainWindow.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
        }

        public override void Unload()
        {
            base.Unload();

            RegionManager.Current.DeactivateView("Content", CompositionCatalog.Current.GetExportedValue<AdministrationView>());
            RegionManager.Current.DeactivateRibbonTab(CompositionCatalog.Current.GetExportedValue<AdministrationRibbonTabView>());

            Application.Current.MainWindow.PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown);
        }
        #endregion

        #region Event Handler

        void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+Tab or Ctrl+PageDown selects the next pane and Ctrl+Shift+Tab or Ctrl+PageUp
            // the previous one, wrapping at both ends. With 3 panes, index 2 goes to 0 going
            // forward, and index 0 goes to 2 going back.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Key == Key.Tab || e.Key == Key.Next || e.Key == Key.Prior)
                {
                    var group = this.AdministrationView.PaneGroup;

                    if (group != null)
                    {
                        int nextSelectedIndex = group.SelectedIndex;

                        // && binds tighter than ||, so PageUp always goes back and PageDown
                        // forward, whether or not Shift is held.
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && e.Key == Key.Tab || e.Key == Key.Prior)
                        {
                            nextSelectedIndex--;

                            if (nextSelectedIndex < 0)
                            {
                                nextSelectedIndex = group.Items.Count - 1;
                            }
                        }
                        else if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && e.Key == Key.Tab || e.Key == Key.Next)
                        {
                            nextSelectedIndex++;

                            if (nextSelectedIndex >= group.Items.Count)
                            {
                                nextSelectedIndex = 0;
                            }
                        }

                        group.SelectedIndex = nextSelectedIndex;

                    }

                    // Marked handled whenever the key combination matches, even with no pane
                    // group, so the keystroke does not go on to the focused control.
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
