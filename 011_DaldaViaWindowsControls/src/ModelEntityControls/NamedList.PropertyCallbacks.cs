using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using System.ComponentModel.Composition;
using DaldaVia.Windows.Controls.Properties;
using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// A named list presenter.
    /// </summary>
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        #region Events

        /// <summary>
        /// Handles the ModelEntityChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnModelEntityNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            var modelEntityName = (string)e.NewValue;

            if (namedList.DataContextConnection.DataContext.Model.Entities.Contains(modelEntityName))
            {
                var modelEntity = namedList.DataContextConnection.DataContext.Model.Entities[modelEntityName];

                if (!string.IsNullOrEmpty(modelEntity.DefaultListName))
                {
                    // A default list name is used only when an entity view of that name exists.
                    // For example, entity "Customer" with DefaultListName "CustomerList" present
                    // in EntityViews sets `ListName` to "CustomerList". `OnListNameChanged` then
                    // loads that view into `List`, and the return keeps the fallback from
                    // overwriting it.
                    if (namedList.DataContextConnection.DataContext.Model.EntityViews.Contains(modelEntity.DefaultListName))
                    {
                        namedList.ListName = modelEntity.DefaultListName;
                        return;
                    }

                    // A default list name with no matching view is logged, and the code continues
                    // to the generated fallback list.
                    Logger.Write(LogLevel.Warning, "There is no list with the name {0} defined.", modelEntity.DefaultListName);
                }
            }

            // This is reached for an unknown entity, an entity without a default list, or a
            // missing view. Assigning `List` fires `OnListChanged`, which builds the columns from
            // the entity because AutoGenerateColumns is true.
            namedList.List = new List
            {
                ModelEntityName = modelEntityName,
                AutoGenerateColumns = true,
                AllowEdit = true,
                AllowDelete = true,
            };
        }

        /// <summary>
        /// Handles the ListNameChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnListNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;

            // Rows of the previous list are dropped before a new configuration is chosen.
            namedList.Items = null;
            // Without a connection, nothing is resolved and `List` keeps its current value.
            if (namedList.DataContextConnection != null)
            {
                if (namedList.DataContextConnection.DataContext.Model.EntityViews.Contains(namedList.ListName))
                {
                    // The cast throws when the view's configuration is not a `List`. The failure
                    // is logged and shown in a dialog, and `List` keeps its previous value.
                    try
                    {
                        var entityView = namedList.DataContextConnection.DataContext.Model.EntityViews[namedList.ListName];
                        namedList.List = (List)entityView.Configuration;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Warning, ex, "List {0} could not be loaded.", namedList.ListName);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
                else
                {
                    // An unknown list name goes to the log and into `Error`, whose callback sets
                    // `HasError` and reports to tracing.
                    Logger.Write(LogLevel.Warning, "There is no list with the name {0} defined.", namedList.ListName);
                    namedList.Error = string.Format("There is no list with the name {0} defined.", namedList.ListName);
                }
            }
        }

        /// <summary>
        /// Handles the ListConfigurationChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnListConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;

            namedList.Items = null;
            // A null or empty configuration only clears `Items`.
            if (!string.IsNullOrEmpty(namedList.ListConfiguration))
            {
                try
                {
                    // Only the first non-empty configuration, where the old value was null or
                    // empty, is parsed into `List`. Later changes only raise
                    // `listConfigurationHasChanged` here and leave `List` untouched.
                    if (string.IsNullOrEmpty(e.OldValue as string))
                    {
                        // Parse errors and a root element that is not a `List` both land in the
                        // catch, which puts the full exception text in `Error`.
                        namedList.List = (List)XamlReader.Parse(EncodeListConfiguration(namedList.ListConfiguration));
                    }
                    else
                    {
                        namedList.listConfigurationHasChanged = true;
                    }
                }
                catch (Exception ex)
                {
                    namedList.Error = ex.ToString();
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the default list.
        /// </summary>
        /// <param name="modelEntity">The model entity.</param>
        /// <param name="connection">The selected connection.</param>
        /// <returns>The list.</returns>
        private static List BuildDefaultList(ModelEntityBase modelEntity, DataContextConnection connection, AstStatement astStatement, bool? allowEdit, bool? allowDelete)
        {
            // With a null entity the result is an empty `List` with no query or columns.
            List list = new List();
            if (modelEntity != null)
            {
                // Selects every row of the entity with all relations included. For example,
                // "Order" gives "From I In Order.Include(*) Select I".
                list.Query = string.Format("From I In {0}.Include(*) Select I", modelEntity.Name);
                // An explicit flag wins. When it is null, editing is allowed only if the entity's
                // name is registered in the model's Entities, so with allowEdit null and "Order"
                // registered, AllowEdit becomes true.
                list.AllowEdit = allowEdit.HasValue ? allowEdit.Value : connection.DataContext.Model.Entities.Contains(modelEntity.Name);
                list.AllowDelete = allowDelete.HasValue ? allowDelete.Value : connection.DataContext.Model.Entities.Contains(modelEntity.Name);

                // The name, size and MIME-type helper columns of every file property are collected
                // so they are not shown as columns of their own.
                List<string> propertiesToIgnore = new List<string>();
                modelEntity.Properties.Where(p => p is FileProperty).Cast<FileProperty>().ToList().ForEach(fileProperty =>
                    {
                        propertiesToIgnore.Add(fileProperty.FileNameColumn);
                        propertiesToIgnore.Add(fileProperty.FileSizeColumn);
                        propertiesToIgnore.Add(fileProperty.FileMimeTypeColumn);
                    });

                foreach (var modelProperty in modelEntity.Properties)
                {
                    if (!propertiesToIgnore.Contains(modelProperty.Name))
                    {
                        // Each remaining property becomes a bound cell with the expression
                        // "=Current.<property name>", in property order.
                        list.Columns.Add(new BoundCell { Content = string.Format("=Current.{0}", modelProperty.Name) });
                    }
                }

                foreach (Relation relation in modelEntity.Relations)
                {
                    // When a parsed statement exists and its select list is not variable, a
                    // relation gets a column only if the query includes it, matched by
                    // ElementGuid. Without a statement, every relation gets a column.
                    if (astStatement != null)
                    if (!astStatement.SelectClause.VariableSelectList && astStatement.GetIncludedRelations(connection.DataContext.Model).FirstOrDefault(ir => ir.ReferencedRelation.ElementGuid == relation.ElementGuid) == null)
                    {
                        continue;
                    }

                    BoundCell boundCell = new BoundCell { Content = string.Format("=Current.{0}", relation.Name) };
                    // The relation column links to a form of the target entity. Its uuid
                    // expression comes from the cell content, so relation "Customer" to an entity
                    // whose NonPrefixedName is "Customer" gives "=Current.Customer.CustomerUuid".
                    boundCell.Hyperlink = new Hyperlink
                    {
                        Title = string.Format("=:FriendlyName('{0}.{1}')", modelEntity.Name, relation.Name),
                        NavigateContent = new NamedFormConfiguration
                        {
                            ModelEntityName = relation.Target.Name,
                            EntityObjectUuid = boundCell.Content + "." + relation.Target.NonPrefixedName + "Uuid"
                        }
                    };
                    list.Columns.Add(boundCell);
                }

                // Append the relation back references
                foreach (Relation relation in connection.DataContext.Model.Entities.SelectMany(e => e.Relations).Where(r => r.Target == modelEntity))
                {
                    // Every relation in the model whose target is this entity (compared with ==)
                    // adds a back-reference column. The column links to a list of the parent
                    // entity filtered to rows that point at the current item.
                    string relationText = string.Format("=:BackreferenceFriendlyName('{0}.{1}')", relation.Parent.Name, relation.Name);
                    // The same friendly-name expression serves as the content, header and
                    // hyperlink title.
                    BoundCell boundCell = new BoundCell { Content = relationText, Header = relationText };
                    boundCell.Hyperlink = new Hyperlink
                    {
                        Title = relationText,
                        Target = relation.BackReferenceName,
                        NavigateContent = new NamedListConfiguration
                        {
                            ModelEntityName = relation.Parent.Name,
                            Condition = string.Format("='Current.{1}.{0}Uuid = {{' + Current.{0}Uuid + '}}'", relation.Target.NonPrefixedName, relation.Name)
                        }
                    };

                    list.Columns.Add(boundCell);
                }
            }

            return list;
        }

        /// <summary>
        /// Handles the AstStatementChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnAstStatementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;

            // Any change to the parsed statement triggers a data reload.
            namedList.ReloadData();
        }

        /// <summary>
        /// Handles the ListChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            namedList.Error = string.Empty;
            namedList.Items = null;
            // The flag makes the next non-null `Items` change reload all views instead of only
            // rebinding the existing grid.
            namedList.listHasChanged = true;

            if (namedList.List != null)
            {
                if (!string.IsNullOrEmpty(namedList.List.EditModelEntityName))
                {
                    // Assigning `EditModelEntity` fires `OnEditModelEntityChanged`, which clears
                    // the actions and refreshes the insert and delete permission flags.
                    namedList.EditModelEntity = namedList.DataContextConnection.DataContext.Model.GetModelEntity(namedList.List.EditModelEntityName);
                    if (namedList.EditModelEntity == null)
                    {
                        // An edit entity name that the model cannot resolve stops setup before any
                        // query, columns or actions are prepared.
                        namedList.Error = Properties.Resources.NamedList_EditModelEntityNameNotCorrect;
                        return;
                    }
                }

                // Lists driven by a script source skip query and entity resolution here.
                if (string.IsNullOrEmpty(namedList.List.ScriptSource))
                {
                    // Prefer the query over the model entity name.
                    if (!string.IsNullOrEmpty(namedList.List.Query))
                    {
                        // Setting `Query` fires `OnQueryChanged`, which clears `ExecutionError`
                        // and runs UpdateQuery. If that left an execution error, setup stops
                        // before the entity and columns are resolved.
                        namedList.Query = namedList.List.Query;
                        if (namedList.HasExecutionError)
                        {
                            return;
                        }

                        namedList.UpdateModelEntityForQuery();
                    }
                    else if (!string.IsNullOrEmpty(namedList.List.ModelEntityName))
                    {
                        namedList.UpdateModelEntityForModelEntityName();
                    }
                }

                if (namedList.List.AutoGenerateColumns)
                {
                    namedList.InternalList = BuildDefaultList(namedList.ModelEntity, namedList.DataContextConnection, namedList.AstStatement, namedList.List.AllowEdit, namedList.List.AllowDelete);
                    namedList.InternalList.EditFormName = namedList.List.EditFormName;
                }
                else
                {
                    // A hand-configured list is used as is, so its columns, view actions and
                    // actions come from the configuration.
                    namedList.InternalList = namedList.List;

                    namedList.ViewActions.Clear();
                    // View actions are matched against model actions by full or non-prefixed name,
                    // taking the first match. Unknown names are dropped, and each entry is keyed
                    // by its friendly name localized for the current UI culture.
                    namedList.InternalList.ViewActions.ToList().ForEach(v =>
                        {
                            var viewAction = namedList.DataContextConnection.DataContext.Model.Actions.FirstOrDefault(a => a.Name == v.Name || a.NonPrefixedName == v.Name);
                            if (viewAction != null)
                            {
                                namedList.ViewActions.Add(new KeyValuePair<string, ModelAction>(namedList.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(viewAction, Thread.CurrentThread.CurrentUICulture), viewAction));
                            }
                        });

                    // Action buttons
                    if (namedList.EditModelEntity != null)
                    {
                        // Action status is evaluated against the edit entity, not against the
                        // listed entity.
                        var context = new ModelActionContext { IDataContext = namedList.DataContextConnection.DataContext, ModelEntity = namedList.EditModelEntity };
                        // An explicit action list limits the buttons to those actions. Without
                        // one, the whole model action set is filtered instead.
                        if (namedList.InternalList.Actions != null && namedList.InternalList.Actions.Count > 0)
                        {
                            namedList.Actions.Clear();
                            foreach (var listAction in namedList.InternalList.Actions)
                            {
                                if (namedList.DataContextConnection.DataContext.Model.Actions.Contains(listAction.Name))
                                {
                                    var action = namedList.DataContextConnection.DataContext.Model.Actions[listAction.Name];
                                    var status = action.GetStatus(context);
                                    // Only actions executable for the edit entity are offered. A
                                    // name missing from the model is ignored.
                                    if (status == Status.Executable)
                                    {
                                        namedList.Actions.Add(action);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Every model action that is executable for the edit entity and marked
                            // to show in lists is offered.
                            namedList.DataContextConnection.DataContext.Model.Actions.Where(a =>
                                {
                                    var status = a.GetStatus(context);
                                    return (status == Status.Executable) && a.ShowInLists(namedList.DataContextConnection.DataContext);
                                }).ToList().ForEach(a => namedList.Actions.Add(a));
                        }
                    }

                    // This is computed only for configured lists. When `EditModelEntity` is null,
                    // `Actions` is not refilled above.
                    namedList.HasActions = namedList.Actions.Count() > 0;
                }
                
                // A list that names an entity but has no query gets the same default query text
                // that `BuildDefaultList` uses, after `InternalList` is in place. Assigning it
                // fires `OnQueryChanged`.
                if (string.IsNullOrEmpty(namedList.List.Query) && namedList.List.ModelEntityName != null)
                {
                    namedList.Query = string.Format("From I In {0}.Include(*) Select I", namedList.List.ModelEntityName);
                }
            }
            else
            {
                // A null `List` unbinds the grid, clearing the current item before the source.
                if (namedList.listDataGrid != null)
                {
                    namedList.listDataGrid.CurrentItem = null;
                    namedList.listDataGrid.ItemsSource = null;
                }
            }
        }

        /// <summary>
        /// Handles the QueryChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnQueryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            // Clearing the error first means `HasExecutionError` reflects only the new query's
            // outcome.
            namedList.ExecutionError = string.Empty;

            namedList.UpdateQuery();
        }

        /// <summary>
        /// Handles the ItemsChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            try
            {
                // A null `Items` value, which the other callbacks set when clearing, does nothing
                // here.
                if (namedList.Items != null)
                {
                    // If the list configuration equals null then we use an own created list.
                    if (namedList.Query == null)
                    {
                        // On this branch the items were supplied without a query, so the entity is
                        // derived from the items themselves.
                        namedList.UpdateModelEntityForItems();

                        if (namedList.List == null)
                        {
                            // Without a `List`, the default columns use null allow flags, so edit
                            // and delete depend on the entity being registered in the model.
                            namedList.InternalList = BuildDefaultList(namedList.ModelEntity, namedList.DataContextConnection, namedList.AstStatement, null, null);
                        }

                        // A named, hand-configured list reloads its configuration from the entity
                        // view and rebuilds the existing grid with it.
                        if (namedList.listDataGrid != null && namedList.List != null && !namedList.List.AutoGenerateColumns && !string.IsNullOrEmpty(namedList.ListName))
                        {
                            var entityView = namedList.DataContextConnection.DataContext.Model.EntityViews[namedList.ListName];
                            namedList.InternalList = (List)entityView.Configuration;

                            namedList.BuildDataGrid(true);
                        }
                    }

                    // No grid binding happens before the control is initialized.
                    if (namedList.initialized)
                    {
                        // A missing grid or a changed list needs a full view reload. Otherwise
                        // only the item source is swapped.
                        if (namedList.listDataGrid == null || namedList.listHasChanged)
                        {
                            namedList.ReloadAllViews();
                        }
                        else
                        {
                            // This is read before the source is cleared, so group descriptors are
                            // reloaded only if the grid was bound before.
                            bool useGroups = namedList.listDataGrid.ItemsSource != null;
                            
                            // The current item is cleared before the source so the grid holds no
                            // selection from the old items.
                            namedList.listDataGrid.CurrentItem = null;
                            namedList.listDataGrid.ItemsSource = null;
                            
                            // Create a new read only dependency entity object to avoid readonly issues
                            if (namedList.InternalList.EditMode == EditMode.PopupEditor)
                            {
                                // In popup-editor mode, each item is wrapped through
                                // DependencyEntityObject.Create with the data context, and the
                                // sequence is materialized into an array.
                                var dependencyEntityObjects = namedList.Items.Select(i => DependencyEntityObject.Create(i, namedList.DataContextConnection.DataContext)).ToArray();
                                namedList.listDataGrid.ItemsSource = dependencyEntityObjects;
                            }
                            else
                            {
                                namedList.listDataGrid.ItemsSource = namedList.Items;
                            }

                            if (useGroups)
                            {
                                namedList.LoadGroupDescriptorsFromDefinition();
                            }
                        }

                        // The custom full-text filter is added only when the grid has no filter
                        // descriptors. This keeps repeated item changes from adding it twice, but
                        // it is also skipped while other filters are present.
                        if (namedList.listDataGrid != null && namedList.listDataGrid.FilterDescriptors.Count == 0 && namedList.customFilterDescriptor != null)
                        {
                            namedList.listDataGrid.FilterDescriptors.Add(namedList.customFilterDescriptor);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during binding is stored as full exception text in `ExecutionError`.
                namedList.ExecutionError = ex.ToString();
            }
        }

        /// <summary>
        /// Handles the EditModelEntityChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnEditModelEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            // Actions are emptied on every edit entity change, and `OnListChanged` refills them
            // afterwards for configured lists.
            namedList.Actions.Clear();
            namedList.HasActions = false;

            if (namedList.EditModelEntity != null)
            {
                // A null permission result counts as permitted. When `EditModelEntity` is null,
                // both flags keep their previous values.
                namedList.hasInsertPermission = PermissionEvaluator.HasModelEntityPermission(namedList.DataContextConnection.DataContext, namedList.EditModelEntity, PermissionType.Insert) ?? true;
                namedList.hasDeletePermission = PermissionEvaluator.HasModelEntityPermission(namedList.DataContextConnection.DataContext, namedList.EditModelEntity, PermissionType.Delete) ?? true;
            }
        }

        /// <summary>
        /// Handles the ErrorChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            // A null or empty value clears `HasError`. As with any dependency property, the
            // callback fires only when the value actually changes.
            namedList.HasError = !string.IsNullOrEmpty((string)e.NewValue);
            if (namedList.HasError)
            {
                Tracing.Instance.ReportError(namedList.Error, namedList.TracingContext);
            }
        }

        /// <summary>
        /// Handles the ExecutionErrorChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnExecutionErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;
            // The same pattern as for `Error`: any non-empty text is reported to tracing with this
            // control's context.
            namedList.HasExecutionError = !string.IsNullOrEmpty((string)e.NewValue);
            if (namedList.HasExecutionError)
            {
                Tracing.Instance.ReportError(namedList.ExecutionError, namedList.TracingContext);
            }
        }

        /// <summary>
        /// Handles the FullTextFilterValueChanged event of the NamedList control.
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnFullTextFilterValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedList namedList = (NamedList)d;

            // Without a custom filter descriptor, the new value is not stored anywhere by this
            // callback.
            if (namedList.customFilterDescriptor != null)
            {
                namedList.customFilterDescriptor.FilterValue = e.NewValue.ToString();
            }
        }

        /// <summary>
        /// Creates the export filter form definition.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <param name="dataContextConnection">The data context connection.</param>
        /// <returns>The export filter form.</returns>
        private static Form CreateExportFilterFormDefinition(Form form, DataContextConnection dataContextConnection)
        {
            // The result is always one tab holding one section with one column. A null form yields
            // just that empty skeleton.
            Form exportForm = new Form();
            Tab exportTab = new Tab();
            Section exportSection = new Section();
            SectionColumn exportSectionColumn = new SectionColumn();

            exportForm.Tabs.Add(exportTab);
            exportTab.Sections.Add(exportSection);
            exportSection.SectionColumns.Add(exportSectionColumn);

            if (form != null)
            {
                foreach (var tab in form.Tabs)
                {
                    foreach (var section in tab.Sections)
                    {
                        foreach (var sectionColumn in section.SectionColumns)
                        {
                            foreach (var cell in sectionColumn.Fields)
                            {
                                // Bound cells from all tabs, sections and columns are copied in
                                // order into the single column, and other cell types are skipped.
                                var boundCell = cell as BoundCell;
                                if (boundCell != null)
                                {
                                    var field = new BoundCell();
                                    // A header starting with "=" is an expression. It is compiled
                                    // without the leading "=" against the model, then evaluated
                                    // once with the data context's environment, so the export
                                    // field gets fixed text.
                                    if (!string.IsNullOrEmpty(boundCell.Header) && boundCell.Header.StartsWith("="))
                                    {
                                        field.Header = ExpressionCompiler.CompileEnvironmentExpression<string>(boundCell.Header.Substring(1), dataContextConnection.DataContext.Model, false, null, null).Function(null, dataContextConnection.DataContext.Environment, null);
                                    }
                                    else
                                    {
                                        field.Header = boundCell.Header;
                                    }

                                    // Only content and filter parameter name are carried over
                                    // besides the header, so settings such as hyperlinks are not
                                    // copied.
                                    field.Content = boundCell.Content;
                                    field.FilterParameterName = boundCell.FilterParameterName;
                                    exportSectionColumn.Fields.Add(field);
                                }
                            }
                        }
                    }
                }
            }

            return exportForm;
        }
    }
}
