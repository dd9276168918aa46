/*
 * Wires up the dashboard's views when the shell loads the module. The first Load composes the
 * filter view, content view and ribbon tab, and shares the filter view's model with the other two.
 * It gives that model the deserialized configuration and selects the default connection; later
 * loads reuse these instances. Each Load shows the content view and ribbon tab and puts the filter
 * view into the task area. Unload removes the region activations and clears IsActive.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Regions;

namespace DaldaVia.UI.Modules.ListDashboard
{
    [ApplicationModuleMetadata(
         InvariantFriendlyName = "List Dashboard",
         Type = typeof(ListDashboardModule),
         ApplicationModuleConfigurationType = typeof(ListDashboardConfiguration),
         ApplicationModuleConfigurationViewType = typeof(ListDashboardConfigurationView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ListDashboardModule : ApplicationModule
    {
        // --- fields ---
        private ListDashboardContentView contentView;
        private ListDashboardFilterView filterView;
        private ListDashboardRibbonTabView ribbonTab;

        // --- constructors ---
        public ListDashboardModule()
            : base()
        {
        }

        // --- properties ---
        public bool IsActive { get; private set; }

        public ListDashboardContentView ContentView
        {
            get { return this.contentView; }
        }

        public ListDashboardFilterView FilterView
        {
            get { return this.filterView; }
        }

        public ListDashboardRibbonTabView RibbonTab
        {
            get { return this.ribbonTab; }
        }

        // --- methods ---
        public override void Load(EntityObject module)
        {
            base.Load(module);
            this.IsActive = true;
            // Views are composed only when missing, so a reload keeps the same instances and their
            // state.
            if (this.contentView == null || this.filterView == null)
            {
                InitializeInstance(module);
            }
            RegionManager.Current.ActivateView("Content", this.contentView);
            RegionManager.Current.ActivateRibbonTab(this.RibbonTab, DaldaVia.UI.Modules.ListDashboard.Properties.Resources.ListDashboardModule_RibbonTitle);
            this.TaskAreaContent = this.filterView;
        }

        public void InitializeInstance(EntityObject module)
        {
            this.filterView = CompositionCatalog.Current.GetExportedValue<ListDashboardFilterView>();
            this.contentView = CompositionCatalog.Current.GetExportedValue<ListDashboardContentView>();
            // The ContentViewModel setter subscribes to this model, so the panes follow filter and
            // connection changes made in the filter view.
            this.contentView.ContentViewModel = this.filterView.ViewModel;
            contentView.module = this;
            // The result is cast with "as", so a deserialized object of another type leaves the
            // configuration null.
            var configuration = ConfigurationViewModel.DeserializeUIModuleConfiguration(module, typeof(ListDashboardConfiguration)) as ListDashboardConfiguration;
            this.filterView.ViewModel.Configuration = configuration;
            this.ribbonTab = CompositionCatalog.Current.GetExportedValue<ListDashboardRibbonTabView>();
            // The ribbon acts on the filter view's model (its own import is another instance).
            this.ribbonTab.DataContext = this.filterView.ViewModel;
            // Example: a name that matches no connection falls back to
            // DataContextConnections.Default. A null or empty name leaves the selection untouched.
            string defaultDataContextName = (string)module.GetMember("SYS_DefaultDataContext");
            if (!string.IsNullOrEmpty(defaultDataContextName))
            {
                DataContextConnection defaultDataContextConnection = DataContextConnections.Current.FirstOrDefault(x => x.Name == defaultDataContextName);
                this.filterView.ViewModel.SelectedDataContextConnection = defaultDataContextConnection ?? DataContextConnections.Default;
            }
        }

        /// <summary>
        /// Region deactivation reverses Load; the views stay composed for the next Load.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            this.IsActive = false;
            RegionManager.Current.DeactivateRibbonTab(this.RibbonTab);
            RegionManager.Current.DeactivateView("Content", this.contentView);
        }
    }
}
