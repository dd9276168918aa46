/*
 * Code-behind for the object explorer panel. The constructor takes its view model through
 * composition, wires up the connection selector and the tree, and routes administration commands
 * to handlers. Each CommandBinding pairs an execute handler, which calls ObjectExplorerViewModel,
 * the shell application or the catalog's AdministrationViewModel, with a CanExecute check. Most
 * creation commands are enabled only while the selected connection is a server context. A
 * right-click selects the node under the pointer, and wheel input on the tree scrolls the outer
 * scroll viewer. Impersonation picks a user from a list dialog and then impersonates that user on
 * one or more connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Commands;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    public partial class ObjectExplorerView : UserControl
    {
        /// <summary>
        /// Built by the composition container, which supplies the view model instance.
        /// </summary>
        [ImportingConstructor]
        public ObjectExplorerView(ObjectExplorerViewModel model)
        {
            this.ViewModel = model;
            // ResetToDefaultCommandTarget runs after the assignment, so it resets to this view.
            this.ViewModel.DefaultCommandTarget = this;
            this.ViewModel.ResetToDefaultCommandTarget();
            // Registered before InitializeComponent so that XAML lookups of the ViewModel resource
            // can resolve while the markup loads.
            this.Resources.Add("ViewModel", model);
            this.InitializeComponent();
            this.DataContext = model;

            // A zero delay lets tree nodes expand at once when something is dragged over them.
            this.ObjectExplorerTree.DropExpandDelay = new TimeSpan(0, 0, 0);

            ObjectExplorerTree.MouseRightButtonDown += new MouseButtonEventHandler(ObjectExplorerTree_MouseRightButtonDown);

            DataContextConnectionsComboBox.SelectionChanged += (sender, e) =>
            {
                AutoCompleteComboBox selector = (AutoCompleteComboBox)sender;

                // A null selection leaves SelectedValue as it was. Otherwise the selected item
                // itself becomes the value.
                if (selector.SelectedItem != null)
                {
                    selector.SelectedValue = selector.SelectedItem;
                }                
            };

            // The command parameter carries the target item to the view model, both for the check
            // and for the action.
            this.DeleteCommandBinding = new CommandBinding(DaldaViaCommands.DeleteItem,
                (o, e) => { model.Delete(e.Parameter); },
                (o, e) => { e.CanExecute = model.CanDelete(e.Parameter); });

            this.EditCommandBinding = new CommandBinding(DaldaViaCommands.Edit,
               (o, e) => { this.ViewModel.Edit(e.Parameter); },
               (o, e) => { e.CanExecute = this.ViewModel.CanEdit(e.Parameter); });

            this.UpdateModelCommandBinding = new CommandBinding(DaldaViaCommands.UpdateModel,
               (o, e) => { this.ViewModel.DataContextChanged(); },
               (o, e) => { e.CanExecute = true; });

            ObjectExplorerTree.MouseRightButtonDown += (sender, e) =>
            {
                // Select the currently pointed node (as otherwise, the right click action would work on the previously selected node)
                var selectedItem = (from i in this.ChildrenOfType<RadTreeViewItem>()
                                    where i.IsMouseOver
                                    select i).LastOrDefault();

                // Parent items also report IsMouseOver when the pointer is over a child, so the
                // query can match several items and the last match is taken. No match, as on empty
                // space, leaves the selection unchanged.
                if (selectedItem == null)
                {
                    return;
                }

                selectedItem.Focus();
                ObjectExplorerTree.SelectedItem = selectedItem;
            };

            // handledEventsToo is true so that wheel events already handled inside the tree still
            // scroll RootScrollViewer.
            ObjectExplorerTree.AddHandler(RadTreeView.MouseWheelEvent, new MouseWheelEventHandler(OnMouseWheel), true);

            // Command Bindings
            this.ObjectExplorerTree.CommandBindings.Add(DeleteCommandBinding);
            this.ObjectExplorerTree.CommandBindings.Add(EditCommandBinding);
            this.ObjectExplorerTree.CommandBindings.Add(UpdateModelCommandBinding);
            // UpdateModel is bound on the tree, on this view and, below, on the administration
            // view, so it is handled when raised in any of them.
            this.CommandBindings.Add(UpdateModelCommandBinding);
            this.RegisterCommandBindings();

            AdministrationView view = CompositionCatalog.Current.GetExportedValue<AdministrationView>();
            view.CommandBindings.Add(UpdateModelCommandBinding);
        }

        /// <summary>
        /// The imported view model, which is also registered as the ViewModel resource and used as
        /// the DataContext.
        /// </summary>
        public ObjectExplorerViewModel ViewModel { get; private set; }

        public CommandBinding DeleteCommandBinding { get; private set; }
        
        public CommandBinding EditCommandBinding { get; private set; }

        public CommandBinding UpdateModelCommandBinding { get; private set; }

        /// <summary>
        /// Selects the TreeViewItem that contains the clicked element, if there is one. A click
        /// outside any such item does nothing.
        /// </summary>
        void ObjectExplorerTree_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var originalSource = e.OriginalSource as DependencyObject;

            if (originalSource != null)
            {
                var tvi = originalSource.FindAncestor(typeof(TreeViewItem)) as TreeViewItem;
                if (tvi != null)
                {
                    tvi.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Commands for new entities, forms, lists, actions, named set definitions and cultures,
        /// for setting the default culture and for editing permissions are enabled only while the
        /// selected connection is a server context. Module, TCQL, script and Open commands are
        /// always enabled. All of these bindings are attached to this view, so they serve routed
        /// commands raised within it.
        /// </summary>
        private void RegisterCommandBindings()
        {
            // Administration
            CommandBinding newEntityCommandBinding = new CommandBinding(AdministrationCommands.NewEntity, (o, e) => { ViewModel.CreateEntity(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });
            CommandBinding newFormCommandBinding = new CommandBinding(AdministrationCommands.NewForm, (o, e) => { ViewModel.CreateForm(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });
            CommandBinding newListCommandBinding = new CommandBinding(AdministrationCommands.NewList, (o, e) => { ViewModel.CreateList(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });
            CommandBinding newActionCommandBinding = new CommandBinding(AdministrationCommands.NewAction, (o, e) => { ViewModel.CreateAction(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });
            CommandBinding newModuleCommandBinding = new CommandBinding(AdministrationCommands.NewModule, (o, e) => { ViewModel.CreateModule(); }, (o, e) => { e.CanExecute = true; });
            CommandBinding newNamedSetDefinitionCommandBinding = new CommandBinding(AdministrationCommands.NewNamedSetDefinition, (o, e) => { ViewModel.CreateNamedSetDefinition(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });
            CommandBinding newCultureCommandBinding = new CommandBinding(AdministrationCommands.NewCulture, (o, e) => { ViewModel.CreateCulture(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });
            // The parameter is passed with as Culture, so a parameter of any other type arrives as
            // null.
            CommandBinding setAsDefaultCultureCommandBinding = new CommandBinding(AdministrationCommands.SetAsDefaultCulture, (o, e) => { ViewModel.SetAsDefaultCulture(e.Parameter as Culture); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });

            CommandBinding beginImpersonateCommandBinding = new CommandBinding(
                AdministrationCommands.BeginImpersonate,
                (o, e) =>
                {
                    // A WCF connection is impersonated on its own. Otherwise the default
                    // connection hosts the user list, and impersonation covers every
                    // SilverlightOut or Local connection.
                    DataContextConnection defaultDataContextConnection = null;
                    DataContextConnection[] dataContextConnections = null;
                    if (ViewModel.SelectedDataContextConnection.ConnectionType == ConnectionType.WCF)
                    {
                        defaultDataContextConnection = ViewModel.SelectedDataContextConnection;
                        dataContextConnections = new DataContextConnection[] { defaultDataContextConnection };
                    }
                    else
                    {
                        defaultDataContextConnection = DataContextConnections.Default;
                        dataContextConnections = DataContextConnections.Current.Where(d => d.ConnectionType == ConnectionType.SilverlightOut || d.ConnectionType == ConnectionType.Local).ToArray();
                    }
                    // Width is 800 or 100 less than the primary screen width, whichever is
                    // smaller: 800 on a screen 1024 wide, and 700 on a screen 800 wide.
                    ModalWindow window = new ModalWindow { Width = Math.Min(800, SystemParameters.PrimaryScreenWidth - 100), Height = 600 };
                    ListDialogView listDialogView = CompositionCatalog.Current.GetExportedValue<ListDialogView>();
                    listDialogView.Model.DataContextConnection = defaultDataContextConnection;
                    bool defaultListDefined = defaultDataContextConnection.DataContext.Model.EntityViews.Contains(ObjectExplorerView.DefaultImpersonationUserListName);
                    if (defaultListDefined)
                    {
                        listDialogView.Model.List = defaultDataContextConnection.DataContext.Model.EntityViews[ObjectExplorerView.DefaultImpersonationUserListName].Configuration as DaldaVia.Data.DataModel.View.List;
                    }
                    else
                    {
                        listDialogView.Model.List = new DaldaVia.Data.DataModel.View.List() { AutoGenerateColumns = true, ModelEntityName = "APP_UserDetail", AllowEdit = true, AllowDelete = true };
                    }
                    window.Content = listDialogView;
                    window.ShowDialog();
                    // DialogResult is nullable, so only an explicit true continues. Cancelling,
                    // closing the window, or confirming with no row selected starts nothing.
                    if (window.DialogResult.HasValue && window.DialogResult.Value)
                    {
                        if (listDialogView.Model.SelectedItem != null)
                        {
                            // The account id comes from USR_AccountUuid on rows of the configured
                            // list, or from the UserAccount relation identifier on APP_UserDetail
                            // rows. A missing id shows an error instead of impersonating.
                            Guid? userAccountId = defaultListDefined ? listDialogView.Model.SelectedItem.GetMember("USR_AccountUuid") as Guid? : listDialogView.Model.SelectedItem.RelationIdentifiers["UserAccount"];
                            
                            if (userAccountId != null)
                            {                               
                                DaldaViaApplication.Current.BeginImpersonate(userAccountId.Value, dataContextConnections);
                            }
                            else
                            {
                                ErrorDialog.ShowErrorMessage(
                                    Modules.Administration.Properties.Resources.ObjectExplorer_BadImpersonationUserTitle,
                                    Modules.Administration.Properties.Resources.ObjectExplorer_BadImpersonationUserDetail
                                    );                                
                            }
                        }
                    }
                },
                (o, e) => { e.CanExecute = DaldaViaApplication.Current.ImpersonatedUser == null; });

            // Begin and end exclude each other: begin is enabled only when no user is
            // impersonated, and end only when one is.
            CommandBinding endImpersonateCommandBinding = new CommandBinding(
                AdministrationCommands.EndImpersonate,
                (o, e) => { DaldaViaApplication.Current.EndImpersonate(); },
                (o, e) => { e.CanExecute = DaldaViaApplication.Current.ImpersonatedUser != null; });

            // The new TCQL view starts on the connection selected in the explorer and is handed to
            // AddWindowEvent subscribers. The script commands below follow the same pattern.
            CommandBinding newTCQLStatementCommandBinding = new CommandBinding(AdministrationCommands.NewTCQLStatement, (o, e) =>
                {
                    TcqlView tcqlView = CompositionCatalog.Current.GetExportedValue<TcqlView>();
                    tcqlView.ViewModel.DataContextConnection = this.ViewModel.SelectedDataContextConnection;
                    EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(tcqlView);
                }, (o, e) => { e.CanExecute = true; });

            // Opening existing statements, scripts and files is delegated to the administration
            // view model, which is resolved from the catalog when the command executes.
            CommandBinding openTCQLStatementCommandBinding = new CommandBinding(AdministrationCommands.OpenTCQLStatement, (o, e) => { CompositionCatalog.Current.GetExportedValue<AdministrationViewModel>().OpenTCQLStatement(); }, (o, e) => { e.CanExecute = true; });


            CommandBinding newScriptCommandBinding = new CommandBinding(AdministrationCommands.NewScript, (o, e) =>
            {
                ScriptView scriptView = CompositionCatalog.Current.GetExportedValue<ScriptView>();
                scriptView.ViewModel.DataContextConnection = this.ViewModel.SelectedDataContextConnection;
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(scriptView);
            }, (o, e) => { e.CanExecute = true; });
            CommandBinding openScriptCommandBinding = new CommandBinding(AdministrationCommands.OpenScript, (o, e) => { CompositionCatalog.Current.GetExportedValue<AdministrationViewModel>().OpenPythonScript(); }, (o, e) => { e.CanExecute = true; });

            // ApplicationCommands.Open is the standard WPF command, so its Ctrl+O gesture reaches
            // this binding when raised within the view.
            CommandBinding openCommandBinding = new CommandBinding(ApplicationCommands.Open, (o, e) => { CompositionCatalog.Current.GetExportedValue<AdministrationViewModel>().Open(); }, (o, e) => { e.CanExecute = true; });
            
            CommandBinding editPermissionsCommandBinding = new CommandBinding(AdministrationCommands.EditPermissions, (o, e) => { ViewModel.EditPermissions(); }, (o, e) => { e.CanExecute = ViewModel.SelectedDataContextIsServerContext; });

            this.CommandBindings.Add(newTCQLStatementCommandBinding);
            this.CommandBindings.Add(openTCQLStatementCommandBinding);
            this.CommandBindings.Add(newScriptCommandBinding);
            this.CommandBindings.Add(openScriptCommandBinding);
            this.CommandBindings.Add(openCommandBinding);
            this.CommandBindings.Add(editPermissionsCommandBinding);
            this.CommandBindings.Add(newEntityCommandBinding);
            this.CommandBindings.Add(newFormCommandBinding);
            this.CommandBindings.Add(newListCommandBinding);
            this.CommandBindings.Add(newActionCommandBinding);
            this.CommandBindings.Add(newModuleCommandBinding);
            this.CommandBindings.Add(newNamedSetDefinitionCommandBinding);
            this.CommandBindings.Add(newCultureCommandBinding);
            this.CommandBindings.Add(setAsDefaultCultureCommandBinding);
            this.CommandBindings.Add(beginImpersonateCommandBinding);
            this.CommandBindings.Add(endImpersonateCommandBinding);

            // ControlActions
            CommandBinding executeActionCommandBinding = new CommandBinding(DaldaViaCommands.ExecuteAction, this.ViewModel.ExecuteActionCommand, this.ViewModel.CanExecuteActionCommand);
            // The Execute and CanExecute handlers are taken directly from the view model rather
            // than wrapped in lambdas.
            this.CommandBindings.Add(executeActionCommandBinding);
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Delta is positive when the wheel turns away from the user, so it is negated. One
            // standard notch of 120 lowers the offset by 120 and scrolls up.
            int deltaVertical = -e.Delta;
            this.RootScrollViewer.ScrollToVerticalOffset(this.RootScrollViewer.VerticalOffset + deltaVertical);
        }

        /// <summary>
        /// The name looked up in the chosen connection's model EntityViews when picking a user to
        /// impersonate.
        /// </summary>
        public static readonly string DefaultImpersonationUserListName = "APP_DefaultUserDetailList";

    }
}
