/*
 * Holds the state and start-up wiring of a WPF list control that runs as an application part:
 * dependency properties carry the list's identity (ListName, ListConfiguration, ModelEntityName,
 * List), its query inputs, its results and its display flags, and private fields track the
 * template parts, selection, grouping and the last query run. The static constructor fixes the
 * default style, size and a class-wide command binding for view actions. The instance constructor
 * registers converters as resources, subscribes to entity data updates, creates the collections
 * and hooks Loaded, DataContextConnectionChanged and, with tracing on, IsBusyChanged. When the
 * data context connection changes, a list named by ListName is looked up in the model's entity
 * views. On the first Loaded after the template is applied, a list marked ExecuteOnOpen runs its
 * query at once or defers it until the busy state changes.
 */
using System.Diagnostics.Contracts;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Reflection;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
	using Telerik.Windows;
	using Telerik.Windows.Controls;
	using Telerik.Windows.Controls.GridView;
    using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
    using DaldaVia.Common;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.DataModel.View;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
	using DaldaVia.UI.Common.Converters;
	using DaldaVia.UI.Common.Events;
	using DaldaVia.UI.Common.Modularity;
	using DaldaVia.UI.Common.Tracing;
	using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
	using DaldaVia.Windows.Controls.Properties;
	using DaldaVia.Windows.Controls.Reporting;
	using ExpressionConverter = DaldaVia.UI.Common.Converters.ExpressionConverter;
	using BooleanToVisibilityConverter = DaldaVia.UI.Common.Converters.BooleanToVisibilityConverter;
	using GuidConverter = DaldaVia.UI.Common.Converters.GuidConverter;
	using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

    /// <summary>
    ///     A named list is used to show a list, whose configuration is saved in the model by the name specified.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [TemplatePart(Name = "PART_ListContainer", Type = typeof (ContentControl))]
    [TemplatePart(Name = "PART_FilterForm", Type = typeof (FilterForm))]
    [ApplicationPartMetadata(
        Type = typeof (NamedList),
        InvariantFriendlyName = "Named List of Model Entities",
        ApplicationPartConfigurationType = typeof (NamedListConfiguration),
        ApplicationPartConfigurationViewType = typeof (NamedListConfigurationView))]
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        ///     Identifies the <see cref="NamedList.Items" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
            "Items", typeof(IEnumerable<EntityObject>), typeof(NamedList), new PropertyMetadata(default(IEnumerable), OnItemsChanged));

        /// <summary>
        /// Identifies the <see cref="NamedList.Condition" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register(
            "Condition", typeof(string), typeof(NamedList), new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ListName" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ListNameProperty = DependencyProperty.Register(
            "ListName", typeof (string), typeof (NamedList), new PropertyMetadata(null, OnListNameChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ListConfiguration" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ListConfigurationProperty = DependencyProperty.Register(
            "ListConfiguration", typeof (string), typeof (NamedList), new PropertyMetadata(null, OnListConfigurationChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ModelEntityName" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ModelEntityNameProperty = DependencyProperty.Register("ModelEntityName",
            typeof (string), typeof (NamedList), new PropertyMetadata(null, OnModelEntityNameChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.List" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ListProperty =
            DependencyProperty.Register("List", typeof (List), typeof (NamedList), new PropertyMetadata(null, OnListChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.Count" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register(
            "Count", typeof(int), typeof(NamedList), new PropertyMetadata(0));

        /// <summary>
        ///     Identifies the <see cref="NamedList.Query" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty QueryProperty = DependencyProperty.Register(
            "Query", typeof(string), typeof(NamedList), new PropertyMetadata(null, OnQueryChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.AllowCopy" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty AllowCopyProperty = DependencyProperty.Register(
            "AllowCopy", typeof(bool), typeof(NamedList), new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="NamedList.HasError" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register(
            "HasError", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.Error" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register(
            "Error", typeof(string), typeof(NamedList), new PropertyMetadata(null, OnErrorChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.MoreRowsAvailable" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty MoreRowsAvailableProperty = DependencyProperty.Register(
            "MoreRowsAvailable", typeof (bool), typeof (NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ShowToolbar" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ShowToolbarProperty = DependencyProperty.Register(
            "ShowToolbar", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ShowGroupPanel" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(
            "ShowGroupPanel", typeof (bool), typeof (NamedList), new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ShowViewActions" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ShowViewActionsProperty = DependencyProperty.Register(
            "ShowViewActions", typeof(bool), typeof(NamedList), new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ExecutionError" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ExecutionErrorProperty = DependencyProperty.Register(
            "ExecutionError", typeof(string), typeof(NamedList), new PropertyMetadata(null, OnExecutionErrorChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.HasExecutionError" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty HasExecutionErrorProperty = DependencyProperty.Register(
            "HasExecutionError", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ShowFilter" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ShowFilterProperty = DependencyProperty.Register(
            "ShowFilter", typeof(bool), typeof(NamedList), new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="NamedList.AstStatement" /> dependency property. This field is read-only.
        /// </summary>
        internal static readonly DependencyProperty AstStatementProperty = DependencyProperty.Register(
            "AstStatement", typeof(AstStatement), typeof(NamedList), new PropertyMetadata(null, OnAstStatementChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.Actions" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(
            "Actions", typeof(ObservableCollection<ModelAction>), typeof(NamedList), new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ViewActions" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ViewActionsProperty = DependencyProperty.Register(
            "ViewActions", typeof(ObservableCollection<KeyValuePair<string, ModelAction>>), typeof(NamedList),
            new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.HasActions" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty HasActionsProperty = DependencyProperty.Register(
            "HasActions", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ModelHasChanged" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ModelHasChangedProperty = DependencyProperty.Register(
            "ModelHasChanged", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.IsInForm" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty IsInFormProperty = DependencyProperty.Register(
            "IsInForm", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.IsFilterExpanded" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty IsFilterExpandedProperty = DependencyProperty.Register(
            "IsFilterExpanded", typeof(bool), typeof(NamedList), new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="NamedList.MaximumNumberOfRows" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty MaximumNumberOfRowsProperty = DependencyProperty.Register(
            "MaximumNumberOfRows", typeof(int?), typeof(NamedList), new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ReactToExecuteCommand" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ReactToExecuteCommandProperty =
            DependencyProperty.Register("ReactToExecuteCommand", typeof (bool), typeof (NamedList), new PropertyMetadata(true));

        /// <summary>
        ///     Identifies the <see cref="NamedList.FullTextFilterValue" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty FullTextFilterValueProperty = DependencyProperty.Register(
            "FullTextFilterValue", typeof (string), typeof (NamedList), new PropertyMetadata(null, OnFullTextFilterValueChanged));

        /// <summary>
        ///     Identifies the <see cref="NamedList.AdvancedFilterValue" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty AdvancedFilterValueProperty = DependencyProperty.Register(
            "AdvancedFilterValue", typeof (string), typeof (NamedList), new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ConfirmDiscardPendingChanges" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ConfirmDiscardPendingChangesProperty = DependencyProperty.Register(
            "ConfirmDiscardPendingChanges", typeof (string), typeof (NamedList),
            new PropertyMetadata(DaldaVia.Windows.Controls.Properties.Resources.NamedList_ConfirmDiscardPendingChanges));

        /// <summary>
        ///     Identifies the <see cref="NamedList.EditModelEntity" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty EditModelEntityProperty = DependencyProperty.Register(
            "EditModelEntity", typeof (ModelEntityBase), typeof (NamedList), new PropertyMetadata(null, OnEditModelEntityChanged));

        /// <summary>
        /// Identifies the DefaultReportConfiguration dependency property; it defaults to null and
        /// has no change callback, so assigning it triggers nothing in this control by itself.
        /// </summary>
        public static readonly DependencyProperty DefaultReportConfigurationProperty = DependencyProperty.Register(
            "DefaultReportConfiguration", typeof(ReportConfiguration), typeof(NamedList),
            new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.ResultViews" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty ResultViewsProperty = DependencyProperty.Register(
            "ResultViews", typeof (ObservableCollection<ResultViewBase>), typeof (NamedList), new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.HiddenConditions" /> dependency property. This field is read-only.
        /// </summary>
        internal static readonly DependencyProperty HiddenConditionsProperty =
            DependencyProperty.Register("HiddenConditions", typeof(Dictionary<string, object>), typeof(NamedList), new PropertyMetadata(null));

        /// <summary>
        ///     Identifies the <see cref="NamedList.DataIsLoaded" /> dependency property. This field is read-only.
        /// </summary>
        internal static readonly DependencyProperty DataIsLoadedProperty =
            DependencyProperty.Register("DataIsLoaded", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        ///     Identifies the <see cref="NamedList.DoNotLoadReportViews" /> dependency property. This field is read-only.
        /// </summary>
        public static readonly DependencyProperty DoNotLoadReportViewsProperty = DependencyProperty.Register(
            "DoNotLoadReportViews", typeof(bool), typeof(NamedList), new PropertyMetadata(false));

        /// <summary>
        /// A span of 300 milliseconds shared by every instance; being static and readonly, it
        /// cannot be set per list or changed at run time.
        /// </summary>
        private static readonly TimeSpan DoubleClickThreshold = TimeSpan.FromMilliseconds(300);

        // ReSharper disable once InconsistentNaming
        private readonly List<Guid?> selectedItems = new List<Guid?>();
        /// <summary>
        /// Created once with the instance and never reassigned, so any code holding this dictionary
        /// keeps seeing the same object; only its contents can change.
        /// </summary>
        private readonly Dictionary<string, bool> groupState = new Dictionary<string, bool>();
        /// <summary>
        /// Like groupState, a single readonly list per instance whose contents, not its reference,
        /// are what change.
        /// </summary>
        private readonly List<Group> groupColumnState = new List<Group>();

        /// <summary>
        /// Null until it is assigned; SelectedItems returns an empty list rather than reading the
        /// grid while this is still null.
        /// </summary>
        private RadGridView listDataGrid;
        /// <summary>
        /// The Loaded handler does nothing while this is null, so the execute-on-open step waits
        /// until the container has been found.
        /// </summary>
        private ContentControl listContainer;
        /// <summary>
        /// May stay null; the Loaded handler treats a missing filter form the same as a form with
        /// no filter and executes at once.
        /// </summary>
        private FilterForm filterForm;

        private double verticalScrollPosition;

        /// <summary>
        /// Starts true for each new instance.
        /// </summary>
        private bool firstLoad = true;
        private bool listConfigurationHasChanged;
        /// <summary>
        /// Set together with loaded at the end of the first Loaded pass that finds the container,
        /// so that pass runs at most once per instance even if the control is loaded again.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Set at the start of that pass, before Execute is called, so a nested Loaded raised
        /// during execution does not enter the block a second time.
        /// </summary>
        private bool loaded;
        private bool listHasChanged;
        private bool showAllRows;
        private CustomFilterDescriptor customFilterDescriptor;
        private DateTime lastClick;
        private Binding rowBackgroundBinding;
        private MouseButtonEventHandler mouseButtonEventHandler;
        private bool ignoreChanges;
        /// <summary>
        /// Fully qualified because the file imports no System.Threading namespace.
        /// </summary>
        private System.Threading.CancellationTokenSource queryCancellationTokenSource;
        private string lastExecutedQuery;
        private List<QueryParameter> lastQueryParameters;
        /// <summary>
        /// Both permission flags start false until something sets them.
        /// </summary>
        private bool hasInsertPermission;
        private bool hasDeletePermission;
        /// <summary>
        /// Backing field for InternalList, which the Loaded handler and HasPendingChanges read for
        /// ExecuteOnOpen and EditMode.
        /// </summary>
        private List internalList;

        /// <summary>
        ///     Static class constructor. Sets resources up for instances of this class.
        /// </summary>
        static NamedList()
        {
            // Points the default style key at NamedList so the theme style keyed by this type is
            // used instead of the base class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (NamedList), new FrameworkPropertyMetadata(typeof (NamedList)));

            // These statics are set once per application domain; changing DefaultWidth or
            // DefaultHeight later affects every list that reads them afterwards.
            DefaultWidth = 800;
            DefaultHeight = 600;

            // The execute handler casts the sender to NamedList and passes the parameter through
            // "as ModelAction", so a parameter of any other type reaches ExecuteViewAction as
            // null.
            var executeViewActionCommandBinding = new CommandBinding(
                DaldaViaCommands.ExecuteViewAction,
                // ReSharper disable once AssignNullToNotNullAttribute
                (o, e) => ((NamedList)o).ExecuteViewAction(e.Parameter as ModelAction),
                (o, e) =>
                {
                    // Always allowed: the command counts as enabled whatever its parameter is,
                    // including null.
                    e.CanExecute = true;
                });
            // A class command binding applies to every NamedList instance; registering it in the
            // static constructor makes it happen only once per type.
            CommandManager.RegisterClassCommandBinding(typeof(NamedList), executeViewActionCommandBinding);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="NamedList" /> class.
        /// </summary>
        public NamedList()
        {
            // ensure tood required resources
            ApplicationResources.EnsureResource(new DataContextIsAdminToVisibilityConverter());
            // Each of these calls builds a new converter instance every time a list is
            // constructed; the XAML can refer to these converters as resources.
            ApplicationResources.EnsureResource(new ExpressionConverter());
            ApplicationResources.EnsureResource(new ApplicationPartDataContextConverter());
            ApplicationResources.EnsureResource(new BooleanToVisibilityConverter());
            ApplicationResources.EnsureResource(new BooleanToGridLengthConverter());
            ApplicationResources.EnsureResource(new StringSplittingConverter());
            ApplicationResources.EnsureResource(new DateFormatConverter());
            ApplicationResources.EnsureResource(new DecimalFormatConverter());
            ApplicationResources.EnsureResource(new BooleanNotConverter());
            ApplicationResources.EnsureResource(new GuidConverter());
            ApplicationResources.EnsureResource(new BinaryConverter());
            ApplicationResources.EnsureResource(new ByteArrayToImageConverter());
            ApplicationResources.EnsureResource(new BooleanToTextConverter());
            ApplicationResources.EnsureResource(new BooleanCompareConverter());
            ApplicationResources.EnsureResource(new FindResourceConverter());

            // New lists dock to the right unless something sets another position later.
            DefaultDockPosition = DockPosition.Right;

            // Handlers run on the UI thread, and the filter delegate returns true for every
            // payload, so no update event is filtered out at this point.
            EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Subscribe(
                ModelEntityDataUpdated, ThreadOption.UIThread, false, delegate { return true; });

            // The collections are created here, before any binding can read them; their setters
            // are private, so consumers change their contents rather than replacing them.
            Actions = new ObservableCollection<ModelAction>();
            ViewActions = new ObservableCollection<KeyValuePair<string, ModelAction>>();
            HiddenConditions = new Dictionary<string, object>();
            Parameters = new ParameterCollection();
            ExternalParameters = new List<QueryParameter>();
            ResultViews = new ObservableCollection<ResultViewBase>();

            // Built once per instance and kept in a field, so the same delegate object is
            // available whenever the row handler is attached or detached.
            mouseButtonEventHandler = new MouseButtonEventHandler(this.GridViewRow_OnMouseLeftButtonUp);

            Loaded += (sender, e) =>
            {
                // All three conditions must hold: not yet initialized, template container present
                // and not yet loaded; if the container is still null, both flags stay false and a
                // later Loaded can try again.
                if (!initialized && listContainer != null && !loaded)
                {
                    loaded = true;

                    // Nothing runs on open unless the list configuration asks for ExecuteOnOpen; a
                    // null InternalList also skips the block.
                    if (InternalList != null && InternalList.ExecuteOnOpen)
                    {
                        // No filter form, or a form that holds no filter value, means the query
                        // can run straight away.
                        if ((filterForm == null || !filterForm.HasFilter))
                        {
                            // While the control is busy the run is deferred:
                            // ExecuteOnIsBusyChanged is attached to IsBusyChanged instead of
                            // executing now.
                            if (IsBusy)
                            {
                                IsBusyChanged += this.ExecuteOnIsBusyChanged;
                            }
                            else
                            {
                                // The argument passed is false on every execute-on-open path in
                                // this handler.
                                this.Execute(false);
                            }
                        }
                        else if (filterForm != null && this.ParentOfType<NamedForm>() != null)
                        {
                            // Reached when the filter form does hold a filter but the list sits
                            // inside a NamedForm; the list executes anyway, with the same busy
                            // deferral as above.
                            if (IsBusy)
                            {
                                IsBusyChanged += this.ExecuteOnIsBusyChanged;
                            }
                            else
                            {
                                this.Execute(false);
                            }
                        }
                        else if ((filterForm != null && filterForm.HasFilter) && Items != null && listDataGrid == null)
                        {
                            // Reached when a filter exists, the list is not in a NamedForm, Items
                            // is already set and the grid has not been found; the existing items
                            // are redrawn through ReloadAllViews and no query runs.
                            ReloadAllViews();
                        }
                    }

                    // Marks the one-time start-up as done, whichever branch ran, including when
                    // ExecuteOnOpen was false.
                    initialized = true;
                }
            };

            Unloaded += (sender, e) =>
            {
            };

            // Runs on each connection change, so both the list lookup and the row limit below are
            // retried every time the connection changes.
            this.DataContextConnectionChanged += (sender, e) =>
            {
                // Only a named list that has not been resolved yet is looked up, so a List
                // assigned directly is never overwritten here.
                if (!String.IsNullOrEmpty(ListName) && List == null)
                {
                    // The name must exist in the model's entity views; otherwise no lookup by
                    // indexer is attempted.
                    if (DataContextConnection.DataContext.Model.EntityViews.Contains(ListName))
                    {
                        var entityView = DataContextConnection.DataContext.Model.EntityViews[ListName];
                        // The entity view's Configuration is cast directly to List, so a
                        // configuration of any other type makes this cast throw.
                        List = (List) entityView.Configuration;
                    }
                    else
                    {
                        // An unknown name is both logged and shown through Error, and List stays
                        // null.
                        Logger.Write(LogLevel.Error, "There is no list with the name {0} defined.", ListName);
                        Error = string.Format("There is no list with the name {0} defined.", ListName);
                    }
                }

                // Only a null limit is filled in from the configuration, so a MaximumNumberOfRows
                // set explicitly, even to 0, is kept.
                if ((MaximumNumberOfRows == null))
                {
                    MaximumNumberOfRows = NamedListConfiguration.GetNumberOfItemsInLists(DataContextConnection);
                }
            };

            // Tracing is checked once, at construction; a list created while tracing was off never
            // gets this handler.
            if (Tracing.IsEnabled)
            {
                IsBusyChanged += delegate
                {
                    // A trace action is entered when the list becomes busy, but only if none is
                    // open yet, so repeated busy signals do not nest actions.
                    if (IsBusy && TracingContext == null)
                    {
                        // The action name falls back from ListName to ModelEntityName to
                        // "unknown": for example, an empty ListName with ModelEntityName "Order"
                        // is traced as "Order".
                        TracingContext = Tracing.Instance.EnterAction(string.IsNullOrEmpty(ListName) ? (string.IsNullOrEmpty(ModelEntityName) ? "unknown" : ModelEntityName) : ListName, "NamedList", null, this);
                    }
                    else if (!IsBusy && TracingContext != null)
                    {
                        // Leaving the action and clearing TracingContext lets the next busy period
                        // open a new action.
                        Tracing.Instance.LeaveAction(TracingContext);
                        TracingContext = null;
                    }
                };
            }

            // Instance command bindings are added last, after the collections and event handlers
            // exist.
            this.CreateCommandBindings();
        }

        public event EventHandler<ListItemSelectedEventArgs> ItemSelected;
        public event EventHandler<EventArgs> RequerySuggested;
        public event EventHandler<ErrorEventArgs> ErrorOccured;
        public event EventHandler<EventArgs> ItemsChanged;
        public event EventHandler<ShowFormInListEventArgs> ShowForm;

        /// <summary>
        /// Static, so one value is shared by every NamedList; the static constructor sets it to
        /// 800.
        /// </summary>
        public static double DefaultWidth { get; set; }
        public static double DefaultHeight { get; set; }

        /// <summary>
        /// Holds the value returned by Tracing.Instance.EnterAction while busy and is reset to null
        /// when the action is left.
        /// </summary>
        public string TracingContext { get; set; }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool ReactToExecuteCommand
        {
            get { return (bool)GetValue(ReactToExecuteCommandProperty); }
            set { SetValue(ReactToExecuteCommandProperty, value); }
        }

        /// <summary>
        /// Null by default; the DataContextConnectionChanged handler fills it from
        /// NamedListConfiguration when it is still null.
        /// </summary>
        public int? MaximumNumberOfRows
        {
            get { return (int?)GetValue(MaximumNumberOfRowsProperty); }
            set { SetValue(MaximumNumberOfRowsProperty, value); }
        }

        public bool MoreRowsAvailable
        {
            get { return (bool)GetValue(MoreRowsAvailableProperty); }
            set { SetValue(MoreRowsAvailableProperty, value); }
        }

        /// <summary>
        /// Defaults to false, unlike ShowGroupPanel, ShowViewActions and ShowFilter, which default
        /// to true.
        /// </summary>
        public bool ShowToolbar
        {
            get { return (bool)GetValue(ShowToolbarProperty); }
            set { SetValue(ShowToolbarProperty, value); }
        }

        public bool ShowGroupPanel
        {
            get { return (bool)GetValue(ShowGroupPanelProperty); }
            set { SetValue(ShowGroupPanelProperty, value); }
        }

        public bool ShowViewActions
        {
            get { return (bool)GetValue(ShowViewActionsProperty); }
            set { SetValue(ShowViewActionsProperty, value); }
        }

        public string Condition
        {
            get { return (string)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// Setting this raises OnListChanged; it can be set directly or resolved from ListName when
        /// the data context connection changes.
        /// </summary>
        public List List
        {
            get { return (List) GetValue(ListProperty); }
            set { SetValue(ListProperty, value); }
        }

        public string ModelEntityName
        {
            get { return (string) GetValue(ModelEntityNameProperty); }
            set { SetValue(ModelEntityNameProperty, value); }
        }

        /// <summary>
        /// Setting this raises OnListNameChanged; the name is also used as the trace action name.
        /// </summary>
        public string ListName
        {
            get { return (string) GetValue(ListNameProperty); }
            set { SetValue(ListNameProperty, value); }
        }

        public string ListConfiguration
        {
            get { return (string) GetValue(ListConfigurationProperty); }
            set { SetValue(ListConfigurationProperty, value); }
        }

        public ModelEntityBase EditModelEntity
        {
            get { return (ModelEntityBase) GetValue(EditModelEntityProperty); }
            set { SetValue(EditModelEntityProperty, value); }
        }

        /// <summary>
        /// Bindings and direct SetValue calls go straight to the dependency property and skip this
        /// setter, so only the property callback runs for them.
        /// </summary>
        public IEnumerable<EntityObject> Items
        {
            get { return (IEnumerable<EntityObject>) GetValue(ItemsProperty); }
            set
            {
                SetValue(ItemsProperty, value);
                // Runs after SetValue, so the parameterless OnItemsChanged runs only for
                // assignments made through this CLR property, in addition to the registered
                // OnItemsChanged callback.
                this.OnItemsChanged();
            }
        }

        public int Count
        {
            get { return (int) GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        public string Query
        {
            get
            {
                return (string) GetValue(QueryProperty);
            }
            set { SetValue(QueryProperty, value); }
        }

        public bool AllowCopy
        {
            get { return (bool) GetValue(AllowCopyProperty); }
            set { SetValue(AllowCopyProperty, value); }
        }

        public string Error
        {
            get { return (string) GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }

        public string ExecutionError
        {
            get { return (string) GetValue(ExecutionErrorProperty); }
            set { SetValue(ExecutionErrorProperty, value); }
        }

        public bool HasError
        {
            get { return (bool) GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        public bool HasExecutionError
        {
            get { return (bool) GetValue(HasExecutionErrorProperty); }
            set { SetValue(HasExecutionErrorProperty, value); }
        }

        public bool ShowFilter
        {
            get { return (bool) GetValue(ShowFilterProperty); }
            set { SetValue(ShowFilterProperty, value); }
        }

        /// <summary>
        /// Computed on each read and not stored in a dependency property, so nothing is notified
        /// when it changes.
        /// </summary>
        public bool HasPendingChanges
        {
            get
            {
                // Only an editable list (EditMode.AllowEdit) with items can have pending changes;
                // a list in any other edit mode always reports false.
                if (InternalList != null && InternalList.EditMode == EditMode.AllowEdit && Items != null)
                {
                    // True as soon as one item has IsChanged set: for example, three items with
                    // only the second changed gives true; an empty Items gives false.
                    return Items.FirstOrDefault(i => i.IsChanged) != null;
                }

                return false;
            }
        }

        /// <summary>
        /// The setter is private, so consumers change the collection's contents; the constructor
        /// assigns it once.
        /// </summary>
        public ObservableCollection<ModelAction> Actions
        {
            get { return (ObservableCollection<ModelAction>) GetValue(ActionsProperty); }
            private set { SetValue(ActionsProperty, value); }
        }

        public ObservableCollection<KeyValuePair<string, ModelAction>> ViewActions
        {
            get { return (ObservableCollection<KeyValuePair<string, ModelAction>>) GetValue(ViewActionsProperty); }
            private set { SetValue(ViewActionsProperty, value); }
        }

        /// <summary>
        /// Defaults to false and can only be set from inside this class.
        /// </summary>
        public bool HasActions
        {
            get { return (bool) GetValue(HasActionsProperty); }
            private set { SetValue(HasActionsProperty, value); }
        }

        public bool ModelHasChanged
        {
            get { return (bool) GetValue(ModelHasChangedProperty); }
            private set { SetValue(ModelHasChangedProperty, value); }
        }

        /// <summary>
        /// Private setter; defaults to false.
        /// </summary>
        public bool IsInForm
        {
            get { return (bool) GetValue(IsInFormProperty); }
            private set { SetValue(IsInFormProperty, value); }
        }

        public bool IsFilterExpanded
        {
            get { return (bool) GetValue(IsFilterExpandedProperty); }
            set { SetValue(IsFilterExpandedProperty, value); }
        }

        /// <summary>
        /// Defaults to the NamedList_ConfirmDiscardPendingChanges resource string, read once when
        /// the dependency property is registered.
        /// </summary>
        public string ConfirmDiscardPendingChanges
        {
            get { return (string) GetValue(ConfirmDiscardPendingChangesProperty); }
            set { SetValue(ConfirmDiscardPendingChangesProperty, value); }
        }

        public ReportConfiguration DefaultReportConfiguration
        {
            get { return (ReportConfiguration)GetValue(DefaultReportConfigurationProperty); }
            set { SetValue(DefaultReportConfigurationProperty, value); }
        }

        /// <summary>
        ///     Gets the result views.
        /// </summary>
        /// <value>
        ///     The result views.
        /// </value>
        public ObservableCollection<ResultViewBase> ResultViews
        {
            // Created empty in the constructor; the private setter keeps callers from replacing
            // the collection itself.
            get { return (ObservableCollection<ResultViewBase>) GetValue(ResultViewsProperty); }
            private set { SetValue(ResultViewsProperty, value);} 
        }

        /// <summary>
        ///     Gets the selected items.
        /// </summary>
        /// <value>The selected items.</value>
        public IList SelectedItems
        {
            get
            {
                // A new empty list is returned while the grid is missing, so callers never get
                // null, and changes to that list affect nothing.
                return listDataGrid != null ? GetSelectedItems() : new List<EntityObject>();
            }
        }

        public string FullTextFilterValue
        {
            get { return (string) GetValue(FullTextFilterValueProperty); }
            set { SetValue(FullTextFilterValueProperty, value); }
        }

        public string AdvancedFilterValue
        {
            get { return (string) GetValue(AdvancedFilterValueProperty); }
            set { SetValue(AdvancedFilterValueProperty, value); }
        }

        /// <summary>
        /// Created empty in the constructor and never replaced from outside, since the setter is
        /// private.
        /// </summary>
        public List<QueryParameter> ExternalParameters { get; private set; }

        /// <summary>
        /// Created once in the constructor; the private setter keeps the instance fixed.
        /// </summary>
        internal ParameterCollection Parameters { get; private set; }

        /// <summary>
        /// Setting this raises OnAstStatementChanged.
        /// </summary>
        internal AstStatement AstStatement
        {
            get { return (AstStatement)GetValue(AstStatementProperty); }
            set { SetValue(AstStatementProperty, value); }
        }

        /// <summary>
        /// Created empty in the constructor; since the dictionary is mutable, code holding it can
        /// add or remove conditions without a property change being raised.
        /// </summary>
        internal Dictionary<string, object> HiddenConditions
        {
            get { return (Dictionary<string, object>) GetValue(HiddenConditionsProperty); }
            set { SetValue(HiddenConditionsProperty, value); }
        }
        
        /// <summary>
        /// Public accessors over a dependency property whose identifier field is internal; defaults
        /// to false.
        /// </summary>
        public bool DataIsLoaded
        {
            get { return (bool)GetValue(DataIsLoadedProperty); }
            set { SetValue(DataIsLoadedProperty, value); }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool DoNotLoadReportViews
        {
            get { return (bool) GetValue(DoNotLoadReportViewsProperty); }
            set { SetValue(DoNotLoadReportViewsProperty, value); }
        }

        /// <summary>
        /// Internal, with a private setter, so only this class assigns it.
        /// </summary>
        internal ModelEntityBase ModelEntity { get; private set; }

        private Control lastInputControl;
    }
}
