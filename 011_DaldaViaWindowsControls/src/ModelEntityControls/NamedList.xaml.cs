/*
 * Wires the list control's routed commands to its own handlers through WPF command bindings. Each
 * binding pairs an Executed handler that calls into the control's other members with a CanExecute
 * predicate. The predicates check the loaded list definition, the data grid, the busy flag,
 * permissions and whether the data model has an APP_EntityViewReport entity. Report-management
 * handlers first close every RadSplitButton dropdown in the control, then check the admin role on
 * the default data context connection before acting. None of the bindings takes effect until
 * CreateCommandBindings has run and passed each one to CommandBindingHelper.AddCommandBinding with
 * this control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Forms;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
using RadSplitButton = Telerik.Windows.Controls.RadSplitButton;


namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// The Named List.
    /// </summary>
    public partial class NamedList : ITracingContextProvider
    {
        #region commands

        /// <summary>
        /// Builds one CommandBinding per supported command and registers them all at the end, so
        /// calling it more than once creates and registers a second set of bindings.
        /// </summary>
        public void CreateCommandBindings()
        {
            // New is enabled only when List, EditModelEntity and InternalList are set, insert
            // permission is held, AllowAdd has a value or AllowEdit is true, and AllowAdd is not
            // explicitly false. For example, AllowAdd null with AllowEdit true enables it;
            // AllowAdd false disables it even with AllowEdit true; AllowAdd null with AllowEdit
            // false disables it.
            CommandBinding newCommand = new CommandBinding(ApplicationCommands.New,
                (o, e) =>
                {
                    this.OnNewCommand();
                }, (o, e) => e.CanExecute = this.List != null && this.EditModelEntity != null && this.InternalList != null
                            && ((this.InternalList.AllowAdd.HasValue || this.InternalList.AllowEdit) && this.hasInsertPermission)
                            && (this.InternalList.AllowAdd ?? true));

            // Plain Edit calls OnEditCommand without a dock position, while the Center and Right
            // variants below pass one; all three share the CanEdit predicate, so they are enabled
            // and disabled together.
            CommandBinding editCommand = new CommandBinding(DaldaViaCommands.Edit,
                (o, e) =>
                {
                    this.OnEditCommand();
                }, (o, e) => e.CanExecute = this.CanEdit());

            // Same edit path as above, with the editor requested at DockPosition.Center.
            CommandBinding editCenterCommand = new CommandBinding(DaldaViaCommands.EditCenter,
                                        (o, e) =>
                                        {
                                            this.OnEditCommand(DockPosition.Center);
                                        },(o, e) => e.CanExecute = this.CanEdit());

            // Same edit path, with the editor requested at DockPosition.Right.
            CommandBinding editRightCommand = new CommandBinding(DaldaViaCommands.EditRight,
                                        (o, e) =>
                                        {
                                            this.OnEditCommand(DockPosition.Right);
                                        }, (o, e) => e.CanExecute = this.CanEdit());

            // The application's DeleteItem command and the grid's own RadGridViewCommands.Delete
            // both go to OnDeleteCommand and CanDeleteCommand, so both ways of deleting behave the
            // same.
            CommandBinding deleteCommand = new CommandBinding(DaldaViaCommands.DeleteItem,
                                                (o, e) =>
                                                {
                                                    this.OnDeleteCommand();
                                                }, (o, e) => e.CanExecute = this.CanDeleteCommand());

            CommandBinding deleteCommand2 = new CommandBinding(RadGridViewCommands.Delete,
                                                (o, e) =>
                                                {
                                                    this.OnDeleteCommand();
                                                }, (o, e) => e.CanExecute = this.CanDeleteCommand());
            
            // The Clone command is served by OnCopyCommand and enabled by CanCopy.
            CommandBinding copyCommand = new CommandBinding(DaldaViaCommands.Clone,
                                                (o, e) =>
                                                {
                                                    this.OnCopyCommand();
                                                }, (o, e) => e.CanExecute = this.CanCopy());

            // Execute does one of three things. It hands off to the filter form when a filter
            // exists and the configuration is unchanged. It re-parses a changed configuration. It
            // runs the list query when the list has no filter.
            CommandBinding executeCommand = new CommandBinding(DaldaViaCommands.Execute,
                                                (o, e) =>
                                                {
                                                    // handle execute-command-parameter
                                                    if (e.Parameter != null && e.Parameter is Boolean)
                                                    {
                                                        // A Boolean parameter is stored in the showAllRows
                                                        // field, so a later Execute without a parameter
                                                        // reuses the last value; non-Boolean parameters
                                                        // leave it unchanged.
                                                        this.showAllRows = (bool)e.Parameter;
                                                    }

                                                    // The filter form takes over only while the list
                                                    // configuration is unchanged; after a configuration
                                                    // edit the new definition is parsed first, even if a
                                                    // filter is present.
                                                    if (this.filterForm != null && this.filterForm.HasFilter && !this.listConfigurationHasChanged)
                                                    {
                                                        // execute delegates to filter-form
                                                        this.filterForm.CheckFilter();
                                                        return;
                                                    }

                                                    try
                                                    {
                                                        // The flag is cleared before parsing. If parsing
                                                        // throws, the error lands in ExecutionError, List
                                                        // keeps its previous value, and the next Execute
                                                        // does not parse again until the flag is set anew.
                                                        if (this.listConfigurationHasChanged)
                                                        {
                                                            this.listConfigurationHasChanged = false;
                                                            // Clears any earlier error text so the error display
                                                            // reflects only this run.
                                                            this.ExecutionError = string.Empty;
                                                            // The configuration text goes through
                                                            // EncodeListConfiguration and is then parsed as
                                                            // XAML. A root object that is not a List throws on
                                                            // the cast and is caught below like any parse error.
                                                            this.List = (List) XamlReader.Parse(EncodeListConfiguration(this.ListConfiguration));
                                                            // Group descriptors come from the freshly parsed
                                                            // definition, so grouping follows the new
                                                            // configuration.
                                                            this.LoadGroupDescriptorsFromDefinition();
                                                        }

                                                        // only apply paging to toplevel list query, not when filtering because the result is the who initial list from the db
                                                        if (this.List == null || this.List.Filter == null)
                                                            this.Execute(this.showAllRows);
                                                    }
                                                    catch (Exception exc)
                                                    {
                                                        // Any failure in parsing or executing is stored as
                                                        // its full text in ExecutionError instead of
                                                        // escaping the command handler.
                                                        this.ExecutionError = exc.ToString();
                                                    }
                                                }, (o, e) => e.CanExecute = this.ReactToExecuteCommand);

            // String action names go to ExecuteAction. CanExecute marks the query handled, so the
            // routed CanExecute check stops at this control.
            CommandBinding executeActionCommand = new CommandBinding(DaldaViaCommands.ExecuteAction,
                                                (o, e) => this.ExecuteAction(e.Parameter as string),
                                                (o, e) =>
                                                    {
                                                        // A parameter that is not a string arrives as null
                                                        // through the as cast.
                                                        e.CanExecute = this.CanExecuteAction(e.Parameter as string);
                                                        e.Handled = true;
                                                    });

            // Cell actions carry an ActionCellParameter instead of a name; any other parameter
            // type reaches both methods as null, and the query is again marked handled.
            CommandBinding executeActionCellCommand = new CommandBinding(DaldaViaCommands.ExecuteActionCell,
                                                (o, e) => this.ExecuteAction(e.Parameter as ActionCellParameter),
                                                (o, e) =>
                                                {
                                                    e.CanExecute = this.CanExecuteAction(e.Parameter as ActionCellParameter);
                                                    e.Handled = true;
                                                });

            // OnExportCommand takes two flags. The first is true only for ExportSelected and the
            // second only for QuickExport. All three exports need a grid with at least one item.
            CommandBinding exportSelectedCommand = new CommandBinding(DaldaViaCommands.Export,
                                                (o, e) => this.OnExportCommand(false, false),
                                                (o, e) => e.CanExecute = this.listDataGrid != null && this.listDataGrid.Items != null && this.listDataGrid.Items.Count > 0);

            // Besides having items, the grid must have at least one selected row.
            CommandBinding exportSelectedItemsCommand = new CommandBinding(DaldaViaCommands.ExportSelected,
                                (o, e) => this.OnExportCommand(true, false),
                                (o, e) => e.CanExecute = this.listDataGrid != null && this.listDataGrid.Items != null && this.listDataGrid.Items.Count > 0 && this.listDataGrid.SelectedItems != null && this.listDataGrid.SelectedItems.Count > 0);

            // Quick export uses the same enabling rule as the full export.
            CommandBinding QuickExportCommand = new CommandBinding(DaldaViaCommands.QuickExport,
                                (o, e) => this.OnExportCommand(false, true),
                                (o, e) => e.CanExecute = this.listDataGrid != null && this.listDataGrid.Items != null && this.listDataGrid.Items.Count > 0);

            // Copying the data feed only needs the grid to exist; an empty grid still enables it.
            CommandBinding copyDatafeedCommand = new CommandBinding(DaldaViaCommands.CopyDataFeed,
                            (o, e) => this.OnCopyDataFeed(),
                            (o, e) => e.CanExecute = this.listDataGrid != null);

            // Publishes RefreshModelEvent with a null payload through the shared EventAggregator;
            // this binding is always enabled.
            CommandBinding refreshModelCommand = new CommandBinding(DaldaViaCommands.RefreshModel,
                            (o, e) => EventAggregator.Instance.GetEvent<RefreshModelEvent>().Publish(null),
                            (o, e) => e.CanExecute = true);

            // Expand and collapse share CanExpandOrCollapse, so both are enabled or disabled
            // together.
            CommandBinding expandAllCommand = new CommandBinding(DaldaViaCommands.ExpandAllGroups,
                                                (o, e) =>
                                                {
                                                    this.ExpandAll();
                                                }, (o, e) => e.CanExecute = this.CanExpandOrCollapse());

            CommandBinding collapseAllCommand = new CommandBinding(DaldaViaCommands.CollapseAllGroups,
                                    (o, e) =>
                                    {
                                        this.CollapseAll();
                                    }, (o, e) => e.CanExecute = this.CanExpandOrCollapse());

            // Enabled only while a grid exists and the control is not busy.
            CommandBinding switchViewCommand = new CommandBinding(DaldaViaCommands.SwitchViewCommand,
            (o, e) =>
            {
                // Closes every RadSplitButton dropdown under this control before the view changes;
                // ToList snapshots the found buttons before each IsOpen is set.
                this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                    b =>
                    {
                        b.IsOpen = false;
                    });
                // A parameter that is not a ResultViewBase reaches SwitchView as null.
                this.SwitchView(e.Parameter as ResultViewBase);
            }, (o, e) => e.CanExecute = this.listDataGrid != null && !this.IsBusy);

            // Adds a report view backed by a local .rdl file and switches to it at once.
            CommandBinding addReportingServicesViewFromFileCommand = new CommandBinding(DaldaViaCommands.AddReportingServicesViewFromFileCommand,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    // The role check uses the default connection's data context, not this
                    // control's DataContextConnection.
                    if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                    {
                        // Non-admins get the message logged as an error and shown in a dialog, and
                        // the command ends without opening the file dialog.
                        string message = "Only administrators are allowed to add reports.";
                        Logger.Write(LogLevel.Error, message);
                        DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage("No Permission", message);
                        return;
                    }
                    // The WinForms open dialog limits the choice to files with the .rdl extension.
                    OpenFileDialog fileDialog = new OpenFileDialog
                                                    {
                                                        Filter = "Reporting Services Definition|*.rdl"
                                                    };
                                                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                {
                                                    // The view's Name is the file name with its
                                                    // extension; for example, a chosen path
                                                    // C:\Reports\Sales.rdl gives the name Sales.rdl.
                                                    ReportingServicesViewFromFile reportingServicesView = new ReportingServicesViewFromFile
                                                                                                              {
                                                                                                                  FileName = fileDialog.FileName,
                                                                                                                  Name = Path.GetFileName(fileDialog.FileName)
                                                                                                              };
                                                    this.ResultViews.Add(reportingServicesView);
                                                    this.SwitchView(reportingServicesView);
                                                }
                }, (o, e) => e.CanExecute = this.listDataGrid != null && !this.IsBusy);

            // Opens the APP_EntityViewReport form for a database-stored view. The handler repeats
            // the entity check, so it does nothing when the model lacks that entity.
            CommandBinding editReportingServicesViewCommand = new CommandBinding(DaldaViaCommands.EditReportingServicesViewCommand,
                (o, e) =>
                {
                    if (this.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"))
                    {
                        this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                            b =>
                            {
                                b.IsOpen = false;
                            });
                        if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                        {
                            string message = "Only administrators are allowed to edit reports.";
                            Logger.Write(LogLevel.Error, message);
                            ErrorDialog.ShowErrorMessage("No Permission", message);
                            return;
                        }

                        ReportingServicesViewFromDatabase view = e.Parameter as ReportingServicesViewFromDatabase;
                        // Any parameter that is not a ReportingServicesViewFromDatabase is ignored
                        // without a message.
                        if (view != null)
                        {
                            // The form is keyed by the view's uuid. Its callback reacts only to a
                            // Delete response, by dropping the view from ResultViews and passing
                            // the uuid to UpdateCustomReportViews.
                            ShowFormEventArgs showFormEventArgs = new
                                    ShowFormEventArgs(view.ReportingServicesViewUuid,
                                    this.DataContextConnection,
                                    "APP_EntityViewReport", null, null, (response, windowPreviewClosedEventArgs) =>
                                    {
                                        if (response == ShowFormEventResponse.Delete)
                                        {
                                            this.ResultViews.Remove(view);
                                            this.UpdateCustomReportViews(view.ReportingServicesViewUuid);
                                        }
                                    });
                            EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(showFormEventArgs);
                        }
                    }
                }, (o, e) => e.CanExecute = this.listDataGrid != null && !this.IsBusy && this.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"));

            // Removes a file-based view after confirmation and then shows the first view left in
            // ResultViews.
            CommandBinding removeReportingServicesViewCommand = new CommandBinding(DaldaViaCommands.RemoveReportingServicesViewFromFileCommand,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                    {
                        string message = "Only administrators are allowed to remove reports.";
                        Logger.Write(LogLevel.Error, message);
                        ErrorDialog.ShowErrorMessage("No Permission", message);
                        return;
                    }

                    ReportingServicesViewFromFile view = e.Parameter as ReportingServicesViewFromFile;
                    // Only file-based views are handled; any other parameter ends the command
                    // quietly after the role check.
                    if (view == null) return;
                    RadWindow.Confirm(Properties.Resources.NamedList_RemoveReportingServicesView, (sender, eventArgs) =>
                        {
                            // DialogResult is a nullable bool; a dialog closed without a choice
                            // (null) counts as cancel, just like false.
                            if (eventArgs.DialogResult != null && eventArgs.DialogResult.Value)
                            {
                                this.ResultViews.Remove(view);
                                this.SwitchView(this.ResultViews.First());
                            }
                        });
                }, (o, e) => e.CanExecute = this.listDataGrid != null && !this.IsBusy);

            // Removal of database-stored views is left to DeleteViewFromDatabase, which receives
            // the parameter as a ResultViewBase or null.
            CommandBinding removeReportingServicesViewFromDatabaseCommand = new CommandBinding(DaldaViaCommands.RemoveReportingServicesViewFromDatabaseCommand,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                    {
                        string message = "Only administrators are allowed to remove reports.";
                        Logger.Write(LogLevel.Error, message);
                        ErrorDialog.ShowErrorMessage("No Permission", message);
                        return;
                    }

                    this.DeleteViewFromDatabase(e.Parameter as ResultViewBase);
                },(o, e) => e.CanExecute = this.listDataGrid != null && !this.IsBusy && this.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"));

            // Saving needs a non-empty ListName besides the usual grid, busy and entity checks. A
            // parameter that is not a file-based view reaches SaveViewInDatabase as null.
            CommandBinding saveReportCommand = new CommandBinding(DaldaViaCommands.SaveReportCommand,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                    {
                        string message = "Only administrators are allowed to save reports.";
                        Logger.Write(LogLevel.Error, message);
                        ErrorDialog.ShowErrorMessage("No Permission", message);
                        return;
                    }
                    this.SaveViewInDatabase(e.Parameter as ReportingServicesViewFromFile);
                }, (o, e) => e.CanExecute = !string.IsNullOrEmpty(this.ListName) && this.listDataGrid != null && !this.IsBusy && this.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"));

            // Downloads a view's report definition through its PdfReportViewer; enabled whenever
            // the control is not busy.
            CommandBinding downloadRdlCommand = new CommandBinding(DaldaViaCommands.DownloadRDL,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                    {
                        string message = "Only administrators are allowed to download report definitions.";
                        Logger.Write(LogLevel.Error, message);
                        ErrorDialog.ShowErrorMessage("No Permission", message);
                        return;
                    }

                    ReportingServicesView reportingServicesView = e.Parameter as ReportingServicesView;
                    if (reportingServicesView != null)
                    {

                        // The viewer exists only after the view has been loaded, so Content is
                        // checked first.
                        PdfReportViewer reportViewer = reportingServicesView.Content as PdfReportViewer;
                        if (reportViewer == null)
                        {
                            // no viewer loaded, thus need to load it
                            this.ReloadReportingServiceView(reportingServicesView);
                            // After ReloadReportingServiceView, Content is read again; if it is
                            // still not a PdfReportViewer, the command does nothing.
                            reportViewer = reportingServicesView.Content as PdfReportViewer;
                        }
                        if (reportViewer != null)
                        {
                            // The download runs through the viewer's own DownloadRDLCommand with a
                            // null parameter.
                            reportViewer.DownloadRDLCommand.Execute(null);
                        }

                    }
                },
                (o, e) => e.CanExecute = true == !this.IsBusy );

            // Replaces the definition of a database-stored report. After confirmation and an .rdl
            // file choice, the matching APP_EntityViewReport record gets the file bytes, is saved,
            // and the view is updated and reloaded.
            CommandBinding uploadNewRdlCommand = new CommandBinding(DaldaViaCommands.UploadNewRDL,
                (o, e) =>
                {
                    // Like the edit command, the handler does nothing unless the model contains
                    // APP_EntityViewReport.
                    if (this.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"))
                    {
                        this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                            b =>
                            {
                                b.IsOpen = false;
                            });
                        if (!DataContextConnections.Default.DataContext.UserHasAdminRole())
                        {
                            string message = "Only administrators are allowed to add reports.";
                            Logger.Write(LogLevel.Error, message);
                            ErrorDialog.ShowErrorMessage("No Permission", message);
                            return;
                        }
                        RadWindow.Confirm(
                            Properties.Resources.NamedList_UploadNewRDLReportingServicesView, (sender, eventArgs) =>
                            {
                                if (eventArgs.DialogResult != null && eventArgs.DialogResult.Value)
                                {
                                    OpenFileDialog fileDialog = new OpenFileDialog
                                                                    {
                                                                        Filter = "Reporting Services Definition|*.rdl"
                                                                    };
                                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        // The parameter's type is checked only after the file is
                                        // chosen; CanExecute only requires a non-null parameter.
                                        ReportingServicesViewFromDatabase reportingServicesView = e.Parameter as ReportingServicesViewFromDatabase;
                                        if (reportingServicesView != null)
                                        {
                                            // Looks up the record by the view's uuid, bound as the
                                            // query parameter @EntityViewReportUuid.
                                            EntityObject rs = this.DataContextConnection.DataContext.SelectSingle(
                                                "From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @EntityViewReportUuid Select R",
                                                new List<QueryParameter> { new QueryParameter("@EntityViewReportUuid", reportingServicesView.ReportingServicesViewUuid) });
                                            if (rs != null)
                                            {
                                                try
                                                {
                                                    // The file is read and the record saved before the
                                                    // in-memory view changes, so a failed read or save
                                                    // leaves the view on its old definition; the catch
                                                    // below logs and shows the exception.
                                                    Byte[] rdlDefinition = System.IO.File.ReadAllBytes(fileDialog.FileName);
                                                    rs.SetMember("APP_ReportDefinition", rdlDefinition);
                                                    this.DataContextConnection.DataContext.SaveObject(rs);

                                                    // The view keeps the definition as text, so the
                                                    // saved bytes are decoded as UTF-8 before switching
                                                    // to and reloading the view.
                                                    reportingServicesView.ReportDefinition = Encoding.UTF8.GetString(rdlDefinition);
                                                    SwitchView(reportingServicesView);
                                                    this.ReloadView();
                                                }
                                                catch (Exception exc)
                                                {
                                                    Logger.Write(LogLevel.Error, exc);
                                                    DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage(exc);
                                                }
                                            }
                                            else
                                            {
                                                // No record with that uuid was found; the view's
                                                // name goes into the logged and displayed message,
                                                // and nothing is saved.
                                                string warning = string.Format(@"The reporting services view {0} could not be found.", reportingServicesView.Name);
                                                Logger.Write(LogLevel.Error, warning);
                                                DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage("No view available", warning);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            // A parameter that is not a
                                            // ReportingServicesViewFromDatabase is reported as no
                                            // selection.
                                            string errorMessage = "No view selected.";
                                            Logger.Write(LogLevel.Error, errorMessage);
                                            DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage("No view selected", errorMessage);
                                            return;
                                        }
                                    }
                                }
                            });
                    }
                },
                (o, e) => e.CanExecute = true == !this.IsBusy && e.Parameter != null && this.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"));

            // The three save-as commands differ only in the ReportFormat passed to OpenReport;
            // each closes the dropdowns first and needs the control not to be busy.
            CommandBinding saveListAsPDFCommand = new CommandBinding(DaldaViaCommands.SaveListAsPdf,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    // The target view is the parameter as a ResultViewBase, or null for any other
                    // type.
                    this.OpenReport(ReportFormat.Pdf, (e.Parameter as ResultViewBase));
                },
                (o, e) => e.CanExecute = true == !this.IsBusy);

            CommandBinding saveListAsWordCommand = new CommandBinding(DaldaViaCommands.SaveListAsWord,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    // Word output uses the WordOpenXML format.
                    this.OpenReport(ReportFormat.WordOpenXML, (e.Parameter as ResultViewBase));
                },
                (o, e) => e.CanExecute = true == !this.IsBusy);

            CommandBinding saveListAsExcelCommand = new CommandBinding(DaldaViaCommands.SaveListAsExcel,
                (o, e) =>
                {
                    this.ChildrenOfType<RadSplitButton>().ToList().ForEach(
                        b =>
                        {
                            b.IsOpen = false;
                        });
                    // Excel output uses the ExcelOpenXML format.
                    this.OpenReport(ReportFormat.ExcelOpenXML, (e.Parameter as ResultViewBase));
                },
                (o, e) => e.CanExecute = true == !this.IsBusy);

            // Collapses or expands the filter form's first MenuTabControl; nothing happens when
            // there is no filter form or no such tab.
            CommandBinding toggleFilterContent = new CommandBinding(DaldaViaCommands.ToggleFilterContent,
                (o, e) =>
                {
                    if (this.filterForm != null)
                    {
                        MenuTabControl tab = this.filterForm.ChildrenOfType<MenuTabControl>().FirstOrDefault();
                        if (tab != null)
                        {
                            tab.IsCollapsed = !tab.IsCollapsed;
                        }
                    }
                },
                (o, e) => e.CanExecute = true);

            // The bindings above are local variables, so each one must be registered here to take
            // effect.
            CommandBindingHelper.AddCommandBinding(this, QuickExportCommand);
            CommandBindingHelper.AddCommandBinding(this, exportSelectedItemsCommand);
            CommandBindingHelper.AddCommandBinding(this, exportSelectedCommand);
            CommandBindingHelper.AddCommandBinding(this, copyCommand);
            CommandBindingHelper.AddCommandBinding(this, executeCommand);
            CommandBindingHelper.AddCommandBinding(this, executeActionCommand);
            CommandBindingHelper.AddCommandBinding(this, executeActionCellCommand);
            CommandBindingHelper.AddCommandBinding(this, deleteCommand2);
            CommandBindingHelper.AddCommandBinding(this, deleteCommand);
            CommandBindingHelper.AddCommandBinding(this, editCommand);
            CommandBindingHelper.AddCommandBinding(this, editCenterCommand);
            CommandBindingHelper.AddCommandBinding(this, editRightCommand);
            CommandBindingHelper.AddCommandBinding(this, newCommand);
            CommandBindingHelper.AddCommandBinding(this, copyDatafeedCommand);
            CommandBindingHelper.AddCommandBinding(this, refreshModelCommand);
            CommandBindingHelper.AddCommandBinding(this, expandAllCommand);
            CommandBindingHelper.AddCommandBinding(this, collapseAllCommand);
            CommandBindingHelper.AddCommandBinding(this, switchViewCommand);
            CommandBindingHelper.AddCommandBinding(this, addReportingServicesViewFromFileCommand);
            CommandBindingHelper.AddCommandBinding(this, editReportingServicesViewCommand);
            CommandBindingHelper.AddCommandBinding(this, removeReportingServicesViewCommand);
            CommandBindingHelper.AddCommandBinding(this, removeReportingServicesViewFromDatabaseCommand);
            CommandBindingHelper.AddCommandBinding(this, saveReportCommand);
            CommandBindingHelper.AddCommandBinding(this, downloadRdlCommand);
            CommandBindingHelper.AddCommandBinding(this, uploadNewRdlCommand);
            CommandBindingHelper.AddCommandBinding(this, saveListAsPDFCommand);
            CommandBindingHelper.AddCommandBinding(this, saveListAsWordCommand);
            CommandBindingHelper.AddCommandBinding(this, saveListAsExcelCommand);

            // The filter toggle is registered last, after all the list and report bindings.
            CommandBindingHelper.AddCommandBinding(this, toggleFilterContent);
        }
        #endregion commands
    }
}
