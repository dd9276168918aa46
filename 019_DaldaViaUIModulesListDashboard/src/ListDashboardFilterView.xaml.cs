/*
 * Shows the filter list in the task area and starts each filter cycle. The filter NamedList is
 * rebuilt when the template is applied, when the connection changes and on the UpdateModel
 * command, and the previous list is closed first. Once the new list's FilterForm has loaded, and
 * whenever Return is pressed in the view, OnApplyFilter runs. The content view answers it by
 * copying the filter values into its lists.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using Telerik.Windows.Controls;
using DaldaVia.Windows.Controls.ModelEntityControls;

namespace DaldaVia.UI.Modules.ListDashboard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ListDashboardFilterView : ModuleView
    {
        [ImportingConstructor]
        public ListDashboardFilterView(ListDashboardViewModel model)
        {
            ViewModel = model;
            // The resources are added before InitializeComponent, so XAML lookups of these keys
            // find them.
            this.Resources.Add("ViewModel", model);
            this.Resources.Add("DataContextConnections", new DataContextConnections());
            this.DataContext = model;
            this.ViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "SelectedDataContextConnection")
                {
                    LoadFilter();
                }
            };
            this.PreviewKeyDown += (sender, e) =>
            {
                // The preview event sees Return before child controls do, and Handled stops them
                // from processing it as well.
                if (e.Key == Key.Return)
                {
                    ViewModel.OnApplyFilter();
                    e.Handled = true;
                }
            };
            InitializeComponent();
            CommandBinding updateBinding = new CommandBinding(DaldaViaCommands.UpdateModel, (o, e) =>
            {
                LoadFilter();
            },
            (o, e) =>
            {
                e.CanExecute = true;
            });
            CommandBindingHelper.AddCommandBinding(this, updateBinding);
        }

        public ListDashboardViewModel ViewModel { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LoadFilter();
        }

        public void LoadFilter()
        {
            if (ViewModel.FilterList != null)
            {
                // The handler is detached before closing, so the old list no longer triggers
                // LoadForm.
                ViewModel.FilterList.LayoutUpdated -= LoadForm;
                ViewModel.FilterList.OnClosed();
            }
            ViewModel.FilterList = new NamedList()
            {
                DataContextConnection = ViewModel.SelectedDataContextConnection,
                ListName = ViewModel.Configuration.FilterList,
            };
            this.ViewModel.FilterList.LayoutUpdated += LoadForm;
            this.ListContainer.Child = ViewModel.FilterList;
        }

        /// <summary>
        /// LayoutUpdated fires repeatedly. Once the form exists, the handler removes itself, so
        /// FormLoaded gets one subscription per list. Until then, each layout pass simply checks
        /// again.
        /// </summary>
        private void LoadForm(object sender, EventArgs e)
        {
            var form = this.ViewModel.FilterList.ChildrenOfType<FilterForm>().FirstOrDefault();
            if (form != null)
            {
                form.FormLoaded += (sender1, e1) =>
                {
                    ViewModel.OnApplyFilter();
                };
                this.ViewModel.FilterList.LayoutUpdated -= LoadForm;
                return;
            }
        }
    }
}
