using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Properties;
using DaldaVia.Windows.Controls;
using DaldaVia.SignalStorage;

namespace DaldaVia.UI.Configuration
{
	/// <summary>
	/// Implements an reset signal data password dialog view model.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class ResetSignalDataPasswordDialogViewModel : INotifyPropertyChanged
	{
		private int _currentProgress;
		private int _maximumProgress;
		private string _description;

		/// <summary>
		/// Null means no deletion has been started or the last one finished; IsDeleting and
		/// CanClose derive from it.
		/// </summary>
		private Task _deleterTask;
		/// <summary>
		/// Captured in the constructor, so the view model must be created on the UI thread for
		/// progress updates and dialogs to reach the UI.
		/// </summary>
		private Dispatcher _dispatcher;


		/// <summary>
		/// Initializes a new instance of the <see cref="ResetSignalDataPasswordDialogViewModel"/> class.
		/// </summary>
		public ResetSignalDataPasswordDialogViewModel()
		{
			_description = string.Empty;

			StartDeletingCommand = new Telerik.Windows.Controls.DelegateCommand(o =>
			{
				this.StartDeleting();
			},
			o => this.IsDeleting == false);

			CloseCommand = new Telerik.Windows.Controls.DelegateCommand(o =>
			{
				this.OnClose();
			},
			o => this.CanClose());

			_dispatcher = Dispatcher.CurrentDispatcher;

			// A maximum of 1 with current 0 shows an empty bar before the first progress report
			// instead of a zero-range bar.
			_maximumProgress = 1;
			_currentProgress = 0;
		}


		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when [close].
		/// </summary>
		public event System.EventHandler Close;


		/// <summary>
		/// Gets the start deleting command.
		/// </summary>
		/// <value>The start deleting command.</value>
		public Telerik.Windows.Controls.DelegateCommand StartDeletingCommand { get; private set; }

		/// <summary>
		/// Gets the close command.
		/// </summary>
		/// <value>The close command.</value>
		public Telerik.Windows.Controls.DelegateCommand CloseCommand { get; private set; }

		/// <summary>
		/// Gets or sets the data context.
		/// </summary>
		/// <value>The data context.</value>
		public DataContext DataContext { get; set; }
		

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		/// <summary>
		/// Gets or sets the current progress.
		/// </summary>
		/// <value>The current progress.</value>
		public int CurrentProgress
		{
			get { return _currentProgress; }
			set
			{
				if (_currentProgress != value)
				{
					_currentProgress = value;
					OnPropertyChanged("CurrentProgress");
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum progress.
		/// </summary>
		/// <value>The maximum progress.</value>
		public int MaximumProgress
		{
			get { return _maximumProgress; }
			set
			{
				if (_maximumProgress != value)
				{
					_maximumProgress = value;
					OnPropertyChanged("MaximumProgress");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is deleting.
		/// </summary>
		/// <value><c>true</c> if this instance is deleting; otherwise, <c>false</c>.</value>
		public bool IsDeleting
		{
			// A faulted task counts as still deleting, because RanToCompletion is never reached,
			// so Close stays disabled after an error.
			get { return _deleterTask != null && _deleterTask.Status != TaskStatus.RanToCompletion; }
		}


		/// <summary>
		/// Determines whether this instance can close.
		/// </summary>
		/// <returns><c>true</c> if this instance can close; otherwise, <c>false</c>.</returns>
		public bool CanClose()
		{
			return IsDeleting == false;
		}

		/// <summary>
		/// Starts the deleting.
		/// </summary>
		public void StartDeleting()
		{
			// The deletion starts only inside the confirmation callback, and only when the user
			// confirmed; cancelling leaves the dialog unchanged.
			RadWindow.Confirm(Resources.ResetSignalDataPassword_ConfirmDelete, (sender, e) =>
			{
				if (e.DialogResult == true)
				{
					_deleterTask = Task.Factory.StartNew(() =>
					{
						try
						{
							// DataContext must be set before deleting; it is read on the worker
							// thread, not on the UI thread.
							DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Info, "RemoveAllSignalData: Started for user {0}.", DataContext.DbClient.UserAccountId);
							SignalStorageManager.RemoveAllSignalData(DataContext, DataContext.DbClient.UserAccountId, OnProgress);
							DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Info, "RemoveAllSignalData: Completed.");
							return true;
						}
						catch (System.Exception ex)
						{
							DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Error, ex.Message);

							// Errors are caught here, so the task still ends as RanToCompletion;
							// its false result keeps the success continuation from running.
							_dispatcher.BeginInvoke(new System.Action<System.Exception>(ErrorDialog.ShowErrorMessage), ex);
							return false;
						}
					});

					// This continuation runs on a thread-pool thread, which is why OnDoneDeleting
					// marshals its dialog to the dispatcher.
					((Task<bool>)_deleterTask).ContinueWith(t =>
					{
						if (t.Result)
						{
							OnDoneDeleting();
							return;
						}
						_dispatcher.BeginInvoke(new System.Action(() =>
						{
							_deleterTask = null;
							OnPropertyChanged("IsDeleting");
							StartDeletingCommand.InvalidateCanExecute();
							CloseCommand.InvalidateCanExecute();
						}));
					}, TaskContinuationOptions.OnlyOnRanToCompletion);

					OnPropertyChanged("IsDeleting");

					// Both commands are refreshed so the Start and Close buttons disable while the
					// task runs.
					StartDeletingCommand.InvalidateCanExecute();
					CloseCommand.InvalidateCanExecute();
				}
			});
		}

		/// <summary>
		/// Called when progress has changed.
		/// </summary>
		public void OnProgress(int current, int max)
		{
			// This is a synchronous Invoke, so the worker waits until each progress value is
			// applied on the UI thread.
			_dispatcher.Invoke(new System.Action(() =>
			{
				CurrentProgress = current;
				MaximumProgress = max;
			}));
		}


		/// <summary>
		/// Called when [property changed].
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Called when done deleting.
		/// </summary>
		private void OnDoneDeleting()
		{
			// Clearing the task makes IsDeleting false before the success alert appears.
			_deleterTask = null;
			OnPropertyChanged("IsDeleting");

			_dispatcher.Invoke(new System.Action(() =>
			{
				RadWindow.Alert(Resources.ResetSignalDataPassword_SignalsDeletedSuccessfully, new System.EventHandler<WindowClosedEventArgs>((sender, e) =>
				{
					this.OnClose();

					// The commands are refreshed only after the alert closes, because they were
					// last invalidated while deletion was running.
					StartDeletingCommand.InvalidateCanExecute();
					CloseCommand.InvalidateCanExecute();
				}));
			}));
		}

		/// <summary>
		/// Called when close.
		/// </summary>
		private void OnClose()
		{
			if (Close != null)
				Close(this, null);
		}
	}
}
