/*
 * View model for a dialog that deletes all signal data of the current user account in the
 * background and reports progress. StartDeleting asks for confirmation, then runs
 * SignalStorageManager.RemoveAllSignalData on a worker task, passing OnProgress as the callback.
 * Progress, error and completion updates are sent to the dispatcher captured at construction.
 * IsDeleting is derived from deleterTask, and both commands are re-queried after each change to
 * it. DataContext must be set before deletion starts, because the worker reads
 * DataContext.DbClient.UserAccountId.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.SignalStorage;
using DaldaVia.UI.Shell.Properties;
using DaldaVia.Windows.Controls;

using Telerik.Windows.Controls;

namespace DaldaVia.UI.Shell
{
    /// <summary>
    /// MEF builds a fresh instance for every import because of NonShared, so each dialog gets its
    /// own progress and task state.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ResetSignalDataPasswordDialogViewModel : INotifyPropertyChanged
    {
        #region private variables

        private int currentProgress;
        private int maximumProgress;

        private string description = string.Empty;
        /// <summary>
        /// Holds the running deletion as a Task&lt;bool&gt;, and is null when no deletion is in
        /// progress or after one has finished.
        /// </summary>
        private Task deleterTask;

        /// <summary>
        /// Set to the dispatcher of the constructing thread, so the instance must be created on the
        /// UI thread for marshalled updates to reach the dialog.
        /// </summary>
        private Dispatcher dispatcher;

        #endregion

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region events

        public event EventHandler Close;

        #endregion

        #region constructor

        public ResetSignalDataPasswordDialogViewModel()
        {
            StartDeletingCommand = new DelegateCommand(o => StartDeleting(), o => !IsDeleting);
            CloseCommand = new DelegateCommand(o => OnClose(), o => CanClose());

            dispatcher = Dispatcher.CurrentDispatcher;
            // Starting at 0 of 1 makes the progress read as empty until the first OnProgress call
            // replaces both values.
            maximumProgress = 1;
            currentProgress = 0;
        }

        #endregion
        #region commands

        public DelegateCommand StartDeletingCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        #endregion
        #region data context

        public DataContext DataContext { get; set; }

        #endregion
        #region properties

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if(description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public int CurrentProgress
        {
            get
            {
                return currentProgress;
            }
            set
            {
                if(currentProgress != value)
                {
                    currentProgress = value;
                    OnPropertyChanged("CurrentProgress");
                }
            }
        }

        public int MaximumProgress
        {
            get
            {
                return maximumProgress;
            }
            set
            {
                if(maximumProgress != value)
                {
                    maximumProgress = value;
                    OnPropertyChanged("MaximumProgress");
                }
            }
        }

        public bool IsDeleting
        {
            get
            {
                // Before the first start the task is null, so this is false; while the task runs
                // it is true; once it has run to completion it is false even before the
                // continuation clears the field.
                return deleterTask != null && deleterTask.Status != TaskStatus.RanToCompletion;
            }
        }

        #endregion

        #region main implementation

        public bool CanClose()
        {
            return !IsDeleting;
        }
        public void StartDeleting()
        {
            // Only an explicit confirmation (DialogResult true) starts the work; a cancelled or
            // closed confirmation leaves everything unchanged.
            RadWindow.Confirm(Resources.ResetSignalDataPassword_ConfirmDelete, (sender, e) =>
            {
                if(e.DialogResult.HasValue && e.DialogResult.Value)
                {
                    // The lambda returns bool, so StartNew yields a Task<bool>, which makes the
                    // cast in the continuation valid.
                    deleterTask = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            Logger.Write(LogLevel.Information, "RemoveAllSignalData: Started for user {0}.", DataContext.DbClient.UserAccountId);
                            SignalStorageManager.RemoveAllSignalData(DataContext, DataContext.DbClient.UserAccountId, OnProgress);
                            Logger.Write(LogLevel.Information, "RemoveAllSignalData: Completed.");
                            return true;
                        }
                        catch(Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex.Message);
                            // BeginInvoke queues the error message on the UI thread without
                            // blocking the worker; returning false then lets the continuation
                            // reset the dialog.
                            dispatcher.BeginInvoke(new Action<Exception>(ErrorDialog.ShowErrorMessage), ex);
                            return false;
                        }
                    });
                    ((Task<bool>)deleterTask).ContinueWith(t =>
                    {
                        if(t.Result)
                        {
                            OnDoneDeleting();
                            return;
                        }
                        dispatcher.BeginInvoke(new Action(() =>
                        {
                            deleterTask = null;
                            OnPropertyChanged("IsDeleting");
                            StartDeletingCommand.InvalidateCanExecute();
                            CloseCommand.InvalidateCanExecute();
                        }));
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);

                    // These notifications are raised right after the task starts, so both commands
                    // disable while the deletion runs.
                    OnPropertyChanged("IsDeleting");
                    StartDeletingCommand.InvalidateCanExecute();
                    CloseCommand.InvalidateCanExecute();
                }
            });
        }
        public void OnProgress(int current, int max)
        {
            // Invoke is synchronous, so the worker waits until the UI has applied each update; for
            // example, OnProgress(3, 10) shows 3 of 10.
            dispatcher.Invoke(new Action(() =>
            {
                CurrentProgress = current;
                MaximumProgress = max;
            }));
        }

        #endregion

        #region implementation

        protected void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnDoneDeleting()
        {
            // Clearing the task before the alert makes IsDeleting false, which allows closing even
            // while the alert is open.
            deleterTask = null;
            OnPropertyChanged("IsDeleting");

            dispatcher.Invoke(new Action(() =>
            {
                // Close is raised only after the user dismisses the success alert, and the
                // commands are re-queried afterwards.
                RadWindow.Alert(Resources.ResetSignalDataPassword_SignalsDeletedSuccessfully, (sender, e) =>
                {
                    OnClose();
                    StartDeletingCommand.InvalidateCanExecute();
                    CloseCommand.InvalidateCanExecute();
                });
            }));
        }
        private void OnClose()
        {
            // Raised with null event arguments; nothing happens when no handler is subscribed.
            if(Close != null)
                Close(this, null);
        }

        #endregion
    }
}
