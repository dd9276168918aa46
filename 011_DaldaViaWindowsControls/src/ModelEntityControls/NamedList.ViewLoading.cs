/*
 * Loads the list's data and rebuilds whichever result view is selected. Execute is the entry point
 * and picks one of three paths: re-parse a changed list configuration, run a script-backed list
 * asynchronously, or reload from the query statement or the views. ReloadAllViews and ReloadView
 * check permission and show the selected view in the container. For a grid view, ReloadDefaultView
 * builds a new RadGridView and restores the sort, grouping, selection and scroll position kept in
 * shared fields; for a report view, ReloadReportingServiceView hands the current grid items to a
 * PDF viewer. Every path raises the busy count with AddJob and lowers it with RemoveJob.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Scripting;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Converters;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
using ListView = DaldaVia.Windows.Controls.ModelEntityControls.ResultViews.ListView;
using System.Reactive.Linq;
using ExpressionConverter = DaldaVia.UI.Common.Converters.ExpressionConverter;
using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Represents a control which displays a list of a certain <see cref="EntityObject"/> which is automatically loaded.
    /// </summary>
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        #region Private Methods

        /// <summary>
        /// Runs a (re)load of the list; showAll is passed on to ReloadData. When
        /// changedEntityObject is given, the script path reselects that object once its results
        /// arrive. Errors are logged and kept in ExecutionError instead of being thrown.
        /// </summary>
        private void Execute(bool showAll, EntityObject changedEntityObject = null)
        {
            // A load already in progress is not interrupted or queued; the call is simply dropped.
            if (IsBusy)
            {
                return;
            }

            // A pending configuration change still goes ahead with an invalid filter, because the
            // configuration path below does not use the filter form.
            if (filterForm != null && filterForm.HasFilter && !filterForm.IsFilterValid && !listConfigurationHasChanged)
            {
                return; // Invalid filter
            }

            // The job keeps IsBusy true for the whole synchronous part, and DoEvents lets the UI
            // show that busy state before the work starts.
            AddJob();
            DoEvents();

            try
            {
                ExecutionError = string.Empty;

                // A non-empty Error also forces the list to be rebuilt from its configuration, so
                // a failed earlier parse is tried again on the next call.
                if (listConfigurationHasChanged || !string.IsNullOrEmpty(Error))
                {
                    if (ListConfiguration != null)
                    {
                        listConfigurationHasChanged = false;
                        // The configuration text is encoded and parsed as XAML into a new List
                        // object, which replaces the current one entirely.
                        List = (List)System.Windows.Markup.XamlReader.Parse(EncodeListConfiguration(ListConfiguration));
                        // Group state saved for the old list would not match the new columns, so
                        // it is cleared and grouping is taken from the new definition.
                        groupColumnState.Clear();
                        groupState.Clear();

                        LoadGroupDescriptorsFromDefinition();
                        ReloadData(showAll);
                        listConfigurationHasChanged = false;
                        // The early return still runs the finally block, so the job added above is
                        // removed.
                        return;
                    }
                }

                // Script-backed lists are loaded asynchronously; the outer finally removes its job
                // before the results arrive, so each async branch adds its own job to keep the
                // control busy until completion.
                if (List != null && !string.IsNullOrEmpty(List.ScriptSource))
                {
                    // Observable.Start moves the start off the calling code, and
                    // Dispatcher.BeginInvoke brings the actual work back onto the UI thread,
                    // because filterForm and the grid state are UI objects.
                    Observable.Start(() =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                List<QueryParameter> parameters = null;
                                string query = null;
                                var cbp = new ConditionBuilderParams()
                                {
                                    FilterFormParameters = filterForm == null ? null : filterForm.QueryParameters.ToList(),
                                    ExternalParameters = ExternalParameters,
                                    HiddenConditions = HiddenConditions,
                                    Condition = Condition,
                                    FilterCondition = filterForm == null ? null : filterForm.FilterCondition

                                };
                                // Merges the filter form values, external parameters, hidden
                                // conditions and the list condition into one query parameter list;
                                // the query text itself is not used on this path.
                                ConditionBuilder.CollectQueryAndParameters(null, null, cbp, out query, out parameters);
                                // The parameters used for this load are kept as a copy for later
                                // use elsewhere in the control.
                                lastQueryParameters = parameters.ToList();
                                List<EntityObject> eos = new List<EntityObject>();
                                // Without a list name, the list's own script is run directly and
                                // its getItems function supplies the items.
                                if (string.IsNullOrEmpty(ListName))
                                {
                                    AddJob();
                                    var ei = new ExecutionInfo()
                                    {
                                        Script = List.ScriptSource,
                                        ModelElementPath = Path.Combine("List", ListName ?? "null")
                                    };
                                    // The model element path falls back to "List/null" when
                                    // ListName is null, so script tracing still gets a path; the
                                    // result arrives on the dispatcher and replaces Items in one
                                    // assignment.
                                    DataContextConnection.FullDataContext.GetFunctionScriptResultWithoutAdminPermissionsAsync<IEnumerable<EntityObject>>(ei, "getItems", parameters, Condition).ObserveOnDispatcher().Subscribe(t =>
                                     {
                                         Items = t;
                                     }, ex =>
                                     {
                                         // On failure the error text is stored and the job is
                                         // released, because the completion callback does not run
                                         // after an error.
                                         ExecutionError = ex.ToString();
                                         RemoveJob();
                                     }, () => { RemoveJob(); });
                                }
                                else
                                {
                                    // Named lists are fetched from the server by name, and entity
                                    // objects arrive one at a time into eos.
                                    AddJob();
                                    var request = new ScriptListRequest()
                                    {
                                        ListName = ListName,
                                        QueryParameters = parameters,
                                        Condition = Condition
                                    };

                                    // Items are not set until completion, so the grid never shows
                                    // a partly loaded list.
                                    DataContextConnection.DataContext.GetScriptListResultAsync(request).ObserveOnDispatcher().Subscribe(t =>
                                    {
                                        eos.Add(t);
                                    }, ex =>
                                    {
                                        ExecutionError = ex.ToString();
                                        RemoveJob();
                                    }, () =>
                                    {
                                        // Grid state is saved before Items changes, so the grid
                                        // that the new items replace can still be restored from
                                        // it.
                                        SaveGridState();
                                        // Read before Items is set: when no grid exists yet, the
                                        // grid built during the assignment has its initial state
                                        // saved as well.
                                        var reset = listDataGrid == null;
                                        if (changedEntityObject != null)
                                        {
                                            // After an object has been edited, only that object
                                            // stays selected, found again by its ObjectUuid among
                                            // the new items.
                                            selectedItems.Clear();
                                            selectedItems.Add(changedEntityObject.ObjectUuid);
                                        }
                                        Items = eos;
                                        if (reset)
                                        {
                                            SaveGridState();
                                        }
                                        // Selection, grouping, group expansion and scroll position
                                        // are restored in this order, so groups exist before they
                                        // are expanded and rows exist before scrolling.
                                        SetSelectedItems();
                                        LoadGroupDescriptorsFromSavedState();
                                        ExpandGroupsAccordingToGroupState();
                                        ScrollToSavedScrollPosition();
                                        RemoveJob();
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Write(LogLevel.Error, ex);
                                ExecutionError = ex.ToString();
                            }
                        }));

                    }).Subscribe(next =>
                    {

                    }, ex =>
                    {
                        Logger.Write(LogLevel.Error, ex);
                        ExecutionError = ex.ToString();
                    }, () =>
                    {
                    });
                }
                else
                {
                    // Without a query statement the views are reloaded from the items already
                    // present; with one, ReloadData runs the query.
                    if (AstStatement == null)
                    {
                        ReloadAllViews();
                    }
                    else
                    {
                        ReloadData(showAll);
                    }
                }

                // Reached only on the script and query paths; the configuration path returned
                // earlier.
                listConfigurationHasChanged = false;
            }
            catch (Exception exc)
            {
                Logger.Write(LogLevel.Error, exc);
                ExecutionError = exc.ToString();
            }
            finally
            {
                RemoveJob();
            }

        }

        /// <summary>
        /// Empties every result view, then either shows a no-permission message or reloads the
        /// selected view. Any exception is stored and also shown in an error dialog.
        /// </summary>
        private void ReloadAllViews()
        {
            AddJob();

            try
            {
                if (listContainer != null)
                {
                    // Clearing all views drops grids and report viewers built earlier, so views
                    // that are not selected do not keep stale content.
                    ResultViews.ToList().ForEach(v => v.Content = null);

                    // A permission check is made only for named lists on a connection; unnamed
                    // lists always go on to ReloadView.
                    if (!string.IsNullOrEmpty(ListName) && DataContextConnection != null && !HasPermission(DataContextConnection.DataContext, ListName))
                    {
                        // The count is reset so the UI does not show the number of rows from a
                        // list the user may not see.
                        Count = 0;
                        listContainer.Content = new TextBlock() { Text = Properties.Resources.NamedList_NoPermission, Margin = new Thickness(0, 10, 0, 10) };
                        listContainer.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        ReloadView();
                    }
                }
            }
            catch (Exception exc)
            {
                ExecutionError = exc.ToString();
                // The dialog is queued on the dispatcher so it opens after this method and its
                // finally block have finished.
                Dispatcher.BeginInvoke(new Action(() => ErrorDialog.ShowErrorMessage(exc)));
            }
            finally
            {
                RemoveJob();
            }
        }

        /// <summary>
        /// Rebuilds only the first selected result view and puts its content into the container.
        /// With no selected view nothing changes, and the container keeps its current content.
        /// </summary>
        private void ReloadView()
        {
            var viewToReload = ResultViews.FirstOrDefault(v => v.IsSelected);

            if (viewToReload == null)
            {
                return;
            }

            // The ListView and report cases are checked one after the other; a view that is
            // neither is shown with whatever content it already has.
            var view = viewToReload as ListView;

            if (view != null && view.IsSelected)
            {
                ReloadDefaultView(view);
            }

            var reportView = viewToReload as ReportingServicesView;

            if (reportView != null)
            {
                ReloadReportingServiceView(reportView);
            }

            listContainer.Content = viewToReload.Content;
            listContainer.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Replaces listDataGrid with a newly built RadGridView bound to Items. It keeps the old
        /// grid's sort column and direction across the rebuild and sets up row colours, events, the
        /// context menu, copy handling and the full-text filter.
        /// </summary>
        private void ReloadDefaultView(ListView view)
        {
            // AllowSort may be empty (sorting allowed), a bool literal such as "false", or "="
            // followed by an expression. An expression that fails to evaluate, or text that is not
            // a bool, leaves sorting allowed.
            var sortingAllowed = true;

            if (!string.IsNullOrEmpty(InternalList.AllowSort))
            {
                if (InternalList.AllowSort.StartsWith("="))
                {
                    try
                    {
                        // The expression after "=" is evaluated against the data context
                        // environment, not against any single item.
                        sortingAllowed = DaldaVia.Data.DataModel.ExpressionCompiler.Evaluate<bool>(InternalList.AllowSort.Substring(1), DataContextConnection.DataContext.Environment);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex, "AllowSort expression '{0}' could not be evaluated.", InternalList.AllowSort);
                    }
                }
                else
                {
                    bool allowSortValue;
                    if (bool.TryParse(InternalList.AllowSort, out allowSortValue))
                    {
                        sortingAllowed = allowSortValue;
                    }
                }
            }

            // Only the first column that has a sort state is kept, so a sort over several columns
            // comes back as a sort on one column.
            GridViewBoundColumnBase sortingColumn = null;
            SortingState sortingState = SortingState.None;

            if (listDataGrid != null)
            {
                foreach (var column in listDataGrid.Columns)
                {
                    if (column.SortingState != SortingState.None)
                    {
                        sortingColumn = column as GridViewBoundColumnBase;
                        sortingState = column.SortingState;
                        break;
                    }
                }
            }


            // Grid filtering is off, because rows are filtered only by the full-text descriptor
            // added further down. CanUserSortColumns takes the AllowSort result.
            this.listDataGrid = new RadGridView()
            {
                ShowGroupFooters = true,
                AutoGenerateColumns = false,
                SelectionMode = SelectionMode.Extended,
                ShowGroupPanel = ShowGroupPanel,
                RowIndicatorVisibility = System.Windows.Visibility.Collapsed,
                CanUserDeleteRows = false,
                IsFilteringAllowed = false,
                EnableRowVirtualization = true,
                EnableColumnVirtualization = false,
                ShowColumnFooters = true,
                ValidatesOnDataErrors = GridViewValidationMode.Default,
                ClipboardCopyMode = GridViewClipboardCopyMode.Cells,
                AlternationCount = 0,
                CanUserSortColumns = sortingAllowed
            };


            // Reset on every rebuild, so a list that no longer has an expression does not keep the
            // binding from an earlier build.
            rowBackgroundBinding = null;

            if (InternalList != null && !string.IsNullOrEmpty(InternalList.RowBackground))
            {
                // An "=" background becomes a one-way binding on each row's "Me" through the
                // application ExpressionConverter; its parameter carries the encoded expression
                // and the connection name, separated by ";".
                if (InternalList.RowBackground.StartsWith("="))
                {
                    var encodedExpression = ExpressionConverter.EncodeExpressionParameterString(InternalList.RowBackground.Substring(1));
                    this.rowBackgroundBinding = new Binding("Me");
                    this.rowBackgroundBinding.Mode = BindingMode.OneWay;
                    this.rowBackgroundBinding.Converter = (IValueConverter)Application.Current.FindResource("ExpressionConverter");
                    this.rowBackgroundBinding.ConverterParameter = encodedExpression + ";" + DataContextConnection.Name;
                }
                else
                {
                    // A plain colour string instead paints every alternate row. For example,
                    // "#FFEEEEEE" gives AlternationCount 1 with that brush on the alternate rows.
                    listDataGrid.AlternationCount = 1;
                    var color = System.Windows.Media.ColorConverter.ConvertFromString(InternalList.RowBackground) as Color?;
                    if (color.HasValue)
                    {
                        listDataGrid.AlternateRowBackground = new SolidColorBrush(color.Value);
                    }
                }
            }


            listDataGrid.KeyboardCommandProvider = new NamedListKeyboardCommands(listDataGrid);

            listDataGrid.Loaded += (o, e) =>
            {
            };

            // Both the row and data load events call RemoveJob, which lowers the busy count taken
            // while the grid loads.
            this.listDataGrid.RowLoaded += (o, e) =>
            {
                RemoveJob();
            };

            this.listDataGrid.DataLoaded += (o, e) =>
            {
                RemoveJob();
            };

            this.listDataGrid.ColumnReordering += (o, e) =>
            {
                // In ReadDependencies mode the column order is fixed, so any reorder is cancelled.
                if (List.EditMode == EditMode.ReadDependencies)
                {
                    e.Cancel = true;
                }
            };

            this.listDataGrid.Grouped += (o, e) =>
            {
                // The grid's own descriptor for the grouped member is looked up and passed with
                // the event's descriptor, so the group footers can be updated for that grouping.
                var groupingDescriptor = this.listDataGrid.GroupDescriptors.FirstOrDefault(gd => Equals(gd.Member, e.GroupDescriptor.Member));
                GroupBehavior.UpdateGroupFooters(listDataGrid, groupingDescriptor, e.GroupDescriptor);
            };

            this.listDataGrid.Grouping += (o, e) =>
            {
            };

            this.listDataGrid.GroupRowIsExpandedChanged += (o, e) =>
            {
                // The expanded state is copied into the group model, which the saved group state
                // is later built from.
                e.GroupRow.Model.IsExpanded = e.GroupRow.IsExpanded;
                // Unless everything is being expanded at once, expanding a nested group also marks
                // each parent group as expanded in its model, so the stored state never has an
                // expanded group under a collapsed one.
                if (!expandAll)
                {
                    var parent = e.GroupRow;
                    while (parent.Parent is GroupRow)
                    {
                        parent = (parent.Parent as GroupRow);
                        parent.Model.IsExpanded = true;
                    }
                }
            };

            // The context menu offers edit in three places, clone only when AllowCopy is set,
            // delete, and export, with the model actions after a separator.
            var menu = new RadContextMenu();

            menu.Items.Add(new RadMenuItem() { Header = Properties.Resources.NamedList_EditItemCommandTitle, Command = DaldaViaCommands.Edit });
            menu.Items.Add(new RadMenuItem() { Header = Properties.Resources.NamedList_EditItemCenterCommandTitle, Command = DaldaViaCommands.EditCenter });
            menu.Items.Add(new RadMenuItem() { Header = Properties.Resources.NamedList_EditItemRightCommandTitle, Command = DaldaViaCommands.EditRight });
            if (AllowCopy)
            {
                menu.Items.Add(new RadMenuItem() { Header = Properties.Resources.NamedList_CopyItemCommandTitle, Command = DaldaViaCommands.Clone });
            }
            menu.Items.Add(new RadMenuItem() { Header = Properties.Resources.NamedList_DeleteItemCommandTitle, Command = DaldaViaCommands.DeleteItem });
            menu.Items.Add(new RadMenuItem() { IsSeparator = true });
            menu.Items.Add(new RadMenuItem() { Header = "Export", Command = DaldaViaCommands.Export });


            // load actions after
            if (DataContextConnection != null && ModelEntity != null && Actions.Count() > 0)
            {
                menu.Items.Add(new RadMenuItem() { IsSeparator = true });

                var localizer = DataContextConnection.DataContext.Localizer;

                // Actions are listed in order of their localized names for the current UI culture.
                // The action name goes in as the command parameter, and CommandTarget routes
                // ExecuteAction to this control.
                foreach (var item in Actions.Select(action => new Tuple<string, string>(action.Name, localizer.GetLocalizedFriendlyName(action, System.Globalization.CultureInfo.CurrentUICulture))).OrderBy(t => t.Item2).ToArray())
                {
                    var miAction = new RadMenuItem()
                    {
                        Header = item.Item2,
                        Command = DaldaViaCommands.ExecuteAction,
                        CommandParameter = item.Item1,
                        CommandTarget = this
                    };
                    menu.Items.Add(miAction);
                }

            }


            RadContextMenu.SetContextMenu(listDataGrid, menu);

            menu.Opened += (o, e) =>
            {
            };

            // The grid's own Copy binding is found (if there are several, the last one) and
            // removed; copy is then bound on the control itself with its own handlers.
            var commandBindinglist = DaldaVia.UI.Common.Commands.CommandBindingHelper.GetCommandBindings(listDataGrid);
            CommandBinding commandBindingtodelete = null;
            foreach (var item in commandBindinglist)
            {
                var commandBinding = item as CommandBinding;
                if (commandBinding.Command == ApplicationCommands.Copy)
                {
                    commandBindingtodelete = commandBinding;
                }
            }

            DaldaVia.UI.Common.Commands.CommandBindingHelper.RemoveCommandBinding(listDataGrid, commandBindingtodelete);

            CommandBinding commandBindinglistCopy = new CommandBinding(ApplicationCommands.Copy, listDataGrid_onExecutedCopy, listDataGrid_onCanExecuteCopy);
            DaldaVia.UI.Common.Commands.CommandBindingHelper.AddCommandBinding(this, commandBindinglistCopy);

            ((System.Collections.Specialized.INotifyCollectionChanged)this.listDataGrid.Items).CollectionChanged += (o, e) =>
            {
                // The count is worked out again on every change of the grid items and counts only
                // items that are EntityObject instances.
                this.Count = this.listDataGrid.Items.OfType<EntityObject>().Count();
            };

            this.listDataGrid.Sorting += (o, e) =>
            {
            };

            InitializeGridEvents();

            this.listDataGrid.MouseDoubleClick += (o, e) =>
            {
                // A double-click edits only lists of the model entity named "Item", and only when
                // the Edit command can run.
                if (ModelEntity != null && ModelEntity.Name == "Item" && DaldaViaCommands.Edit.CanExecute(null, this))
                {
                    OnEditCommand();
                }
            };

            // Shared by the two handlers below, so that one press of Delete runs DeleteItem once:
            // KeyUp runs it only if PreviewKeyDown did not, and then clears the flag for the next
            // press.
            var deleteExecutedOnKeyDown = false;

            this.listDataGrid.PreviewKeyDown += (o, e) =>
            {
                if (e.Key == Key.Delete)
                {
                    deleteExecutedOnKeyDown = true;
                    DaldaViaCommands.DeleteItem.Execute(null, this);
                }
            };

            this.listDataGrid.KeyUp += (o, e) =>
            {
                if (e.Key == Key.Delete)
                {
                    if (!deleteExecutedOnKeyDown)
                    {
                        DaldaViaCommands.DeleteItem.Execute(null, this);
                    }
                    deleteExecutedOnKeyDown = false;
                }
            };

            // The columns are built here, so the saved sorting column and the filter descriptor
            // below can only be matched against the new columns after this call.
            BuildDataGrid(true);

            if (sortingColumn != null)
            {
                // The saved column is looked up again in the columns of the rebuilt grid by its
                // sort path, as the columns are built anew without names or bindings.
                sortingColumn = listDataGrid.Columns.Cast<GridViewDataColumn>().FirstOrDefault(c => c.SortMemberPath != null && c.SortMemberPath == sortingColumn.SortMemberPath);
            }

            // The full-text filter covers all data columns of the new grid and starts from the
            // current FullTextFilterValue, so a rebuild does not lose the search text.
            customFilterDescriptor = new CustomFilterDescriptor(listDataGrid.Columns.OfType<GridViewDataColumn>(), DataContextConnection);
            customFilterDescriptor.FilterValue = FullTextFilterValue;
            this.listDataGrid.FilterDescriptors.Add(customFilterDescriptor);

            if (Items != null)
            {
                IEnumerable<DynamicObject> eosForListDataGrid = Items.Cast<DynamicObject>();

                // In ReadDependencies mode each item is wrapped in a DependencyEntityObject made
                // from the data context, and the grid shows the wrappers.
                if (InternalList.EditMode == EditMode.ReadDependencies)
                {
                    eosForListDataGrid = Items.Select(s => DependencyEntityObject.Create(s, DataContextConnection.DataContext)).Cast<DynamicObject>();
                }

                // When there was no sort, or the old sort column is not in the new grid, the items
                // are bound in their loaded order.
                if (sortingState == SortingState.None || sortingColumn == null)
                {
                    this.listDataGrid.ItemsSource = eosForListDataGrid.ToList();
                }
                else if (sortingState == SortingState.Ascending)
                {
                    // The sort is applied to the source list by hand. A sort path starting with
                    // "=" is evaluated as an expression per item; for example, an old grid sorted
                    // ascending on "Name" gives a list ordered by GetMember(x, "Name").
                    if (sortingColumn.SortMemberPath.StartsWith("="))
                    {
                        this.listDataGrid.ItemsSource = eosForListDataGrid.OrderBy(x => DaldaVia.Data.DataModel.ExpressionCompiler.Evaluate<Object>(sortingColumn.SortMemberPath.Substring(1), this.DataContextConnection.DataContext.Environment, (EntityObject)x)).ToList();
                    }
                    else
                    {
                        this.listDataGrid.ItemsSource = eosForListDataGrid.OrderBy(x => this.GetMember(x, sortingColumn.SortMemberPath)).ToList();
                    }

                    // Setting the column state afterwards only shows the sort arrow; the order
                    // itself comes from the sorted list.
                    sortingColumn.SortingState = sortingState;
                }
                else if (sortingState == SortingState.Descending)
                {
                    if (sortingColumn.SortMemberPath.StartsWith("="))
                    {
                        this.listDataGrid.ItemsSource = eosForListDataGrid.OrderByDescending(x => DaldaVia.Data.DataModel.ExpressionCompiler.Evaluate<Object>(sortingColumn.SortMemberPath.Substring(1), this.DataContextConnection.DataContext.Environment, (EntityObject)x)).ToList();
                    }
                    else
                    {
                        this.listDataGrid.ItemsSource = eosForListDataGrid.OrderByDescending(x => this.GetMember(x, sortingColumn.SortMemberPath)).ToList();
                    }

                    sortingColumn.SortingState = sortingState;
                }
            }

            // On the first build grouping comes from the list definition; later builds restore the
            // user's selection, groups, expansion and scroll position instead.
            if (firstLoad)
            {
                LoadGroupDescriptorsFromDefinition();
                firstLoad = false;
            }
            else
            {
                SetSelectedItems();
                LoadGroupDescriptorsFromSavedState();
                ExpandGroupsAccordingToGroupState();
                ScrollToSavedScrollPosition();

                if (this.listDataGrid != null)
                {
                    // The splitter for frozen columns is hidden while the grid is grouped and
                    // shown again when it is not.
                    if (this.listDataGrid.GroupDescriptors.Count > 0)
                    {
                        this.listDataGrid.FrozenColumnsSplitterVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.listDataGrid.FrozenColumnsSplitterVisibility = Visibility.Visible;
                    }
                }
            }



            // The grid becomes the view's content; ReloadView then moves it into the container.
            view.Content = this.listDataGrid;
            listHasChanged = false;
            DataIsLoaded = true;
        }

        /// <summary>
        /// Builds a PDF report viewer for the view from the report configuration, taking the report
        /// definition from a file or from the database.
        /// </summary>
        private void ReloadReportingServiceView(ReportingServicesView view)
        {
            var reportViewer = new PdfReportViewer();
            reportViewer.DataContextConnection = DataContextConnection;
            reportViewer.LoadConfiguration(GetReportViewerConfiguration(view));
            reportViewer.DefaultReportConfiguration = DefaultReportConfiguration;

            var reportingServicesViewFromFile = view as ReportingServicesViewFromFile;
            if (reportingServicesViewFromFile != null)
            {
                reportViewer.ReportDefinitionFileName = reportingServicesViewFromFile.FileName;
            }

            var reportingServicesViewFromDatabase = view as ReportingServicesViewFromDatabase;
            if (reportingServicesViewFromDatabase != null)
            {
                // A report stored in the database is shown without the viewer's configuration
                // part.
                reportViewer.ShowConfiguration = false;
                reportViewer.ReportDefinition = reportingServicesViewFromDatabase.ReportDefinition;
            }

            // The report uses the items of the grid built last, together with the current
            // full-text and advanced filter values; if no grid has been built yet, no result items
            // are passed.
            if (listDataGrid != null && listDataGrid.Items != null)
            {
                reportViewer.ResultModelEntity = ModelEntity;
                reportViewer.FullTextSearchValue = FullTextFilterValue;
                reportViewer.AdvancedFilterValue = AdvancedFilterValue;
                if (List.EditMode == EditMode.ReadDependencies)
                {
                    // In ReadDependencies mode the grid holds wrappers, so each one is unwrapped
                    // to its EntityObject before it goes to the report.
                    reportViewer.ResultItems = listDataGrid.Items.Cast<DependencyEntityObject>().Select(d => d.EntityObject).ToArray();
                }
                else
                {
                    reportViewer.ResultItems = listDataGrid.Items.Cast<EntityObject>().ToArray();
                }
            }

            view.Content = reportViewer;
        }        
        #endregion
    }

}
