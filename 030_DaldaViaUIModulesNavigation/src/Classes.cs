/*
 * Builds the navigation pane of a UI module. The view model queries the navigation commands of the
 * assigned module entity, groups them by their section, and exposes each group as a
 * NavigationSection whose name, visibility and enabled state may come from expressions evaluated
 * against the current data context. The view binds routed navigation, model-update and action
 * commands to the view model, which forwards navigation to the content view model and publishes
 * actions through the event aggregator. Switching the selected data context connection initializes
 * it, refreshes its model and prepares localizations, then reloads the sections and ribbon
 * actions. Each long-running step is bracketed by AddJob and RemoveJob with the same resource
 * string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Navigation.Properties;
using DaldaVia.Windows.Controls;
using Telerik.Windows;


namespace DaldaVia.UI.Modules.Navigation
{
    /// <summary>
    /// Wraps one section entity and the command entities grouped under it; the expression-backed
    /// properties are evaluated again on every get.
    /// </summary>
    public class NavigationSection
    {
        public NavigationSection(DataContextConnection dataContextConnection, EntityObject navigationSection, IEnumerable<EntityObject> commands) 
        {
            this.DataContextConnection = dataContextConnection;
            this.Section = navigationSection;
            // ToArray builds every NavigationCommand once, up front, rather than each time the
            // source sequence is enumerated.
            this.NavigationCommands = new ObservableCollection<NavigationCommand>(commands.Select(x => new NavigationCommand(dataContextConnection, x)).ToArray()); 
        }

        public DataContextConnection DataContextConnection { get; private set; }
        public EntityObject Section { get; set; }
        public ObservableCollection<NavigationCommand> NavigationCommands { get; private set; }

        /// <summary>
        /// A leading "=" marks an expression, so "=Expr" evaluates "Expr" against the connection's
        /// environment. If evaluation throws, the error is logged and the raw text, still starting
        /// with "=", is returned. Text without "=" is returned unchanged.
        /// </summary>
        public string FriendlyName 
        {
            get
            {
                var friendlyName = (string)Section.GetMember("SYS_NavigationSectionInvariantFriendlyName");

                if(friendlyName.StartsWith("="))
                {
                    var expression = friendlyName.Substring(1);
                    try
                    {
                        return Section.Evaluate<string>(expression, this.DataContextConnection.DataContext.Environment);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, "Failed to evaluate expression '{0}':{1}", expression, ex);
                    }
                }

                return friendlyName;
            }
        }

        /// <summary>
        /// A null or empty expression means visible. An expression that throws is logged and also
        /// yields true, so a broken expression never hides the section.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var expressionString = (string)Section.GetMember("SYS_IsVisibleExpression");
                if (!string.IsNullOrEmpty(expressionString))
                {
                    try
                    {
                        return Section.Evaluate<bool>(expressionString, this.DataContextConnection.DataContext.Environment);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, "Error while parsing IsVisibleExpression. {0}", ex);
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Follows the same rules as IsVisible: no expression, or one that fails, leaves the
        /// section enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                var expressionString = (string)Section.GetMember("SYS_IsEnabledExpression");
                if (!string.IsNullOrEmpty(expressionString))
                {
                    try
                    {
                        return Section.Evaluate<bool>(expressionString, this.DataContextConnection.DataContext.Environment);
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, "Error while parsing IsEnabledExpression. {0}", ex);
                    }
                }

                return true;
            }
        }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NavigationView : ModuleView
    {
        /// <summary>
        /// MEF constructs the view with a view model, and NonShared on both classes gives each view
        /// its own view model instance.
        /// </summary>
        [ImportingConstructor]
        public NavigationView(NavigationViewModel model)
        {
            ViewModel = model;

            // Both resources are added before InitializeComponent, so they already exist when the
            // markup is loaded.
            this.Resources.Add("ViewModel", model);
            this.Resources.Add("DataContextConnections", new DataContextConnections());

            // The update-model and navigate bindings always report CanExecute true, while the
            // action binding hands both of its handlers to the view model.
            var updateModelCommand = new CommandBinding(DaldaViaCommands.UpdateModel, (o, e) => model.DataContextChanged(), (o, e) => { e.CanExecute = true; });
            var navigateNewTabCommand = new CommandBinding(NavigationModuleCommands.NavigateNewTab, (c, e) => OnExecuteNavigationCommand(c, e, true),
                                                    (c, e) => { e.CanExecute = true; });
            var navigateCommand = new CommandBinding(NavigationModuleCommands.Navigate, (c, e) => OnExecuteNavigationCommand(c, e, false),
                                                    (c, e) => { e.CanExecute = true; });
            var executeActionCommand = new CommandBinding(DaldaViaCommands.ExecuteAction, ViewModel.ExecuteActionCommand, ViewModel.CanExecuteActionCommand);

            this.AddCommandBinding(updateModelCommand);
            this.AddCommandBinding(navigateNewTabCommand);
            this.AddCommandBinding(navigateCommand);
            this.AddCommandBinding(executeActionCommand);

            this.DataContext = model;
            // Registering the view as the default target before resetting makes CommandTarget
            // equal DefaultCommandTarget. The action handlers require that equality before they do
            // anything.
            model.DefaultCommandTarget = this;
            model.ResetToDefaultCommandTarget();
            InitializeComponent();

        }

        public NavigationViewModel ViewModel { get; private set; }

        void OnExecuteNavigationCommand(object sender, ExecutedRoutedEventArgs args, bool newTab)
        {
            // A parameter that is not an EntityObject arrives as null.
            ViewModel.ExecuteNavigationCommand(args.Parameter as EntityObject, newTab);
        }
   }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NavigationViewModel : ViewModel
    {
        private UIElement commandTarget;
        private EntityObject module;
        private ObservableCollection<NavigationSection> navigationSections;
        private NavigationContentViewModel contentViewModel;
        private NavigationRibbonTabViewModel ribbonViewModel;
        private DataContextConnection selectedDataContextConnection;

        public NavigationViewModel()
        {
            // The backing field is still null here, so the setter takes its synchronous branch and
            // initializes the default connection on the calling thread.
            SelectedDataContextConnection = DataContextConnections.Default;
            NavigationSections = new ObservableCollection<NavigationSection>();
        }

        /// <summary>
        /// Setting the module reloads the sections at once; a null module leaves the current
        /// sections in place.
        /// </summary>
        public EntityObject Module
        {
            get { return module; }
            set 
            { 
                module = value;
                OnPropertyChanged("Module");
                LoadSections();
            }
        }

        /// <summary>
        /// While this differs from DefaultCommandTarget, ExecuteActionCommand does nothing and
        /// CanExecuteActionCommand leaves CanExecute untouched.
        /// </summary>
        public UIElement CommandTarget 
        { 
            get 
            {
                return this.commandTarget;
            }

            set
            {
                this.commandTarget = value;
                OnPropertyChanged("CommandTarget");
            }
        }

        public UIElement DefaultCommandTarget { get; set; }

        /// <summary>
        /// Null, or the connection that is already selected, is ignored. A new connection becomes
        /// selected only after it is initialized and has a DataContext. Otherwise the previous
        /// selection stays and no change notification is raised.
        /// </summary>
        public DataContextConnection SelectedDataContextConnection 
        {
            get { return selectedDataContextConnection; }
            set
            {
                if (value != null && value != selectedDataContextConnection)
                {
                    try
                    {
                        if(selectedDataContextConnection != null)
                        {
                            // When switching away from an existing connection, initialization runs
                            // on a thread pool task and both continuations run on the captured UI
                            // synchronization context. The setter therefore returns before the
                            // change takes effect.
                            AddJob(Resources.NavigationModule_OpeningDataContext);
                            var dataContextOperation = Task.Factory.StartNew(() =>
                            {
                                if(!value.Initialized)
                                {
                                    value.Initialize(true, false, true);
                                }
                            });
                            // On success the field is assigned directly instead of through the
                            // setter, so the equality check and initialization do not run a second
                            // time.
                            dataContextOperation.ContinueWith(t =>
                                {
                                    try
                                    {
                                        if (value.Initialized && value.DataContext != null)
                                        {
                                            selectedDataContextConnection = value;
                                            SelectedDataContextConnection.DataContext.RefreshModel();
                                            DataContextChanged();
                                            OnPropertyChanged("SelectedDataContextConnection");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ErrorDialog.ShowErrorMessage(ex);
                                    }

                                    // The busy job is removed whether or not the refresh threw.
                                    RemoveJob(Resources.NavigationModule_OpeningDataContext);
                                }, 
                            System.Threading.CancellationToken.None,
                            TaskContinuationOptions.OnlyOnRanToCompletion, 
                            TaskScheduler.FromCurrentSynchronizationContext());

                            // Runs only when initialization threw. The exception two levels below
                            // the aggregate decides the dialog: a message containing "is locked",
                            // in any letter case, is shown as a plain message, and anything else
                            // gets the error dialog.
                            dataContextOperation.ContinueWith(t =>
                            {
                                RemoveJob(Resources.NavigationModule_OpeningDataContext);
                                Exception ex = t.Exception.InnerException;
                                Logger.Write(LogLevel.Warning, ex);
                                if (ex.InnerException != null && ex.InnerException.Message.ToLower().Contains("is locked"))
                                {
                                    ErrorDialog.ShowMessage(ex.InnerException.Message);
                                }
                                else
                                {
                                    ErrorDialog.ShowErrorMessage(ex);
                                }
                            },
                            System.Threading.CancellationToken.None,
                            TaskContinuationOptions.OnlyOnFaulted,
                            TaskScheduler.FromCurrentSynchronizationContext());
                        }
                        else
                        {
                            // The first selection initializes synchronously, and any exception
                            // reaches the outer catch, which logs it and shows it.
                            if (!value.Initialized)
                            {
                                value.InitializeOrThrow(true, false);
                            }

                            if (value.Initialized && value.DataContext != null)
                            {
                                selectedDataContextConnection = value;
                                SelectedDataContextConnection.DataContext.RefreshModel();
                                DataContextChanged();
                                OnPropertyChanged("SelectedDataContextConnection");
                            }
                        }

                        
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Warning, ex);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
        }

        public NavigationContentViewModel ContentViewModel 
        {
            get { return contentViewModel; }
            set
            {
                this.contentViewModel = value;
                OnPropertyChanged("ContentViewModel");
            }
        }

        public NavigationRibbonTabViewModel RibbonViewModel 
        { 
            get { return ribbonViewModel; }
            set
            {
                if (this.ribbonViewModel != value)
                {
                    ribbonViewModel = value;
                    OnPropertyChanged("RibbonViewModel");
                }
            }
        }

        public ObservableCollection<NavigationSection> NavigationSections
        {
            get { return this.navigationSections; }
            private set 
            { 
                this.navigationSections = value;
                OnPropertyChanged("NavigationSections");
            }
        }

        public void ResetToDefaultCommandTarget()
        {
            // InvalidateRequerySuggested makes WPF query CanExecute again, so action commands
            // re-enable once the default target is back.
            CommandTarget = DefaultCommandTarget;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Looks up the named action in the selected model; an unknown name does nothing.
        /// </summary>
        public void ExecuteActionCommand(object sender, ExecutedRoutedEventArgs args)
        {
            if (this.CommandTarget == DefaultCommandTarget)
            {
                var actionName = args.Parameter as string;
                var connection = SelectedDataContextConnection;

                ModelAction action = null;

                if (connection.DataContext.Model.Actions.TryGetValue(actionName, out action))
                {
                    try
                    {
                        AddJob(Resources.Navigation_ExecutingActionBusy);
                        // Publishing hands the action to a subscriber. Both callbacks remove the
                        // busy job, one after a result and the other as the second callback; a
                        // failed publish removes it in the catch below.
                        EventAggregator.Instance.GetEvent<ExecuteActionEvent>().Publish(new ExecuteActionEventArgs(
                                connection,
                                action,
                                null,
                                null,
                                new Action<ActionResult>(actionResult =>
                                {
                                    // Validation failures are shown as plain messages. That covers
                                    // local ones and those the server reports through a
                                    // JsonDeserializationException carrying the
                                    // ValidationException type name, which show the server text.
                                    // Every other exception gets the error dialog.
                                    if (actionResult.Exception != null)
                                    {
                                        if (actionResult.Exception is ValidationException)
                                        {
                                            ErrorDialog.ShowMessage(actionResult.Exception.Message);
                                        }
                                        else if (actionResult.Exception is JsonDeserializationException && ((JsonDeserializationException)actionResult.Exception).ServerExceptionType == typeof(ValidationException).FullName)
                                        {
                                            ErrorDialog.ShowMessage(((JsonDeserializationException)actionResult.Exception).ServerMessage);
                                        }
                                        else
                                        {
                                            ErrorDialog.ShowErrorMessage(actionResult.Exception);
                                        }
                                    }

                                    RemoveJob(Resources.Navigation_ExecutingActionBusy);
                                }),
                                new Action(() =>
                                {
                                    RemoveJob(Resources.Navigation_ExecutingActionBusy);
                                }))
                            );
                    }
                    catch (Exception ex)
                    {
                        RemoveJob(Resources.Navigation_ExecutingActionBusy);
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
            }
        }

        /// <summary>
        /// CanExecute starts false. The action is enabled only if it exists, has no conditions, is
        /// shown in lists for this context and reports Executable status. Outside the default
        /// target the event args are left as they are.
        /// </summary>
        public void CanExecuteActionCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            if (CommandTarget == DefaultCommandTarget)
            {
                args.CanExecute = false;
                var ctx = SelectedDataContextConnection.DataContext;

                var actionName = args.Parameter as string;
                if (ctx.Model.Actions.TryGetValue(actionName, out var action))
                {
                    if (action.Conditions.IsEmpty() && action.ShowInLists(ctx))
                    {
                        var context = new ExecutionContext { IDataContext = ctx };
                        if (action.GetStatus(context) == Status.Executable)
                        {
                            args.CanExecute = true;
                        }
                    }
                }
            }
        }


        public void ExecuteNavigationCommand(EntityObject entityObject, bool newTab)
        {
            // ContentViewModel must have been assigned before any navigation command runs.
            ContentViewModel.ExecuteNavigationCommand(entityObject, this.SelectedDataContextConnection, newTab);
        }

        /// <summary>
        /// Returns true only when three things hold: an exported ApplicationPart's metadata type
        /// name matches the command's ApplicationPartTypeName, its configuration deserializes to
        /// non-null, and that configuration grants permission in the selected data context. Every
        /// other path returns false.
        /// </summary>
        public bool CanExecuteNavigationCommand(EntityObject navigationCommand)
        {
            if (navigationCommand.GetMember("ApplicationPartTypeName") != null)
            {
                var applicationPart = CompositionCatalog.Current.GetExports<ApplicationPart, ApplicationPartMetadata>()
                                                             .FirstOrDefault(e => e.Metadata.Type.ToString() == navigationCommand.GetMember("ApplicationPartTypeName").ToString());

                if (applicationPart != null)
                {
                    ConfigurationViewModel configuration = ConfigurationViewModel.DeserializeConfigurationViewModel(navigationCommand, applicationPart.Metadata.ApplicationPartConfigurationType);
                    if (configuration != null)
                    {
                        return configuration.HasPermission(SelectedDataContextConnection.DataContext);
                    }
                }
            }

            return false;
        }

        public void DataContextChanged()
        {
            // Sections and ribbon actions are rebuilt only after localizations are prepared. If
            // preparation fails, only the error is shown and the old sections stay.
            Task task = SelectedDataContextConnection.DataContext.Localizer.PrepareLocalizationsAsync(SelectedDataContextConnection.DataContext);

            task.ContinueWith(t =>
            {
                // The continuation is not bound to the UI thread, so the rebuild is marshalled
                // through the dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() => 
                    {
                    LoadSections();
                    RibbonViewModel.UpdateActions(SelectedDataContextConnection.DataContext);
                }));
            },
            TaskContinuationOptions.OnlyOnRanToCompletion);

            task.ContinueWith(t =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage(t.Exception);
                }));
            },
            TaskContinuationOptions.OnlyOnFaulted);
        }        

        public void LoadSections()
        {
            if(module != null)
            {
                // The query returns only commands of this module's sections, ordered by section
                // sort order and then by command sort order.
                var uuid = module.ObjectUuid;
                var parms = new QueryParameter[] { new QueryParameter("@UIModuleUuid", uuid) };

                AddJob(Resources.NavigationModule_LoadingSections);
                SelectedDataContextConnection.DataContext.SelectAsync("From N In NavigationCommand Where N.NavigationSection.UIModule.UIModuleUuid = @UIModuleUuid Order By N.NavigationSection.SortOrder, N.SortOrder Select N", parms).ToList().ToTask().ContinueWith(t =>
                {
                    // switch back to UI thread
                    return this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The busy job is removed before the fault check, so the indicator
                            // clears on failure too.
                            RemoveJob(Resources.NavigationModule_LoadingSections);

                            if (t.IsFaulted)
                            {
                                Logger.Write(LogLevel.Warning, t.Exception, "Error loading navigation sections.");
                                ErrorDialog.ShowErrorMessage(t.Exception);
                                return;
                            }


                            // The existing collection is cleared and refilled rather than
                            // replaced, so bindings to it stay attached. Grouping keeps the order
                            // in which each section first appears, so sections follow their
                            // SortOrder and the commands inside each keep theirs. For example,
                            // results A1, A2, B1 give section A holding A1 and A2, followed by
                            // section B holding B1.
                            NavigationSections.Clear();
                            (from d in t.Result
                             group d by (EntityObject)d.GetMember("NavigationSection") into g
                             select new NavigationSection(selectedDataContextConnection, g.Key, g)).ToList().ForEach(NavigationSections.Add);                            
                        }));


                }).DebugWriteExceptions();
            }
        }
    }
}
