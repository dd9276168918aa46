/*
 * Ribbon tab code-behind that binds to the view model passed in by composition and exposes it as
 * Model. The module later replaces DataContext, while Model keeps the imported instance.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.ListDashboard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ListDashboardRibbonTabView : RadRibbonTab
    {
        [ImportingConstructor]
        public ListDashboardRibbonTabView(ListDashboardViewModel model)
        {
            InitializeComponent();
            this.DataContext = model;
            this.Model = model;
        }

        public ListDashboardViewModel Model { get; private set; }
    }
}
