/*
 * Backs an administration explorer for one data context connection at a time. It keeps observable
 * collections of entities, system entities, lists, forms, actions, UI modules, named set
 * definitions, cultures and permissions, and sends create, edit, delete and script requests to
 * editor views that it publishes through AddWindowEvent. Choosing a connection initializes it on a
 * background task and then calls DataContextChanged on the UI thread, which refreshes
 * localizations and the model and refills the collections through dispatcher work. Changes to the
 * model are made on the object returned by GetWritableModel and then go through SaveModel and
 * RefreshModel, after which an event is published. Other subscribers, this class among them,
 * reload when they receive it. Most operations that change the model check that the connection is
 * a Database or Server connection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Database;
using DaldaVia.Data.Export.Model;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.CreateDialogs;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
using ModelElement = DaldaVia.Data.DataModel.ModelElement;
using ModelEntity = DaldaVia.Data.DataModel.ModelEntity;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Because MEF shares one instance, every importer sees the same collections and the same
    /// selected connection, and the event subscriptions in the constructor are made once per
    /// container instance.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class ObjectExplorerViewModel : DocumentViewModel
    {
        #region Properties
        #region ICommand Properties
        /// <summary>
        /// Enabled only for a non-null ModelEntity whose IsFullPersistBehavior is true. DisplayList
        /// repeats the same persist check before it opens a list.
        /// </summary>
        public ICommand DisplayListCommand { get; private set; }
        /// <summary>
        /// Builds a script from the selected model element and opens it in a script window. It runs
        /// ViewScript, which handles entities, entity views, actions and named set definitions.
        /// </summary>
        public ICommand ViewScriptCommand { get; private set; }
        /// <summary>
        /// Opens the runtime list for an EntityView. ViewList ignores any other element kind.
        /// </summary>
        public ICommand ViewListCommand { get; private set; }
        #endregion

        /// <summary>
        /// The setter must run before the first model reload finishes. The dispatched part of
        /// DataContextChanged dereferences AdministrationModule.AdministrationRibbonTab, and a null
        /// value would throw inside that dispatched action.
        /// </summary>
        private AdministrationModule administrationModule;
        public AdministrationModule AdministrationModule
        {
            get
            {
                return this.administrationModule;
            }
            set
            {
                // PropertyChanged is raised only when the reference changes, so setting the same
                // module again does not notify bindings.
                if (this.administrationModule != value)
                {
                    this.administrationModule = value;
                    this.OnPropertyChanged("AdministrationModule");
                }
            }
        }
        /// <summary>
        /// ExecuteActionCommand and CanExecuteActionCommand act only while this equals
        /// DefaultCommandTarget. Any other target leaves routed action commands unhandled here.
        /// </summary>
        private UIElement commandTarget;
        public UIElement CommandTarget
        {
            get
            {
                return this.commandTarget;
            }
            set
            {
                if (this.commandTarget != value)
                {
                    this.commandTarget = value;
                    this.OnPropertyChanged("CommandTarget");
                }
            }
        }
        /// <summary>
        /// The value that ResetToDefaultCommandTarget restores to CommandTarget. It is the
        /// reference the action command handlers compare against.
        /// </summary>
        public UIElement DefaultCommandTarget { get; set; }
        /// <summary>
        /// Wraps each ModelEntityBase from GetEntities in an ObjectExplorerEntity.
        /// DataContextChanged rebuilds the collection in full, and Entities_CollectionChanged then
        /// patches it as the model's entity collection changes.
        /// </summary>
        public ObservableCollection<ObjectExplorerEntity> Entities { get; private set; }
        /// <summary>
        /// Filled from Model.SystemEntities only during a full reload in DataContextChanged. Unlike
        /// Entities, it is not patched incrementally.
        /// </summary>
        public ObservableCollection<ObjectExplorerEntity> SystemEntities { get; private set; }
        /// <summary>
        /// Lists and Forms both come from Model.EntityViews. UpdateViews splits them by comparing
        /// TypeName with the full type name of List or Form and orders each by Name.
        /// </summary>
        [CLSCompliant(false)]
        public ObservableCollection<EntityView> Lists { get; private set; }
        [CLSCompliant(false)]
        public ObservableCollection<EntityView> Forms { get; private set; }
        /// <summary>
        /// Refilled by UpdateActions in name order. It holds the model's own ModelAction instances,
        /// not wrappers.
        /// </summary>
        [CLSCompliant(false)]
        public ObservableCollection<ModelAction> Actions { get; private set; }
        /// <summary>
        /// Holds the UIModule objects returned by a query rather than model metadata. UpdateModules
        /// refills it in ascending SortOrder, and DeleteModule calls UpdateModules directly after
        /// it removes a module.
        /// </summary>
        [CLSCompliant(false)]
        public ObservableCollection<ObjectExplorerModuleViewModel> Modules { get; private set; }
        [CLSCompliant(false)]
        public ObservableCollection<NamedSetDefinition> NamedSetDefinitions { get; private set; }
        /// <summary>
        /// Ordered by InvariantFriendlyName when DataContextChanged refills it, so a culture added
        /// later shows up in sorted position only after the next full reload.
        /// </summary>
        [CLSCompliant(false)]
        public ObservableCollection<Culture> Cultures { get; private set; }
        [CLSCompliant(false)]
        public ObservableCollection<Permission> Permissions { get; private set; }
        /// <summary>
        /// A Telerik DelegateCommand whose predicate always returns true. It opens the localization
        /// editor for the selected connection.
        /// </summary>
        public ICommand EditLocalizationsCommand { get; private set; }
        /// <summary>
        /// Assigned only inside the success continuation of the setter, after initialization
        /// succeeded and a DataContext exists. Until then, reads return the previous connection.
        /// </summary>
        private DataContextConnection selectedDataContextConnection;
        public DataContextConnection SelectedDataContextConnection
        {
            get
            {
                return this.selectedDataContextConnection;
            }
            set
            {
                // Assigning null does nothing: the selection is not cleared, no notification is
                // raised and the collections are left as they are.
                if (value != null)
                {
                    // Registers a busy label. Both continuations below remove it with the same
                    // text, so the label disappears whether the work completes or faults.
                    this.AddJob("Opening Data Context");

                    var context = new
                    {
                        connection = value // pass for later usage, because the value in selectedDataContextConnection within the action could change, if connect to another database is called very fast after each other
                    };

                    // If Initialize returns false the task still completes normally. The success
                    // continuation then finds Initialized false, removes the job and leaves the
                    // selection unchanged.
                    var task = Task.Factory.StartNew(() =>
                    {
                        if (!context.connection.Initialized && !context.connection.Initialize(true, false, true))
                            return;

                        // The full data context's model is refreshed on the background thread
                        // before the UI thread reads DataContext and the model in
                        // DataContextChanged.
                        context.connection.FullDataContext.RefreshModel();
                    });

                    // TaskScheduler.FromCurrentSynchronizationContext throws when the calling
                    // thread has no synchronization context. The setter, including the call from
                    // the constructor, must therefore run on the UI thread, and this continuation
                    // runs back on it.
                    task.ContinueWith(t =>
                    {
                        try
                        {
                            this.RemoveJob("Opening Data Context");
                            if (context.connection.Initialized)
                            {
                                IDataContext currentContext = context.connection.DataContext;
                                // A connection that initialized without producing a DataContext is
                                // not selected. The previous selection and its collections remain
                                // in place.
                                if (currentContext != null)
                                {
                                    this.selectedDataContextConnection = value;
                                    // DataContextChanged runs before PropertyChanged is raised. It
                                    // copies the new selection into the base DataContextConnection
                                    // and starts the reload, and only then do bindings hear about
                                    // the change.
                                    this.DataContextChanged();
                                    this.OnPropertyChanged("SelectedDataContextConnection");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures during the UI-side update are shown but not logged here.
                            // The fault path below logs before it shows.
                            ErrorDialog.ShowErrorMessage(ex);
                        }
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

                    // Runs only when the background task faulted. t.Exception is an
                    // AggregateException, and its InnerException is the first exception thrown by
                    // the initialize or refresh code.
                    task.ContinueWith(t =>
                    {
                        this.RemoveJob("Opening Data Context");
                        Exception ex = t.Exception.InnerException;
                        Logger.Write(LogLevel.Error, ex);

                        // The match ignores case because of ToLower. For example, an inner message
                        // such as "Database is LOCKED" is shown as a plain message and the method
                        // returns, while any other fault goes to the full error dialog.
                        if (ex.InnerException != null && ex.InnerException.Message.ToLower().Contains("is locked"))
                        {
                            ErrorDialog.ShowMessage(ex.InnerException.Message);
                            return;
                        }

                        ErrorDialog.ShowErrorMessage(ex);
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// True only for Database and Server connection types, and false when nothing is selected.
        /// Many methods below repeat the same two-type test inline instead of reading this
        /// property.
        /// </summary>
        public bool SelectedDataContextIsServerContext
        {
            get
            {
                return SelectedDataContextConnection != null && (SelectedDataContextConnection.ConnectionType == ConnectionType.Database || SelectedDataContextConnection.ConnectionType == ConnectionType.Server);
            }
        }

        #endregion

        #region Static Methods
        /// <summary>
        /// Shared by every operation that refuses to change the model on a connection that is
        /// neither Database nor Server.
        /// </summary>
        public static void AlertUserModelChangesOnlyAllowedOnServer()
        {
            ErrorDialog.ShowMessage(Properties.Resources.ObjectExplorer_ModelChangesOnlyAllowedOnServer);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Creates empty collections, wires the event subscriptions and commands, and then selects
        /// the first known connection. Because the setter works asynchronously, the constructor
        /// returns before any model data has been loaded.
        /// </summary>
        public ObjectExplorerViewModel()
        {
            // The payload of a CultureUpdatedEvent is ignored. Every such event triggers a full
            // reload through DataContextChanged.
            EventAggregator.Instance.GetEvent<CultureUpdatedEvent>().Subscribe(o => this.DataContextChanged());

            this.Entities = new ObservableCollection<ObjectExplorerEntity>();
            this.SystemEntities = new ObservableCollection<ObjectExplorerEntity>();
            this.Lists = new ObservableCollection<EntityView>();
            this.Forms = new ObservableCollection<EntityView>();
            this.Actions = new ObservableCollection<ModelAction>();
            this.Modules = new ObservableCollection<ObjectExplorerModuleViewModel>();
            this.NamedSetDefinitions = new ObservableCollection<NamedSetDefinition>();
            this.Cultures = new ObservableCollection<Culture>();
            this.Permissions = new ObservableCollection<Permission>();

            // ViewsChangedEvent, ActionsChangedEvent and ModulesChangedEvent each refresh only
            // their own collection. DisplayScriptEvent opens its payload text in a script window.
            EventAggregator.Instance.GetEvent<Events.ViewsChangedEvent>().Subscribe(this.ViewsChanged);
            EventAggregator.Instance.GetEvent<Events.ActionsChangedEvent>().Subscribe(this.ActionsChanged);
            EventAggregator.Instance.GetEvent<ModulesChangedEvent>().Subscribe(this.ModulesChanged);
            EventAggregator.Instance.GetEvent<DisplayScriptEvent>().Subscribe(this.OpenScriptWindow);

            // The canExecute lambda receives the command parameter. A parameter that is null or
            // not full-persist disables the command.
            this.DisplayListCommand = new DelegateCommand<ModelEntity>(me => me != null && me.IsFullPersistBehavior, this.DisplayList);
            this.ViewScriptCommand = new DelegateCommand<ModelElement>(this.ViewScript);
            this.ViewListCommand = new DelegateCommand<ModelElement>(this.ViewList);

            // If DataContextConnections.Current is empty, FirstOrDefault yields null, which the
            // setter ignores. The explorer then starts with all collections empty.
            this.SelectedDataContextConnection = DataContextConnections.Current.FirstOrDefault();

            // The handler ignores its parameter. It opens the localization editor for whatever
            // connection is selected when the command runs.
            this.EditLocalizationsCommand = new Telerik.Windows.Controls.DelegateCommand(this.EditLocalizations, f => true);
        }
        #endregion

        #region Non-Static Methods
        /// <summary>
        /// Hands routed commands back to the default target.
        /// </summary>
        public void ResetToDefaultCommandTarget()
        {
            this.CommandTarget = this.DefaultCommandTarget;
            // Forces WPF to requery CanExecute for every command. CanExecuteActionCommand depends
            // on CommandTarget, so its result can change immediately after this.
            CommandManager.InvalidateRequerySuggested();
        }
        #region Models
        #region Views
        /// <summary>
        /// Asks for a form name and entity in a modal dialog and then opens a form editor. The
        /// editor gets a new EntityView with a default configuration built for the chosen entity.
        /// Nothing is saved to the model here: the editor is marked as changed and the form is
        /// persisted from there.
        /// </summary>
        public void CreateForm()
        {
            try
            {
                // Requires a selected connection. A null selection throws a NullReferenceException
                // that the outer catch logs and shows.
                if (this.SelectedDataContextConnection.ConnectionType != ConnectionType.Database && this.SelectedDataContextConnection.ConnectionType != ConnectionType.Server)
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }

                // Get name of new view
                var newFormView = CompositionCatalog.Current.GetExportedValue<NewFormView>();
                newFormView.Model.DataContextConnection = this.SelectedDataContextConnection;
                var window = new ModalWindow { Width = 500, Height = 300, Content = newFormView, Title = Administration.Properties.Resources.ObjectExplorer_NewForm };
                window.ShowDialog();

                // DialogResult is a bool?, so both null (window closed without a choice) and false
                // count as cancel and nothing else happens.
                if (window.DialogResult != null && (bool)window.DialogResult)
                {
                    // The connection is read again after the dialog closes, and this value is then
                    // used for the editor, the default configuration and the entity lookup.
                    var activeConnection = this.SelectedDataContextConnection;

                    var formEditor = CompositionCatalog.Current.GetExportedValue<FormEditorView>();
                    formEditor.ViewModel.Prepare(activeConnection);
                    var newFormEditorViewModel = (FormEditorViewModel)formEditor.Model;
                    // TargetEntity is looked up by name in the connection's current DataContext
                    // model instead of reusing the dialog's ModelEntity object, so the view points
                    // at the instance held by the live model.
                    EntityView newForm = new EntityView() { Name = newFormView.Model.FormName, Configuration = NamedForm.BuildDefaultForm(newFormView.Model.ModelEntity, activeConnection), TargetEntity = activeConnection.DataContext.Model.Entities[newFormView.Model.ModelEntity.Name] };
                    formEditor.EntityView = newForm;
                    // Marking the editor as changed makes it treat the unsaved new form as pending
                    // work.
                    formEditor.Model.HasChanges = true;

                    // Focuses the editor once it is loaded into the window layout, so keyboard
                    // input goes to the new document. The same handler is added to most editors
                    // opened below.
                    formEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                    EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(formEditor);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Builds a new UIModule data object from the dialog values and opens it in a module editor
        /// marked as changed. This method has no server check and no try/catch, so exceptions reach
        /// the caller.
        /// </summary>
        public void CreateModule()
        {
            // Captured before the modal dialog, so the editor and the new object use the
            // connection that was selected when the command started, even if the selection changes
            // while the dialog is open.
            var activeConnection = this.SelectedDataContextConnection;

            // Get name of new module
            NewModuleView newModuleView = CompositionCatalog.Current.GetExportedValue<NewModuleView>();
            ModalWindow window = new ModalWindow { Width = 500, Height = 350, Content = newModuleView, Title = Administration.Properties.Resources.ObjectExplorer_NewModule };

            window.ShowDialog();
            if (window.DialogResult != null && (bool)window.DialogResult)
            {
                var moduleEditor = CompositionCatalog.Current.GetExportedValue<ModuleEditorView>();
                moduleEditor.Model.DataContextConnection = activeConnection;

                // Requires the model to contain an entity named UIModule. The object is created in
                // memory only; it is stored when the editor saves it.
                var newModule = activeConnection.DataContext.Model.Entities["UIModule"].CreateEntityObject<EntityObject>();
                newModule.SetMember("UIModuleName", newModuleView.Model.UIModuleName);
                newModule.SetMember("UIModuleInvariantFriendlyName", newModuleView.Model.UIModuleInvariantFriendlyName);
                newModule.SetMember("UIModuleTypeName", newModuleView.Model.UIModuleType);
                newModule.SetMember("Configuration", string.Empty);
                // New modules start with an empty configuration and a sort order of 1.
                newModule.SetMember("SortOrder", 1);

                moduleEditor.ViewModel.UIModule = newModule;
                moduleEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                moduleEditor.Model.HasChanges = true;
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(moduleEditor);
            }
        }

        /// <summary>
        /// Same flow as CreateForm, but it builds a default list configuration and opens a list
        /// editor.
        /// </summary>
        public void CreateList()
        {
            try
            {
                if (this.SelectedDataContextConnection.ConnectionType != ConnectionType.Database && this.SelectedDataContextConnection.ConnectionType != ConnectionType.Server)
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }

                // Get name of new view
                var newListView = CompositionCatalog.Current.GetExportedValue<NewListView>();
                // Captured before the dialog and passed both to the dialog and to the editor, so
                // both work against the same connection.
                var activeConnection = this.SelectedDataContextConnection;

                newListView.Model.DataContextConnection = activeConnection;
                var window = new ModalWindow { Width = 500, Height = 300, Content = newListView, Title = Administration.Properties.Resources.ObjectExplorer_NewList };
                window.ShowDialog();
                if (window.DialogResult != null && (bool)window.DialogResult)
                {
                    var viewEditor = CompositionCatalog.Current.GetExportedValue<ListEditorView>();
                    viewEditor.ViewModel.Prepare(activeConnection);
                    // As with forms, the target entity is resolved by name in the active
                    // connection's model, and the configuration comes from
                    // NamedList.BuildDefaultList.
                    EntityView newView = new EntityView() { Name = newListView.Model.ViewName, Configuration = NamedList.BuildDefaultList(newListView.Model.ModelEntity, activeConnection), TargetEntity = activeConnection.DataContext.Model.Entities[newListView.Model.ModelEntity.Name] };
                    viewEditor.EntityView = newView;
                    viewEditor.Model.HasChanges = true;
                    viewEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                    EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(viewEditor);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Opens an entity editor for a new, user-owned ModelEntity. It seeds the default culture's
        /// localization from the dialog before the editor is shown. The entity is not added to the
        /// model here.
        /// </summary>
        public void CreateEntity()
        {
            try
            {
                if (this.SelectedDataContextConnection.ConnectionType != ConnectionType.Database && this.SelectedDataContextConnection.ConnectionType != ConnectionType.Server)
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }

                // Get name of new entity
                var newEntityView = CompositionCatalog.Current.GetExportedValue<NewEntityView>();
                newEntityView.Model.DataContextConnection = this.SelectedDataContextConnection;

                var window = new ModalWindow { Width = 500, Height = 300, Content = newEntityView, Title = Administration.Properties.Resources.ObjectExplorer_NewEntity };
                window.ShowDialog();

                if (window.DialogResult != null && (bool)window.DialogResult)
                {
                    var activeConnection = this.SelectedDataContextConnection;
                    var modelEntityEditor = CompositionCatalog.Current.GetExportedValue<ModelEntityEditorView>();
                    // Prepare binds the editor to the connection before Entity is set. The
                    // localization grid read below is reached through that prepared view model.
                    modelEntityEditor.ViewModel.Prepare(activeConnection);

                    modelEntityEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                    // Failures while filling in the new entity and its localization are logged and
                    // shown here and do not reach the outer handler.
                    try
                    {
                        // The entity's name is also used as its invariant friendly name. The
                        // friendly name from the dialog is written as the default culture's
                        // localization. A new entity belongs to the user unless its name carries a prefix.
                        modelEntityEditor.Entity = new ModelEntity() { Ownership = Ownership.User, Name = newEntityView.Model.EntityName, InvariantFriendlyName = newEntityView.Model.EntityName };
                        // FindRow looks up the grid row of the new entity by name. If no row is
                        // found, no localization is written and the editor still opens.
                        var row = modelEntityEditor.ViewModel.LocalizationGridViewModel.FindRow(RowType.Entity, modelEntityEditor.Entity.Name);
                        if (row != null)
                        {
                            string cultureName = activeConnection.DataContext.Model.GetDefaultCulture().NonPrefixedName;
                            // The key is the default culture's NonPrefixedName. For example, if
                            // that name is en, the friendly name typed in the dialog becomes the
                            // en text of the entity.
                            row.UserLocalizer[cultureName] = newEntityView.Model.InvariantFriendlyName;
                        }
                        EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(modelEntityEditor);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Opens an action editor for a new, user-owned action with sample IronPython code. Like
        /// CreateEntity, it seeds the default culture's localization from the dialog.
        /// </summary>
        public void CreateAction()
        {
            try
            {
                if (this.SelectedDataContextConnection.ConnectionType != ConnectionType.Database && this.SelectedDataContextConnection.ConnectionType != ConnectionType.Server)
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }

                var activeConnection = this.SelectedDataContextConnection;

                // Get name of new action
                var newActionView = CompositionCatalog.Current.GetExportedValue<NewActionView>();
                newActionView.Model.DataContextConnection = activeConnection;
                var window = new ModalWindow { Width = 500, Height = 300, Content = newActionView, Title = Administration.Properties.Resources.ObjectExplorer_NewAction };
                window.ShowDialog();
                if (window.DialogResult != null && (bool)window.DialogResult)
                {
                    var actionEditor = CompositionCatalog.Current.GetExportedValue<ActionEditorView>();
                    // The second argument is true here and false in EditAction, so the editor is
                    // prepared differently for a new action than for an existing one.
                    actionEditor.ViewModel.Prepare(activeConnection, true);
                    // New actions start with an IronPython sample that iterates the input set,
                    // when there is one, and does nothing else. Like a new entity, it belongs to the user.
                    actionEditor.ViewModel.Action = new ModelAction() { Ownership = Ownership.User, Name = newActionView.Model.Name, InvariantFriendlyName = newActionView.Model.Name, Binding = new IronPythonBinding() { SourceCode = "clr.AddReference(\"System\")\n\ndef actionSample(actionContext):\n\tif actionContext.InputSet <> None:\n\t\tfor item in actionContext.InputSet:\n\t\t\t#item.MyMember = newValue\n\t\t\t#actionContext.DataContext.SaveObject(item);\n\t\t\tpass" } };
                    actionEditor.Model.HasChanges = true;
                    actionEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                    // The row is looked up by the name of the new action. The dialog's friendly
                    // name is written only when that row exists.
                    var row = actionEditor.ViewModel.LocalizationGridViewModel.FindRow(RowType.Action, actionEditor.ViewModel.Action.Name);
                    if (row != null)
                    {
                        string cultureName = SelectedDataContextConnection.DataContext.Model.GetDefaultCulture().NonPrefixedName;
                        row.UserLocalizer[cultureName] = newActionView.Model.InvariantFriendlyName;
                    }
                    EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(actionEditor);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Opens an editor for a new named set definition. The dialog's name also becomes its
        /// invariant friendly name, and the query starts empty.
        /// </summary>
        public void CreateNamedSetDefinition()
        {
            try
            {
                if (this.SelectedDataContextConnection.ConnectionType != ConnectionType.Database && this.SelectedDataContextConnection.ConnectionType != ConnectionType.Server)
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }

                var activeConnection = this.SelectedDataContextConnection;

                // Get name of new named set definition
                var newNamedSetDefinitionView = CompositionCatalog.Current.GetExportedValue<NewNamedSetDefinitionView>();
                newNamedSetDefinitionView.Model.DataContextConnection = activeConnection;
                var window = new ModalWindow { Width = 500, Height = 300, Content = newNamedSetDefinitionView, Title = Administration.Properties.Resources.ObjectExplorer_NewNamedSetDefinition };
                window.ShowDialog();

                if (window.DialogResult != null && (bool)window.DialogResult)
                {
                    var namedSetDefinitionEditor = CompositionCatalog.Current.GetExportedValue<NamedSetDefinitionEditorView>();
                    namedSetDefinitionEditor.ViewModel.Prepare(activeConnection);
                    namedSetDefinitionEditor.ViewModel.NamedSetDefinition = new NamedSetDefinition() { Name = newNamedSetDefinitionView.Model.Name, InvariantFriendlyName = newNamedSetDefinitionView.Model.Name, Query = string.Empty };
                    namedSetDefinitionEditor.Model.HasChanges = true;
                    namedSetDefinitionEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                    EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(namedSetDefinitionEditor);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Unlike the other create methods, this one saves at once. It adds the culture to the
        /// writable model, saves, refreshes and publishes ModelUpdatedEvent, and no editor is
        /// opened.
        /// </summary>
        public void CreateCulture()
        {
            try
            {
                if (this.SelectedDataContextConnection.ConnectionType != ConnectionType.Database && this.SelectedDataContextConnection.ConnectionType != ConnectionType.Server)
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }

                var activeConnection = this.SelectedDataContextConnection;

                // Get name of new culture
                var newCultureView = CompositionCatalog.Current.GetExportedValue<NewCultureView>();
                newCultureView.Model.DataContextConnection = activeConnection;
                var window = new ModalWindow { Width = 500, Height = 300, Content = newCultureView, Title = Administration.Properties.Resources.ObjectExplorer_NewCulture };
                window.ShowDialog();

                if (window.DialogResult != null && (bool)window.DialogResult)
                {
                    // Name and InvariantFriendlyName are taken from the Name and EnglishName of
                    // the culture object picked in the dialog.
                    var culture = new Culture() { Name = newCultureView.Model.CultureName.Name, InvariantFriendlyName = newCultureView.Model.CultureName.EnglishName };
                    culture.SetFallbackCulture(newCultureView.Model.FallbackCulture);
                    // The change becomes visible only through SaveModel. The refresh that follows
                    // updates DataContext.Model before ModelUpdatedEvent carries it to
                    // subscribers.
                    var model = this.DataContextConnection.FullDataContext.GetWritableModel();
                    model.Cultures.Add(culture);

                    activeConnection.FullDataContext.SaveModel(model);
                    activeConnection.FullDataContext.RefreshModel();
                    EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(activeConnection.DataContext.Model);
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }


        #endregion

        #region Delete
        /// <summary>
        /// Chooses the delete routine by the runtime type of the element. An element that matches
        /// no branch, including null, is ignored without any message.
        /// </summary>
        public void Delete(object element)
        {
            var entity = element as ObjectExplorerEntity;
            if (entity != null)
            {
                // Entities get this generic confirmation before DeleteEntity, which asks again
                // through its own confirm dialog.
                if (!ModelDeleteElementDialog.Show())
                    return;

                this.DeleteEntity(entity.Entity);
                return;
            }

            var entityView = element as EntityView;
            if (entityView != null)
            {
                // typeof(...).ToString() gives the full type name, which is what TypeName holds.
                // An EntityView with any other TypeName falls through and nothing is deleted.
                if (entityView.TypeName == typeof(DaldaVia.Data.DataModel.View.Form).ToString())
                {
                    this.DeleteForm(entityView);
                    return;
                }

                if (entityView.TypeName == typeof(DaldaVia.Data.DataModel.View.List).ToString())
                {
                    this.DeleteList(entityView);
                    return;
                }
            }
            else
            {
                // This branch is reached only when the element is not an EntityView, so views
                // never fall through into the action, module, named set or culture checks.
                var action = element as ModelAction;
                if (action != null)
                {
                    this.DeleteAction(action);
                    return;
                }

                var module = element as ObjectExplorerModuleViewModel;
                if (module != null)
                {
                    this.DeleteModule(module);
                    return;
                }

                var namedSetDefinition = element as NamedSetDefinition;
                if (namedSetDefinition != null)
                {
                    this.DeleteNamedSetDefinition(namedSetDefinition);
                    return;
                }

                var culture = element as Culture;
                if (culture != null)
                {
                    this.DeleteCulture(culture);
                    return;
                }
            }
        }

        /// <summary>
        /// Decides whether delete is offered. For a ModelAction owned by User on a Server
        /// connection the result is true; the same action on another connection type, or one owned
        /// by System, gives false. Modules always give true, and null or any other type gives
        /// false.
        /// </summary>
        public bool CanDelete(object element)
        {
            var dcConnected = element is EntityView || element is ModelAction || element is ObjectExplorerEntity || element is NamedSetDefinition || element is Culture;
            if (dcConnected)
            {
                // Reads SelectedDataContextConnection without a null check, so a connection must
                // be selected whenever one of the listed element types is passed.
                var isServer = (this.SelectedDataContextConnection.ConnectionType == ConnectionType.Database || this.SelectedDataContextConnection.ConnectionType == ConnectionType.Server);
                if (element is ModelElement)
                    return dcConnected && ((ModelElement)element).Ownership == Ownership.User && isServer;
                else if (element is ObjectExplorerEntity)
                    return dcConnected && ((ObjectExplorerEntity)element).Entity.Ownership == Ownership.User && isServer;
            }

            // Modules may be deleted regardless of connection type. DeleteModule likewise performs
            // no server check.
            if (element is ObjectExplorerModuleViewModel)
                return true;

            return false;
        }
        #endregion

        #region Edit
        /// <summary>
        /// Opens the matching editor for the element, using the same type dispatch as Delete but
        /// without confirmation and without a connection-type check.
        /// </summary>
        public void Edit(object element)
        {
            var entity = element as ObjectExplorerEntity;
            if (entity != null)
            {
                this.EditEntity(entity.Entity);
                return;
            }

            var entityView = element as EntityView;
            if (entityView != null)
            {
                if (entityView.TypeName == typeof(DaldaVia.Data.DataModel.View.Form).ToString())
                {
                    this.EditForm(entityView);
                    return;
                }

                if (entityView.TypeName == typeof(DaldaVia.Data.DataModel.View.List).ToString())
                {
                    this.EditList(entityView);
                    return;
                }
            }
            else
            {
                var action = element as ModelAction;
                if (action != null)
                {
                    this.EditAction(action);
                    return;
                }

                var module = element as ObjectExplorerModuleViewModel;
                if (module != null)
                {
                    this.EditModule(module);
                    return;
                }

                var namedSetDefinition = element as NamedSetDefinition;
                if (namedSetDefinition != null)
                {
                    this.EditNamedSetDefinition(namedSetDefinition);
                    return;
                }

                var culture = element as Culture;
                if (culture != null)
                {
                    this.EditCulture(culture);
                    return;
                }
            }
        }

        /// <summary>
        /// Only elements owned by System are refused. Any other ownership, a module, null or an
        /// unknown type returns true.
        /// </summary>
        public bool CanEdit(object element)
        {
            if (element is EntityView || element is ModelAction || element is ObjectExplorerEntity || element is NamedSetDefinition || element is Culture)
            {
                if (element is ModelElement)
                    return !(((ModelElement)element).Ownership == Ownership.System);
                else if (element is ObjectExplorerEntity)
                    return !(((ObjectExplorerEntity)element).Entity.Ownership == Ownership.System);
            }

            return true;
        }
        #endregion

        #region Other
        /// <summary>
        /// Asks for confirmation and then, on a server connection, makes the chosen culture the
        /// model's default. On any other connection type the confirmed action does nothing and no
        /// alert is shown.
        /// </summary>
        public void SetAsDefaultCulture(Culture defaultCulture)
        {
            if (defaultCulture != null)
            {
                // Defined first and run only from the Closed callback of the confirm dialog below,
                // so nothing happens unless the dialog closes with a true result.
                Action action =
                    () =>
                    {
                        if (this.SelectedDataContextConnection.ConnectionType == ConnectionType.Database || this.SelectedDataContextConnection.ConnectionType == ConnectionType.Server)
                        {
                            AddJob(DaldaVia.UI.Modules.Administration.Properties.Resources.ObjectExplorer_SetDefaultCulture);
                            Task.Factory.StartNew(() =>
                            {
                                // The writable model is fetched on a background thread through the
                                // base DataContextConnection, and the rest of the work runs on the
                                // UI thread.
                                Model model = DataContextConnection.FullDataContext.GetWritableModel();
                                // Dispatcher.Invoke blocks the background task until the UI work
                                // ends and rethrows its exceptions into the task, so save failures
                                // reach the fault continuation below.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Matched by ElementGuid because the culture passed in belongs
                                    // to the read model, while SetDefaultCulture needs the
                                    // instance from the writable model. If no culture matches,
                                    // nothing is changed or saved.
                                    Culture ownDefaultCulture = model.Cultures.FirstOrDefault(c => c.ElementGuid == defaultCulture.ElementGuid);
                                    if (ownDefaultCulture != null)
                                    {
                                        model.SetDefaultCulture(ownDefaultCulture);
                                        var activeConnection = this.SelectedDataContextConnection;
                                        activeConnection.FullDataContext.SaveModel(model);
                                        activeConnection.FullDataContext.RefreshModel();
                                        EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(activeConnection.DataContext.Model);
                                    }

                                    // Removes the busy label on the normal path, whether or not a
                                    // match was found.
                                    RemoveJob(DaldaVia.UI.Modules.Administration.Properties.Resources.ObjectExplorer_SetDefaultCulture);
                                }));
                            }).ContinueWith(t =>
                            {
                                // Runs only if the task faulted, on the UI context captured when
                                // the confirmed action ran. It removes the label and shows the
                                // first inner exception.
                                RemoveJob(DaldaVia.UI.Modules.Administration.Properties.Resources.ObjectExplorer_SetDefaultCulture);
                                Exception ex = t.Exception.InnerException;
                                Logger.Write(LogLevel.Error, ex);
                                ErrorDialog.ShowErrorMessage(ex);
                            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                        }
                    };

                Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
                {
                    Header = Administration.Properties.Resources.ObjectExplorer_ConfirmUpdateCultureTitle,
                    Content = Administration.Properties.Resources.ObjectExplorer_ConfirmUpdateCulture,
                    Closed = (s, e) => { if (e.DialogResult != null && (bool)e.DialogResult) { action(); } }
                });
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Called when the data context has been changed.
        /// </summary>
        [CLSCompliant(false)]
        public void DataContextChanged()
        {
            try
            {
                // The base-class DataContextConnection is what UpdateViews, ViewList,
                // CreateCulture and SetAsDefaultCulture read, so it is synchronized with the
                // selection before any reload starts.
                this.DataContextConnection = this.SelectedDataContextConnection;
                
                // With no connection or no DataContext, all nine collections are cleared
                // synchronously and no background work or busy label is started.
                if (this.SelectedDataContextConnection == null || this.SelectedDataContextConnection.DataContext == null)
                {
                    this.Lists.Clear();
                    this.Forms.Clear();
                    this.Actions.Clear();
                    this.Modules.Clear();
                    this.Entities.Clear();
                    this.SystemEntities.Clear();
                    this.NamedSetDefinitions.Clear();
                    this.Cultures.Clear();
                    this.Permissions.Clear();
                }
                else
                {
                    this.AddJob("Reloading Model");

                    // The reload and its continuation use this captured connection, while the
                    // ribbon update and the Update helpers read the current selection when they
                    // run.
                    var context = new
                    {
                        dcc = this.SelectedDataContextConnection
                    };

                    // Localizations are prepared from the full data context before the DataContext
                    // model is refreshed, and the second step starts only after the first
                    // completes.
                    Func<Task> taskAction = async () =>
                    {
                        await context.dcc.DataContext.Localizer.PrepareLocalizationsAsync(context.dcc.FullDataContext);
                        await context.dcc.DataContext.RefreshModelAsync();
                    };

                    // Calling the async lambda returns its task at once. Exceptions thrown inside
                    // it, even before the first await, are stored in that task and reach the fault
                    // continuation rather than the catch below.
                    var reloadTask = taskAction();

                    // No scheduler is given, so this continuation is not bound to the UI thread.
                    // Each Update helper marshals its own collection changes, and the remaining
                    // work is posted through Dispatcher.BeginInvoke.
                    reloadTask.ContinueWith(t =>
                    {
                        this.UpdateViews();
                        this.UpdateActions();
                        this.UpdateModules();

                        Action act = () =>
                        {
                            this.Entities.Clear();
                            this.Entities.AddRange(this.GetEntities().Select(x => new ObjectExplorerEntity(x)));
                            // Each successful reload adds this handler to the current model's
                            // entity collection, so later additions and removals are applied to
                            // Entities by diffing instead of by a full reload.
                            context.dcc.DataContext.Model.Entities.CollectionChanged += this.Entities_CollectionChanged;

                            this.SystemEntities.Clear();
                            this.SystemEntities.AddRange(context.dcc.DataContext.Model.SystemEntities.Select(x => new ObjectExplorerEntity(x)));

                            this.NamedSetDefinitions.Clear();
                            this.NamedSetDefinitions.AddRange(context.dcc.DataContext.Model.NamedSetDefinitions);

                            this.Cultures.Clear();
                            this.Cultures.AddRange(context.dcc.DataContext.Model.Cultures.OrderBy(c => c.InvariantFriendlyName));

                            this.Permissions.Clear();
                            this.Permissions.AddRange(context.dcc.DataContext.Model.Permissions);

                            // Refreshes the ribbon's action items from the selected connection's
                            // full data context. A null AdministrationModule would throw here,
                            // inside the dispatched action.
                            this.AdministrationModule.AdministrationRibbonTab.Model.UpdateActionItems(this.SelectedDataContextConnection.FullDataContext);
                            CommandManager.InvalidateRequerySuggested();

                            // The label is removed only after the dispatched refill has run, so
                            // the busy indicator stays up until the collections are filled.
                            this.RemoveJob("Reloading Model");
                        };

                        this.Dispatcher.BeginInvoke(act);

                    }, TaskContinuationOptions.OnlyOnRanToCompletion);

                    // Shows the whole AggregateException without unwrapping or logging it, unlike
                    // the other fault handlers in this class.
                    reloadTask.ContinueWith(t =>
                    {
                        AggregateException ex = t.Exception;
                        this.RemoveJob("Reloading Model");
                        ErrorDialog.ShowErrorMessage(ex);
                    }, TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (Exception ex)
            {
                // Catches only failures raised synchronously before the reload task starts, such
                // as reading the selection or registering the job.
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        #region Event handlers
        /// <summary>
        /// Subscribed to ViewsChangedEvent, and the payload is ignored. DeleteList and DeleteForm
        /// publish this event after saving.
        /// </summary>
        public void ViewsChanged(object o)
        {
            this.UpdateViews();
        }

        /// <summary>
        /// Subscribed to ActionsChangedEvent, and the payload is ignored.
        /// </summary>
        public void ActionsChanged(object o)
        {
            this.UpdateActions();
        }

        /// <summary>
        /// Subscribed to ModulesChangedEvent, and the payload is ignored. DeleteModule publishes it
        /// after it has already refreshed the modules itself.
        /// </summary>
        public void ModulesChanged(object o)
        {
            this.UpdateModules();
        }

        #endregion
        /// <summary>
        /// Does nothing. The changes this class makes go straight through SaveModel or DeleteObject
        /// at the point where they happen.
        /// </summary>
        public override void Save()
        {
        }

        #region Permission Handling
        /// <summary>
        /// Opens the permissions editor for the selected connection. No connection-type check is
        /// made here.
        /// </summary>
        public void EditPermissions()
        {
            try
            {
                var activeConnection = this.SelectedDataContextConnection;
                PermissionsEditorView permissionsEditorView = CompositionCatalog.Current.GetExportedValue<PermissionsEditorView>();
                permissionsEditorView.ViewModel.Prepare(activeConnection);
                permissionsEditorView.Loaded += (o, e) => ((UIElement)o).Focus();
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(permissionsEditorView);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }
        #endregion

        #region Command Handling
        /// <summary>
        /// Handles a routed action command whose parameter is the action name. It runs only while
        /// the default command target is active, and a name that is not found in the model's
        /// actions does nothing.
        /// </summary>
        public void ExecuteActionCommand(object sender, ExecutedRoutedEventArgs args)
        {
            if (this.CommandTarget == this.DefaultCommandTarget)
            {
                var name = args.Parameter as string;
                var activeConnection = this.SelectedDataContextConnection;
                ModelAction action = null;
                if (activeConnection.DataContext.Model.Actions.TryGetValue(name, out action))
                {
                    try
                    {
                        // Publishes the execution request with two null arguments, a result
                        // callback and an empty completion callback, so the outcome is handled
                        // only through the result callback.
                        EventAggregator.Instance.GetEvent<ExecuteActionEvent>().Publish(
                            new ExecuteActionEventArgs(
                                activeConnection,
                                action,
                                null,
                                null,
                                (ActionResult actionResult) =>
                                {
                                    // A result without an exception is ignored. A local
                                    // ValidationException, or a deserialized server error whose
                                    // ServerExceptionType is the full name of ValidationException,
                                    // is shown as a plain message; any other exception goes to the
                                    // error dialog.
                                    if (actionResult.Exception != null)
                                    {
                                        if (actionResult.Exception is ValidationException)
                                        {
                                            ErrorDialog.ShowMessage(actionResult.Exception.Message);
                                            return;
                                        }
                                        else if (actionResult.Exception is JsonDeserializationException && ((JsonDeserializationException)actionResult.Exception).ServerExceptionType == typeof(ValidationException).FullName)
                                        {
                                            ErrorDialog.ShowMessage(((JsonDeserializationException)actionResult.Exception).ServerMessage);
                                            return;
                                        }
                                        else
                                        {
                                            ErrorDialog.ShowErrorMessage(actionResult.Exception);
                                            return;
                                        }
                                    }
                                },
                                () => { }
                                ));
                    }
                    catch (Exception ex)
                    {
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
        }
        /// <summary>
        /// Sets CanExecute only while the default command target is active; otherwise the args are
        /// left untouched. When it does act, it starts from false, so an unknown name leaves the
        /// command disabled.
        /// </summary>
        public void CanExecuteActionCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            if (this.CommandTarget == this.DefaultCommandTarget)
            {
                args.CanExecute = false;

                var activeConnection = this.SelectedDataContextConnection;
                // The lookup here uses the full data context's model, while ExecuteActionCommand
                // looks the action up in DataContext.Model.
                var context = activeConnection.FullDataContext;
                var name = args.Parameter as string;
                ModelAction action = null;
                if (context.Model.Actions.TryGetValue(name, out action))
                {
                    if (!action.Conditions.Any())
                    {
                        // Only if the action has no condition we can decide whether it can be executed or not
                        if (action.ShowInLists(context))
                        {
                            // The status is evaluated with a fresh ExecutionContext whose only
                            // value is the data context, without any input set. For example, an
                            // action with no conditions that is shown in lists and whose status is
                            // Executable enables the command.
                            DaldaVia.Data.DataModel.Actions.ExecutionContext executionContext = new DaldaVia.Data.DataModel.Actions.ExecutionContext();
                            executionContext.DataContext = context;

                            if (action.GetStatus(executionContext) == Status.Executable)
                                args.CanExecute = true;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs the base handling first and then a full reload, so the collections follow every
        /// model change reported through this override.
        /// </summary>
        protected override void OnModelHasChanged()
        {
            base.OnModelHasChanged();
            this.DataContextChanged();
        }

        #endregion

        #region Helpers
        #region Models
        #region Views
        /// <summary>
        /// Filters and sorts on the calling thread into ToList snapshots, then posts a single
        /// dispatcher action that swaps the contents of Lists and Forms.
        /// </summary>
        private void UpdateViews()
        {
            // we query the DataContextConnection and not the SelectedDataContextConnection because it happens that both variables refer to different connections
            var newLists = this.DataContextConnection.DataContext.Model.EntityViews.Where((EntityView view) => view.TypeName == typeof(DaldaVia.Data.DataModel.View.List).ToString()).OrderBy(view => view.Name).ToList();
            var newForms = this.DataContextConnection.DataContext.Model.EntityViews.Where((EntityView view) => view.TypeName == typeof(DaldaVia.Data.DataModel.View.Form).ToString()).OrderBy(view => view.Name).ToList();
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Lists.Clear();
                    this.Forms.Clear();

                    newLists.ForEach(v => this.Lists.Add(v));
                    newForms.ForEach(v => this.Forms.Add(v));
                }));
        }

        /// <summary>
        /// Only the reference to the model's Actions collection is taken here. Sorting and copying
        /// happen later on the UI thread, and an exception there is not caught by this try.
        /// </summary>
        private void UpdateActions()
        {
            try
            {
                var modelActions = this.SelectedDataContextConnection.DataContext.Model.Actions;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Actions.Clear();
                    modelActions.OrderBy(action => action.Name).ToList().ForEach(a => this.Actions.Add(a));

                }));
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Queries UIModule objects asynchronously. ToList gathers the whole result sequence into
        /// one list, and ObserveOnDispatcher delivers it on the UI thread, where Modules is
        /// replaced.
        /// </summary>
        private void UpdateModules()
        {
            try
            {
                var context = this.SelectedDataContextConnection;
                // The query text is passed as it stands to the full data context's SelectAsync,
                // without parameters.
                var task = context.FullDataContext.SelectAsync("From M In UIModule Select M");
                task.ToList().ObserveOnDispatcher().Subscribe(modules =>
                {
                    this.Modules.Clear();
                    // Orders ascending by the SortOrder member read as decimal. Each wrapper gets
                    // the selection current when the callback runs, not the captured context.
                    modules.OrderBy(m => (decimal)m.GetMember("SortOrder")).Select(m => new ObjectExplorerModuleViewModel(this.SelectedDataContextConnection, m)).ToList().ForEach(this.Modules.Add);
                }, ErrorDialog.ShowErrorMessage);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        #endregion

        #region Entities
        /// <summary>
        /// The boolean passed to GetModelEntities depends on the suite-name comparison described
        /// above. On failure it logs, shows the error and returns null instead of throwing.
        /// </summary>
        private IEnumerable<ModelEntityBase> GetEntities()
        {
            try
            {
                // Read-only entities are included unless the application suite name is exactly
                // "daldavia".
                bool includeReadOnlyEntities = GlobalApplicationResources.ApplicationSuiteName != "daldavia";
                return SelectedDataContextConnection.DataContext.Model.GetModelEntities(includeReadOnlyEntities);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Ignores the event arguments and recomputes the difference. For example, if Entities
        /// wraps A, B, C and the model now holds A, C, D, then B is removed and D is appended at
        /// the end, outside the original ordering.
        /// </summary>
        private void Entities_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Invoke is synchronous, so whoever raised the collection change waits until Entities
            // has been patched on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // ToList materializes the set of entities to remove before the loop changes
                    // Entities, so the query is not enumerated while the collection is being
                    // modified.
                    foreach (var entity in Entities.Select(w => w.Entity).Except(GetEntities()).ToList())
                    {
                        ObjectExplorerEntity objEntity = Entities.FirstOrDefault(w => w.Entity == entity);
                        if (objEntity != null)
                            Entities.Remove(objEntity);
                    }

                    // Computed after the removals, and GetEntities is queried again at this point.
                    // Except uses the default equality of the entity objects.
                    foreach (var entity in GetEntities().Except(Entities.Select(w => w.Entity)).ToList())
                    {
                        var newEntity = new ObjectExplorerEntity(entity);
                        Entities.Add(newEntity);

                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }));
        }

        /// <summary>
        /// Opens an entity editor bound to the selected connection for an existing entity, without
        /// marking it as changed.
        /// </summary>
        private void EditEntity(ModelEntityBase entity)
        {
            try
            {
                var modelEntityEditor = CompositionCatalog.Current.GetExportedValue<ModelEntityEditorView>();
                modelEntityEditor.ViewModel.Prepare(SelectedDataContextConnection);
                modelEntityEditor.Entity = entity;
                modelEntityEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(modelEntityEditor);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Deletes an entity on server connections. An entity with a non-null name that is not
        /// owned by User is refused, while an entity without a name skips the ownership check.
        /// After confirmation the entity and its user localizations are removed, then saved,
        /// refreshed and announced.
        /// </summary>
        private void DeleteEntity(ModelEntityBase entity)
        {
            try
            {
                if (entity.Name != null && entity.Ownership != Ownership.User)
                {
                    ErrorDialog.ShowMessage(Administration.Properties.Resources.ObjectExplorer_DeleteOnlyAllowedForUserElements);
                    return;
                }

                if (this.SelectedDataContextConnection.ConnectionType == ConnectionType.Database || this.SelectedDataContextConnection.ConnectionType == ConnectionType.Server)
                {
                    bool confirmed = false;
                    Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
                    {
                        Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                        Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteEntity,
                        Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
                    });
                    if (confirmed)
                    {
                        try
                        {
                            Model model = this.SelectedDataContextConnection.FullDataContext.GetWritableModel();
                            // The entity is removed from the writable model, and the removal takes
                            // effect only through SaveModel below.
                            model.Entities.Remove(entity);

                            DefaultLocalizer userLocalizations = DefaultLocalizationManager.GetUserLocalizations(this.SelectedDataContextConnection.FullDataContext);
                            // User localizations keyed by the entity's name are removed so that no
                            // text remains for an entity that no longer exists.
                            userLocalizations.Entities.RemoveLocalizationsFor(entity.Name);

                            // The model is saved and refreshed before the localizations are saved.
                            // The localizer is then prepared again from the full data context so
                            // that it matches both.
                            this.SelectedDataContextConnection.FullDataContext.SaveModel(model);
                            this.SelectedDataContextConnection.FullDataContext.RefreshModel();

                            DefaultLocalizationManager.SaveDirtyUserLocalizations(this.SelectedDataContextConnection.FullDataContext, userLocalizations);
                            this.SelectedDataContextConnection.DataContext.Localizer.PrepareLocalizations(this.SelectedDataContextConnection.FullDataContext);

                            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.SelectedDataContextConnection.DataContext.Model);
                            EventAggregator.Instance.GetEvent<LocalizationUpdatedEvent>().Publish(null);
                            // ModelElementDeletedEvent carries the deleted element's guid together
                            // with its connection, so subscribers can match deletions per
                            // connection.
                            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(entity.ElementGuid, this.SelectedDataContextConnection));
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex);
                            ErrorDialog.ShowErrorMessage(ex);
                        }
                    }
                }
                else
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }
        #endregion

        #region Scripting
        /// <summary>
        /// Opens a runtime list, not an editor. It uses the base DataContextConnection and loads
        /// the configuration by list name into a pane titled with the view's invariant friendly
        /// name.
        /// </summary>
        private void ViewList(ModelElement element)
        {
            if (element is EntityView)
            {
                var view = (EntityView)element;
                var viewEditor = new NamedList() { DataContextConnection = base.DataContextConnection };
                viewEditor.LoadConfiguration(new NamedListConfiguration() { ListName = view.Name });
                var pane = new RadPane() { Title = view.InvariantFriendlyName, Content = viewEditor };
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(pane);
            }
        }

        /// <summary>
        /// Builds a script for the element through a visitor with one handler per element kind,
        /// then opens it. A null or non-ModelElement parameter still opens a script window, with
        /// empty text.
        /// </summary>
        private void ViewScript(object modelElement)
        {
            StringBuilder script = new StringBuilder();

            var element = modelElement as ModelElement;
            if (element != null)
            {
                element.Accept(new ModelElementDelegateVisitor()
                {
                    OnModelEntityBase = (modelEntity) =>
                    {
                        // For an entity, the output order is: model preamble, entity definition, a
                        // localizations marker, the localizer preamble, the entity's
                        // localizations, the localizer end, and finally the model end.
                        ModelEntityPythonGenerator modelEntityPythonGenerator = new ModelEntityPythonGenerator(script);
                        modelEntityPythonGenerator.WritePreamble("model");

                        modelEntityPythonGenerator.WriteModelEntity(modelEntity as ModelEntity, modelEntity.Name, "model");

                        // Starts from the application localizations and merges the user
                        // localizations into them, so the script reflects both sources. The same
                        // pair is loaded again for each element kind.
                        DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(this.SelectedDataContextConnection.FullDataContext);
                        localizer.MergeFrom(DefaultLocalizationManager.GetUserLocalizations(this.SelectedDataContextConnection.FullDataContext));
                        script.AppendLine("#### Localizations ####");
                        LocalizerPythonGenerator localizerPythonGenerator = new LocalizerPythonGenerator(script);
                        localizerPythonGenerator.WritePreamble("localizer");
                        // Looked up by the entity's name in the merged entity localizations.
                        localizerPythonGenerator.WriteEntityLocalizer("localizer", localizer.Entities[modelEntity.Name]);
                        localizerPythonGenerator.WriteEnd("localizer");

                        modelEntityPythonGenerator.WriteEnd("model");
                    },
                    OnEntityView = (entityView) =>
                    {
                        // For views, the view definition is written without a model preamble,
                        // followed by the merged localizations for that view's name.
                        EntityViewPythonGenerator entityViewPythonGenerator = new EntityViewPythonGenerator(script);
                        entityViewPythonGenerator.WriteEntityView(entityView, entityView.Name);

                        DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(this.SelectedDataContextConnection.FullDataContext);
                        localizer.MergeFrom(DefaultLocalizationManager.GetUserLocalizations(this.SelectedDataContextConnection.FullDataContext));
                        script.AppendLine("#### Localizations ####");
                        LocalizerPythonGenerator localizerPythonGenerator = new LocalizerPythonGenerator(script);
                        localizerPythonGenerator.WritePreamble("localizer");
                        localizerPythonGenerator.WriteEntityViewLocalizer("localizer", localizer.EntityViews[entityView.Name]);
                    },
                    OnModelAction = (modelAction) =>
                    {
                        // Actions are written in the same order as views, and their localizations
                        // are looked up by the action's name.
                        ModelActionPythonGenerator modelActionPythonGenerator = new ModelActionPythonGenerator(script);
                        modelActionPythonGenerator.WriteModelAction(modelAction, modelAction.Name);

                        DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(this.SelectedDataContextConnection.FullDataContext);
                        localizer.MergeFrom(DefaultLocalizationManager.GetUserLocalizations(this.SelectedDataContextConnection.FullDataContext));
                        script.AppendLine("#### Localizations ####");
                        LocalizerPythonGenerator localizerPythonGenerator = new LocalizerPythonGenerator(script);
                        localizerPythonGenerator.WritePreamble("localizer");
                        localizerPythonGenerator.WriteActionLocalizer("localizer", localizer.Actions[modelAction.Name]);
                    },
                    OnNamedSetDefinition = (namedSetDefinition) =>
                    {
                        // Writes the named set definition and then a localizer section for its
                        // name, using the same merged application and user localizations.
                        NamedSetDefinitionPythonGenerator namedSetDefinitionPythonGenerator = new NamedSetDefinitionPythonGenerator(script);
                        namedSetDefinitionPythonGenerator.WriteNamedSetDefinition(namedSetDefinition, namedSetDefinition.Name);

                        DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(this.SelectedDataContextConnection.FullDataContext);
                        localizer.MergeFrom(DefaultLocalizationManager.GetUserLocalizations(this.SelectedDataContextConnection.FullDataContext));
                        script.AppendLine("#### Localizations ####");
                        LocalizerPythonGenerator localizerPythonGenerator = new LocalizerPythonGenerator(script);
                        localizerPythonGenerator.WritePreamble("localizer");
                        localizerPythonGenerator.WriteActionLocalizer("localizer", localizer.Actions[namedSetDefinition.Name]);

                    }
                });

            }

            this.OpenScriptWindow(script.ToString());
        }

        /// <summary>
        /// Also the handler for DisplayScriptEvent. It prepares a script view for the selected
        /// connection, puts the given text in its document and publishes the view.
        /// </summary>
        private void OpenScriptWindow(string text)
        {
            var activeConnection = this.SelectedDataContextConnection;
            var scriptView = CompositionCatalog.Current.GetExportedValue<ScriptView>();
            scriptView.ViewModel.Prepare(activeConnection);
            scriptView.ViewModel.ScriptDocument.Text = text;
            scriptView.Loaded += (o, e) => ((UIElement)o).Focus();
            EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(scriptView);
        }
        #endregion

        #region Lists
        /// <summary>
        /// Opens a data list for an entity whose persist behavior is Full. Any other entity, or
        /// null, is ignored without a message.
        /// </summary>
        private void DisplayList(ModelEntity entity)
        {
            if (entity != null && entity.PersistBehavior == PersistBehavior.Full)
            {
                try
                {
                    var documentView = new DocumentView();
                    documentView.Model.DataContextConnection = this.SelectedDataContextConnection;
                    documentView.Model.Title = entity.InvariantFriendlyName;
                    var list = new NamedList();
                    // The row limit is taken from the list configuration stored for the connection
                    // that was just assigned to the document model.
                    list.MaximumNumberOfRows = NamedListConfiguration.GetNumberOfItemsInLists(documentView.Model.DataContextConnection);
                    // Loading errors reported by the list are logged and shown with a fixed
                    // caption instead of being thrown.
                    list.ErrorOccured += (object sender, ErrorEventArgs e) =>
                    {
                        Logger.Write(LogLevel.Error, e.Error);
                        ErrorDialog.ShowErrorMessage("Error on loading data", e.Error);
                    };
                    list.DataContextConnection = this.SelectedDataContextConnection;
                    list.ModelEntityName = entity.Name;
                    documentView.Content = list;
                    EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(documentView);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Opens a list editor for an existing view, bound to the selected connection. Errors are
        /// logged and shown.
        /// </summary>
        private void EditList(EntityView view)
        {
            try
            {
                var viewEditor = CompositionCatalog.Current.GetExportedValue<ListEditorView>();
                viewEditor.ViewModel.Prepare(this.SelectedDataContextConnection);
                viewEditor.EntityView = view;
                viewEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(viewEditor);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }

        }

        /// <summary>
        /// Deletes a list view owned by User after confirmation. There is no connection-type check
        /// here; ownership is tested first.
        /// </summary>
        private void DeleteList(EntityView view)
        {
            if (view.Ownership != Ownership.User)
            {
                ErrorDialog.ShowMessage(Administration.Properties.Resources.ObjectExplorer_DeleteOnlyAllowedForUserElements);
                return;
            }

            bool confirmed = false;
            Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
            {
                Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteList,
                Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
            });
            if (confirmed)
            {
                try
                {
                    Model model = this.SelectedDataContextConnection.FullDataContext.GetWritableModel();
                    model.EntityViews.Remove(view);
                    // Only SaveModel is called, without RefreshModel. ViewsChangedEvent then makes
                    // this instance rebuild Lists and Forms through UpdateViews.
                    this.SelectedDataContextConnection.FullDataContext.SaveModel(model);

                    EventAggregator.Instance.GetEvent<ViewsChangedEvent>().Publish(null);
                    EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(view.ElementGuid, this.SelectedDataContextConnection));
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }
        #endregion

        #region Forms
        /// <summary>
        /// Opens a form editor for an existing form view, bound to the selected connection. Errors
        /// are logged and shown.
        /// </summary>
        private void EditForm(EntityView form)
        {
            try
            {
                var formEditor = CompositionCatalog.Current.GetExportedValue<FormEditorView>();
                formEditor.ViewModel.Prepare(this.SelectedDataContextConnection);
                formEditor.EntityView = form;
                formEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(formEditor);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Deletes a form view after the ownership check and confirmation, using the same steps as
        /// DeleteList but with the form confirmation text.
        /// </summary>
        private void DeleteForm(EntityView form)
        {
            if (form.Ownership != Ownership.User)
            {
                ErrorDialog.ShowMessage(Administration.Properties.Resources.ObjectExplorer_DeleteOnlyAllowedForUserElements);
                return;
            }

            bool confirmed = false;
            Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
            {
                Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteForm,
                Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
            });
            if (confirmed)
            {
                try
                {
                    Model model = this.SelectedDataContextConnection.FullDataContext.GetWritableModel();
                    model.EntityViews.Remove(form);
                    this.SelectedDataContextConnection.FullDataContext.SaveModel(model);

                    EventAggregator.Instance.GetEvent<ViewsChangedEvent>().Publish(null);
                    EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(form.ElementGuid, this.SelectedDataContextConnection));
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }
        #endregion

        #region Action
        /// <summary>
        /// Opens an existing action with the second Prepare argument false and clears HasChanges
        /// after the action is assigned, so the editor starts unmodified.
        /// </summary>
        private void EditAction(ModelAction action)
        {
            try
            {
                var activeConnection = this.SelectedDataContextConnection;

                var actionEditor = CompositionCatalog.Current.GetExportedValue<ActionEditorView>();
                actionEditor.ViewModel.Prepare(activeConnection, false);
                actionEditor.ViewModel.Action = action;
                actionEditor.Model.HasChanges = false;

                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(actionEditor);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Requires a Database or Server connection and confirmation. Ownership is not checked
        /// here; CanDelete refuses actions that are not owned by User.
        /// </summary>
        private void DeleteAction(ModelAction action)
        {
            try
            {
                if (this.SelectedDataContextConnection.ConnectionType == ConnectionType.Database || this.SelectedDataContextConnection.ConnectionType == ConnectionType.Server)
                {
                    bool confirmed = false;
                    Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
                    {
                        Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                        Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteAction,
                        Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
                    });
                    if (confirmed)
                    {
                        try
                        {
                            Model model = this.SelectedDataContextConnection.FullDataContext.GetWritableModel();
                            model.Actions.Remove(action);
                            this.SelectedDataContextConnection.FullDataContext.SaveModel(model);
                            // The refresh makes DataContext.Model reflect the removal before
                            // ModelUpdatedEvent publishes it.
                            this.SelectedDataContextConnection.FullDataContext.RefreshModel();

                            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.SelectedDataContextConnection.DataContext.Model);
                            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(action.ElementGuid, this.SelectedDataContextConnection));

                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex);
                            ErrorDialog.ShowErrorMessage(ex);
                        }
                    }
                }
                else
                {
                    AlertUserModelChangesOnlyAllowedOnServer();
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }
        #endregion

        #region Module
        /// <summary>
        /// Sets the editor's connection and module directly instead of calling Prepare. There is no
        /// try/catch, so errors propagate to the caller.
        /// </summary>
        private void EditModule(ObjectExplorerModuleViewModel module)
        {
            var modulEditorView = CompositionCatalog.Current.GetExportedValue<ModuleEditorView>();
            modulEditorView.ViewModel.DataContextConnection = this.SelectedDataContextConnection;
            modulEditorView.ViewModel.UIModule = module.Module;
            EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(modulEditorView);
        }

        /// <summary>
        /// Deletes a UI module and its navigation data after confirmation. Navigation commands are
        /// removed first, then navigation sections, and finally the module row, so rows that refer
        /// to the module are gone before the module itself.
        /// </summary>
        private void DeleteModule(ObjectExplorerModuleViewModel module)
        {
            bool confirmed = false;
            Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
            {
                Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteModule,
                Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
            });
            if (confirmed)
            {
                try
                {
                    // The module's ObjectUuid is bound to @UIModuleUuid, and the same parameter
                    // array is used for both queries.
                    QueryParameter[] uuids = new[] { new QueryParameter("@UIModuleUuid", module.Module.ObjectUuid) };
                    var connection = this.SelectedDataContextConnection;
                    DataContext context = connection.FullDataContext;

                    // delete all command first
                    foreach (EntityObject entity in context.Select("From N In NavigationCommand Where N.NavigationSection.UIModule.UIModuleUuid = @UIModuleUuid Select N", uuids))
                    {
                        context.DeleteObject(entity);
                    }

                    // delete all section next
                    foreach (EntityObject entity in context.Select("From N In NavigationSection Where N.UIModule.UIModuleUuid = @UIModuleUuid Select N", uuids))
                    {
                        context.DeleteObject(entity);
                    }

                    // delete the module itself
                    context.DeleteObject(module.Module);

                    UpdateModules(); // Because the module.Module has been deleted, otherwise we get an old but defined module in the observable collection

                    EventAggregator.Instance.GetEvent<ModulesChangedEvent>().Publish(null);
                    // This event carries the module's ObjectUuid, while the other delete methods
                    // send ElementGuid.
                    EventAggregator.Instance.GetEvent<Events.ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(module.Module.ObjectUuid, connection));

                }
                catch (System.InvalidOperationException invalidOp)
                {
                    // When the wrapped error's message contains the foreign-key phrase, a fixed
                    // explanation is shown instead of the raw error; other inner errors are shown
                    // as they are. Nothing is logged in this branch.
                    if (invalidOp.InnerException != null)
                    {
                        if (invalidOp.InnerException.Message.Contains("Foreign key constraint name") == true)
                            ErrorDialog.ShowErrorMessage(Administration.Properties.Resources.ObjectExplorer_ModulCannotBeDeletedTitle, Administration.Properties.Resources.ObjectExplorer_ModulCannotBeDeletedDescription);
                        else
                            ErrorDialog.ShowErrorMessage(invalidOp.InnerException);
                    }
                    else
                    {
                        ErrorDialog.ShowErrorMessage(invalidOp);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }
        #endregion

        #region NamedSetDefinition
        /// <summary>
        /// Opens a named set definition editor for the selected connection and clears HasChanges
        /// after the definition is assigned.
        /// </summary>
        private void EditNamedSetDefinition(NamedSetDefinition namedSetDefinition)
        {
            try
            {
                var activeConnection = this.SelectedDataContextConnection;
                var namedSetDefinitionEditor = CompositionCatalog.Current.GetExportedValue<NamedSetDefinitionEditorView>();
                namedSetDefinitionEditor.ViewModel.Prepare(activeConnection);
                namedSetDefinitionEditor.ViewModel.NamedSetDefinition = namedSetDefinition;
                namedSetDefinitionEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                namedSetDefinitionEditor.Model.HasChanges = false;
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(namedSetDefinitionEditor);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Requires a Database or Server connection and confirmation, then removes the definition,
        /// saves, refreshes and publishes both events.
        /// </summary>
        private void DeleteNamedSetDefinition(NamedSetDefinition namedSetDefinition)
        {
            if (this.SelectedDataContextConnection.ConnectionType == ConnectionType.Database || this.SelectedDataContextConnection.ConnectionType == ConnectionType.Server)
            {
                bool confirmed = false;
                Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
                {
                    Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                    Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteNamedSetDefinition,
                    Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
                });
                if (confirmed)
                {
                    try
                    {
                        Model model = this.SelectedDataContextConnection.FullDataContext.GetWritableModel();
                        model.NamedSetDefinitions.Remove(namedSetDefinition);
                        this.SelectedDataContextConnection.FullDataContext.SaveModel(model);
                        this.SelectedDataContextConnection.FullDataContext.RefreshModel();

                        EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.SelectedDataContextConnection.DataContext.Model);
                        EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(namedSetDefinition.ElementGuid, this.SelectedDataContextConnection));
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
            else
            {
                AlertUserModelChangesOnlyAllowedOnServer();
                return;
            }
        }
        #endregion

        #region Culture
        /// <summary>
        /// Opens a culture editor for the selected connection and clears HasChanges after the
        /// culture is assigned.
        /// </summary>
        private void EditCulture(Culture culture)
        {
            try
            {
                var activeConnection = this.SelectedDataContextConnection;
                var cultureView = CompositionCatalog.Current.GetExportedValue<CultureView>();
                cultureView.ViewModel.Prepare(activeConnection);
                cultureView.ViewModel.Culture = culture;
                cultureView.Loaded += (o, e) => ((UIElement)o).Focus();
                cultureView.Model.HasChanges = false;
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(cultureView);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Requires a Database or Server connection and confirmation, then removes the culture from
        /// the writable model, saves, refreshes and publishes both events.
        /// </summary>
        private void DeleteCulture(Culture culture)
        {
            if (this.SelectedDataContextConnection.ConnectionType == ConnectionType.Database || this.SelectedDataContextConnection.ConnectionType == ConnectionType.Server)
            {
                bool confirmed = false;
                Telerik.Windows.Controls.RadWindow.Confirm(new DialogParameters()
                {
                    Header = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteTitle,
                    Content = Administration.Properties.Resources.ObjectExplorer_ConfirmDeleteCulture,
                    Closed = (s, e) => { confirmed = (e.DialogResult != null) ? (bool)e.DialogResult : false; }
                });
                if (confirmed)
                {
                    try
                    {
                        Model model = this.SelectedDataContextConnection.FullDataContext.GetWritableModel();
                        model.Cultures.Remove(culture);
                        this.SelectedDataContextConnection.FullDataContext.SaveModel(model);
                        this.SelectedDataContextConnection.FullDataContext.RefreshModel();

                        EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.SelectedDataContextConnection.DataContext.Model);
                        EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Publish(new Tuple<Guid, DataContextConnection>(culture.ElementGuid, this.SelectedDataContextConnection));
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
            else
            {
                AlertUserModelChangesOnlyAllowedOnServer();
                return;
            }
        }
        #endregion
        #endregion

        #region Localizations
        /// <summary>
        /// The command parameter is ignored. It opens the localization editor for the selected
        /// connection with HasChanges cleared.
        /// </summary>
        private void EditLocalizations(object param)
        {
            try
            {
                var activeConnection = this.SelectedDataContextConnection;
                var localizationEditor = CompositionCatalog.Current.GetExportedValue<LocalizationEditorView>();
                localizationEditor.ViewModel.Prepare(activeConnection);
                localizationEditor.Loaded += (o, e) => ((UIElement)o).Focus();
                localizationEditor.Model.HasChanges = false;
                EventAggregator.Instance.GetEvent<AddWindowEvent>().Publish(localizationEditor);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }
        #endregion
        #endregion
    }
}
