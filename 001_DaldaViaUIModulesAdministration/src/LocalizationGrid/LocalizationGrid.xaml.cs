/*
 * Code-behind for a tree-style grid that edits localized texts: a view model holds the rows and
 * cultures, and the control mirrors the view model's culture collection into grid columns and
 * per-column filters. A free-text search adds or replaces one filter on each row's search summary.
 * Row editing events turn an inserted row into a generic key, keep generic keys unique, and turn
 * deletions into clearing cultures. The view model is created and wired before
 * InitializeComponent, so its events and DataContext are ready when the XAML grid is built, and
 * the read-only flag flows from the dependency property into the view model.
 */
namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Common;
    using DaldaVia.Common;
    using Common.Commands;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Controls.TreeListView;
    using Telerik.Windows.Data;
    using DaldaVia.Data.Export.Excel;
    using DaldaVia.Windows.Controls.ModelEntityControls;

    /// <summary>
    /// Interaction logic for LocalizationGrid.xaml
    /// </summary>
    public partial class LocalizationGrid
    {
        /// <summary>
        /// Defaults to true, so the grid starts read-only until a host sets it to false; each
        /// change is pushed into the view model by OnIsReadOnlyChanged.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", 
            typeof(bool), 
            typeof(LocalizationGrid), 
            new PropertyMetadata(true, OnIsReadOnlyChanged));

        /// <summary>
        /// The constructor sets this to a command that focuses the search box, so a host can bind a
        /// shortcut to it; a host that assigns its own value replaces that command.
        /// </summary>
        public static readonly DependencyProperty FocusSearchBoxCommandProperty =
            DependencyProperty.Register("FocusSearchBoxCommand", typeof(ICommand), typeof(LocalizationGrid), new PropertyMetadata(null));

        /// <summary>
        /// Created once per control and never replaced; it is the DataContext, the source of
        /// Cultures and GenericKeys, and the target of the read-only flag.
        /// </summary>
        private LocalizationGridViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalizationGrid"/> class.
        /// </summary>
        public LocalizationGrid()
        {
            this.viewModel = new LocalizationGridViewModel();

            // Subscribed before the grid exists; changes to Cultures drive the adding and removing
            // of culture columns and their filters.
            this.viewModel.Cultures.CollectionChanged += this.Cultures_CollectionChanged;
            this.DataContext = this.viewModel;

            // After the view model adds a generic key, this handler expands the generic-key parent
            // and puts the cursor on the selected item at column index 1. Column 0 is Key, so
            // index 1 is the first culture column. It then opens that cell for editing.
            this.viewModel.GenericKeyAdded += delegate 
            {
                this.localizatonGrid.ExpandHierarchyItem(this.viewModel.GenericKeys);

                this.localizatonGrid.CurrentColumn = this.localizatonGrid.Columns[1] as CultureColumn;
                this.localizatonGrid.CurrentItem = this.viewModel.SelectedItem;

                this.localizatonGrid.BeginEdit();
            };

            // The view model's search command applies its SearchTerm to the grid through
            // SetSearchDescriptors.
            this.viewModel.SearchCommand = new DelegateCommand(o =>
            {
                this.SetSearchDescriptors();
            });

            this.InitializeComponent();

            // Double-clicking a row header toggles that row's expansion; double-clicks elsewhere
            // in the row are left to the grid.
            this.localizatonGrid.MouseDoubleClick += (sender, e) =>
                {
                    var source = e.OriginalSource as UIElement;
                    if (GridViewHelper.IsElementOfGridViewRowHeader(source))
                    {
                        var ancestor = source.FindAncestor(typeof(TreeListViewRow)) as TreeListViewRow;
                        if (ancestor != null)
                        {
                            ancestor.IsExpanded = !ancestor.IsExpanded;
                        }
                    }
                };

            // Process delete commands which come from the toolbar or menu
            this.AddCommandBinding(
                new CommandBinding(
                    DaldaViaCommands.DeleteItem,
                    (o, e) => { viewModel.RemoveSelectedKey(); },
                    (o, e) => { e.CanExecute = viewModel.CanRemoveSelectedKey(); }));

            // Quick export is always enabled and writes the application localizer to a workbook.
            this.CommandBindings.Add(
                new CommandBinding(
                    DaldaViaCommands.QuickExport,
                    delegate { this.Export(); },
                    (o, e) => { e.CanExecute = true; }));

            this.FocusSearchBoxCommand = new DelegateCommand(x => this.SearchBox.Focus());
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public LocalizationGridViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(IsReadOnlyProperty);
            }

            set
            {
                this.SetValue(IsReadOnlyProperty, value);
            }
        }        

        public ICommand FocusSearchBoxCommand
        {
            get 
            { 
                return (ICommand)GetValue(FocusSearchBoxCommandProperty); 
            }
            set 
            { 
                SetValue(FocusSearchBoxCommandProperty, value);
            }
        }      

        /// <summary>
        /// The local filtering.
        /// </summary>
        public void SetSearchDescriptors()
        {
            // Notifications are suspended so that removing and re-adding the filter refilters the
            // grid once instead of twice.
            this.localizatonGrid.FilterDescriptors.SuspendNotifications();
            // Only the SearchSummary filter is removed; the per-column filters added for culture
            // columns are kept. ToList copies the matches so the collection is not changed while
            // it is being enumerated.
            foreach (var old in this.localizatonGrid.FilterDescriptors.OfType<FilterDescriptor>().Where(f => f.Member == "SearchSummary").ToList())
            {
                this.localizatonGrid.FilterDescriptors.Remove(old);
            }

            // A null or empty term leaves no search filter, so only the column filters apply.
            // Matching ignores case, so the term "save" keeps a row whose summary contains "Save".
            if (!string.IsNullOrEmpty(this.viewModel.SearchTerm))
            {
                var filter = new FilterDescriptor
                                {
                                    Member = "SearchSummary",
                                    Operator = FilterOperator.Contains,
                                    Value = this.viewModel.SearchTerm,
                                    IsCaseSensitive = false,
                                    MemberType = typeof(string),
                                };

                this.localizatonGrid.FilterDescriptors.Add(filter);
            }

            this.localizatonGrid.FilterDescriptors.ResumeNotifications();
        }

        /// <summary>
        /// Leaves only the Key column, whose read-only state is bound per row through
        /// KeyIsReadOnly. Culture columns are appended after it by the Add branch of
        /// Cultures_CollectionChanged.
        /// </summary>
        public void ResetCultureColumns()
        {
            this.localizatonGrid.Columns.Clear();
            this.localizatonGrid.Columns.Add(new GridViewDataColumn
            {
                DataMemberBinding = new System.Windows.Data.Binding("Key"),
                Header = Properties.Resources.LocalizationGrid_Key,
                IsReadOnlyBinding = new System.Windows.Data.Binding("KeyIsReadOnly"),
                IsSortable = true,
                IsFilterable = true,
                SortMemberPath = "Key"
            });
        }

        public void Export()
        {
            // The workbook bytes come from the application-specific localizer that is passed in,
            // not from the grid's filtered rows.
            var data = LocalizationExporter.ExportToWorkbook(this.ViewModel.ApplicationSpecificLocalizer);
            // A unique temp name gets an .xlsx suffix so the shell opens the file with the
            // spreadsheet application.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            File.WriteAllBytes(file, data);

            // Process.Start on a file path opens it with the shell's registered application; the
            // temp file is not deleted here.
            System.Diagnostics.Process.Start(file);
        }

        /// <summary>
        /// The generic key is unique.
        /// </summary>
        /// <param name="genericKeys">
        /// The generic keys.
        /// </param>
        /// <param name="keyRow">
        /// The key row.
        /// </param>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <returns>
        /// The generic key is unique.
        /// </returns>
        private static bool GenericKeyIsUnique(RowViewModel genericKeys, RowViewModel keyRow, string key)
        {
            // A key counts as unique when no row under genericKeys has it, or when the row found
            // is the one being edited, so saving a row with its own unchanged key passes.
            var item = genericKeys.FindItem(key);

            if (item == null || item == keyRow)
            {
                return true;
            }

            return false;
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as LocalizationGrid;
            if (grid != null)
            {
                // Forwards each new value so the view model's logic sees the same flag as the
                // control.
                grid.ViewModel.IsReadOnly = (bool)e.NewValue;
            }
        }

        private void Cultures_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add appends one column and one column filter per new culture. Remove and Reset drop
            // columns and then any column filter whose column is gone. Other actions, such as
            // Replace or Move, are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        this.localizatonGrid.Columns.AddRange(e.NewItems.Cast<CultureColumn>());
                        foreach (var item in e.NewItems.Cast<CultureColumn>())
                        {
                            var filter = new MemberColumnFilterDescriptor(item);
                            this.localizatonGrid.FilterDescriptors.Add(filter);
                        }

                        break;
                    }

                case NotifyCollectionChangedAction.Remove:
                    {
                        this.localizatonGrid.Columns.RemoveItems(e.OldItems.Cast<CultureColumn>());
                        // Filters are matched against the current columns, so the columns must be
                        // removed first for their filters to count as stale.
                        this.RemoveStaleColumnFilters();
                        break;
                    }

                case NotifyCollectionChangedAction.Reset:
                    // Reset rebuilds only the Key column; cultures still in the collection are not
                    // added back here.
                    this.ResetCultureColumns();
                    this.RemoveStaleColumnFilters();
                    break;
            }
        }

        private void RemoveStaleColumnFilters()
        {
            // ToList takes a snapshot of the stale filters before they are removed from the live
            // collection.
            foreach (var filter in this.localizatonGrid.FilterDescriptors
                .OfType<MemberColumnFilterDescriptor>().Where(f => !this.localizatonGrid.Columns.Contains(f.Column))
                .ToList())
            {
                this.localizatonGrid.FilterDescriptors.Remove(filter);
            }
        }

        private void LocalizatonGrid_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
        {
            // A cancelled edit changes nothing.
            if (e.EditAction == GridViewEditAction.Cancel)
            {
                return;
            }

            // An inserted row is a temporary entry in DisplayRoot. It is removed from there and
            // replaced by a generic key created from its key, with each of its culture texts
            // copied across.
            if (e.EditOperationType == GridViewEditOperationType.Insert)
            {
                var newRowVM = e.NewData as RowViewModel;

                this.ViewModel.DisplayRoot.Remove(newRowVM);
                var genericKey = this.ViewModel.CreateGenericKey(newRowVM.Key);

                foreach (var culture in newRowVM.UserLocalizer.Cultures)
                {
                    genericKey.SetTextForCulture(culture, newRowVM.GetTextForCulture(culture));
                }

                // The new key is inserted in key order rather than appended, then marked dirty so
                // it is picked up as a change. Handled stops further processing of the event.
                this.ViewModel.GenericKeys.Items.AddSortedByKey(genericKey);

                genericKey.MarkAsDirty();

                e.Handled = true;
            }
        }

        private void LocalizatonGrid_RowValidating(object sender, GridViewRowValidatingEventArgs e)
        {
            // Only generic-key rows are checked here, against the rows under GenericKeys.
            var keyRow = ((FrameworkElement)e.Row).DataContext as RowViewModel;

            if (keyRow.RowType == RowType.GenericKey && !GenericKeyIsUnique(this.ViewModel.GenericKeys, keyRow, keyRow.Key))
            {
                e.ValidationResults.Add(new GridViewCellValidationResult { PropertyName = "Key", ErrorMessage = "Row Key must be unique" });
                e.IsValid = false;
            }
        }

        private void LocalizatonGrid_CellValidating(object sender, Telerik.Windows.Controls.GridViewCellValidatingEventArgs e)
        {
            // Runs only for the column whose header equals "Key". It checks the proposed value
            // before it is committed, while RowValidating checks the row's current key.
            if (e.Cell.Column.Header.Equals("Key"))
            {
                var keyRow = ((FrameworkElement)e.Row).DataContext as RowViewModel;

                if (!GenericKeyIsUnique(this.ViewModel.GenericKeys, keyRow, e.NewValue as string))
                {
                    e.ErrorMessage = "Row Key must be unique";
                    e.IsValid = false;
                }
            }
        }

        private void LocalizatonGrid_Deleting(object sender, GridViewDeletingEventArgs e)
        {
            // The grid's own removal is cancelled, and the deletion is applied to the row view
            // models instead.
            e.Cancel = true;

            // Collection marker rows are skipped. Each other row has its cultures deleted and is
            // marked dirty. A generic key whose AppLocalizer is then empty is also removed from
            // GenericKeys, while other rows remain in place with their texts cleared.
            foreach (var item in e.Items.Cast<RowViewModel>().Where(x => x.RowType != RowType.CollectionMarker))
            {
                item.DeleteCultures();
                item.MarkAsDirty();

                if (item.RowType == RowType.GenericKey && item.AppLocalizer.IsEmpty())
                {
                    this.ViewModel.GenericKeys.Items.Remove(item);
                }
            }
        }
    }
}
