/*
 * Holds the state of the list dashboard view: the selected data context connection, the filter
 * list, the active list and the configuration, plus commands that apply the filter and reset the
 * docking layout. Choosing a connection initializes it, on the calling thread the first time and
 * on a background task afterwards. Only then does it store the connection and raise change
 * notification, so bindings never receive a connection that failed to initialize. Applying the
 * filter pushes the filter form's values first and then raises ApplyFilter for listeners.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Controls.Primitives;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Common;
using System.Threading.Tasks;
using System.Threading;
using DaldaVia.Data;

using DaldaVia.UI.Modules.ListDashboard;
using DaldaVia.UI.Modules.ListDashboard.Properties;

namespace DaldaVia.UI.Modules.ListDashboard
{
    /// <summary>
    /// Each import gets its own instance because of the NonShared creation policy.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ListDashboardViewModel : ViewModel
    {
        public static readonly DependencyProperty ApplyCommandProperty =
           DependencyProperty.Register("ApplyCommand", typeof(DelegateCommand), typeof(ListDashboardViewModel));

        public static readonly DependencyProperty ResetLayoutCommandProperty =
            DependencyProperty.Register("ResetLayoutCommand", typeof(DelegateCommand), typeof(ListDashboardViewModel));


        public ListDashboardViewModel()
        {
            // The backing field is still null here, so this assignment takes the synchronous
            // branch of the setter and the default connection is ready when construction ends.
            SelectedDataContextConnection = DataContextConnections.Default;

            ApplyCommand = new DelegateCommand(o => OnApplyFilter(), o => true);
            ResetLayoutCommand = new DelegateCommand(o =>
            {
                // Clearing the stored docking layout and re-raising the connection's change
                // notification makes bindings on that property re-read it; the connection itself
                // is not changed.
                DaldaViaApplication.Current.ApplicationSettings.ListDashboardDockingLayout = null;
                OnPropertyChanged("SelectedDataContextConnection");
            }, o => true);
        }

        public event EventHandler<EventArgs> ApplyFilter;

        public DelegateCommand ApplyCommand
        {
            get { return (DelegateCommand)GetValue(ApplyCommandProperty); }
            private set { SetValue(ApplyCommandProperty, value); }
        }

        public DelegateCommand ResetLayoutCommand
        {
            get { return (DelegateCommand)GetValue(ResetLayoutCommandProperty); }
            private set { SetValue(ResetLayoutCommandProperty, value); }
        }

        private DataContextConnection selectedDataContextConnection;

        public DataContextConnection SelectedDataContextConnection
        {
            get { return selectedDataContextConnection; }
            set
            {
                // Null and the current connection are ignored. The field is replaced only once the
                // new connection is initialized and has a DataContext, so after a failure the old
                // connection stays selected.
                if (value != null && value != selectedDataContextConnection)
                {
                    try
                    {
                        if (selectedDataContextConnection != null)
                        {
                            AddJob(Properties.Resources.ListDashboardModule_OpeningDataContext);

                            // Later switches initialize off the calling thread while a busy job is
                            // shown. The two continuations below run on the synchronization
                            // context captured here, so the setter needs a thread that has one,
                            // such as the UI thread.
                            Task newDataContextTask = Task.Factory.StartNew(() =>
                            {
                                if (!value.Initialized)
                                {
                                    value.Initialize(true, false, true);
                                }
                            });
                            // Runs only when initialization finished without an exception; the
                            // busy job is removed whether or not applying the connection throws.
                            newDataContextTask.ContinueWith(t =>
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
                                catch (Exception e)
                                {
                                    ErrorDialog.ShowErrorMessage(e);
                                }

                                RemoveJob(Properties.Resources.ListDashboardModule_OpeningDataContext);
                            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

                            // Runs only when initialization faulted. t.Exception is the
                            // AggregateException, so its InnerException is what Initialize threw.
                            // If that exception's own inner message contains "is locked" in any
                            // letter case, only that message is shown; otherwise the full error is
                            // shown.
                            newDataContextTask.ContinueWith(t =>
                            {
                                RemoveJob(Properties.Resources.ListDashboardModule_OpeningDataContext);
                                Exception e = t.Exception.InnerException;
                                Logger.Write(LogLevel.Error, e);
                                if (e.InnerException != null && e.InnerException.Message.ToLower().Contains("is locked"))
                                {
                                    ErrorDialog.ShowMessage(e.InnerException.Message, null);
                                }
                                else
                                {
                                    ErrorDialog.ShowErrorMessage(e);
                                }
                            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                        }
                        else
                        {
                            // The first connection is initialized on the calling thread, and any
                            // exception thrown here reaches the catch below, which logs it and
                            // shows it.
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
                    catch (Exception e)
                    {
                        Logger.Write(LogLevel.Error, e);
                        ErrorDialog.ShowErrorMessage(e);
                    }
                }
            }
        }

        public void DataContextChanged()
        {
        }

        public NamedList FilterList { get; set; }

        private NamedList activeList;

        /// <summary>
        /// The list of the active pane: the target of the ribbon's list commands (new, export, actions).
        /// </summary>
        public NamedList ActiveList
        {
            get { return activeList; }
            set
            {
                activeList = value;
                OnPropertyChanged("ActiveList");
            }
        }
        public ListDashboardConfiguration Configuration { get; set; }

        /// <summary>
        /// UpdateFilter on the filter form runs before the event is raised, so ApplyFilter handlers
        /// see the updated filter. When no FilterForm is found under FilterList, only the event is
        /// raised.
        /// </summary>
        public void OnApplyFilter()
        {
            var filterForm = FilterList.ChildrenOfType<FilterForm>().FirstOrDefault();
            if (filterForm != null)
            {
                filterForm.UpdateFilter();
            }

            if (ApplyFilter != null)
            {
                ApplyFilter(this, new EventArgs());
            }
        }
    }
}
