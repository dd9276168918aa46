/*
 * Drives a multi-page wizard whose pages all share one content view model. Moving forward and
 * Finish run the content model's validation on a thread-pool thread, and they only advance or
 * raise Finished when its Error is empty; moving back skips validation and clears Error. Command
 * can-execute checks and the Visibility properties come from the current index, the Validating
 * flag and the content model's WorkInProgress. Every property notification is marshalled to the
 * dispatcher, so the background callback can change the page. The constructor builds the page
 * controls, the content model and the commands once, and Finished reports the outcome to the host.
 */
using System;
using System.Windows;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Commands;
using System.Windows.Input;
using System.Threading;
using System.Windows.Controls;
using System.Globalization;
using System.ComponentModel;

namespace DaldaVia.Windows.Controls.Wizard
{
    public sealed class WizardViewModel<T> : ViewModel, IWizardViewModel where T : WizardContentViewModel
    {
        private WizardDefinition wizardDefinition;
        private int currentPageIndex;
        private T underlyingViewModel;
        /// <summary>
        /// One control per page, in the same order as the definition's pages; entries are filled
        /// only when page instances are requested in the constructor.
        /// </summary>
        private UserControl[] contentUserControls;
        /// <summary>
        /// True while a background validation runs; it blocks Next, Previous and Finish.
        /// </summary>
        private bool validating;

        private bool createPageInstances;

        public ICommand NextPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand FinishCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public int CurrentPageIndex
        {
            get
            {
                return currentPageIndex;
            }
            set
            {
                // Accepts 0 to Pages.Count - 1, so with 3 pages a value of 3 throws.
                if ((value < 0) || (value > wizardDefinition.Pages.Count - 1))
                {
                    throw new ArgumentOutOfRangeException("value", value,
                        "Page index must be zero-based and lower than the available number of pages in the wizard.");
                }

                currentPageIndex = value;

                OnPropertyChanged("CurrentPageIndex");
                OnPropertyChanged("CurrentPage");
            }
        }

        public WizardPageDefinition CurrentPage { get { return wizardDefinition.Pages[currentPageIndex]; } }

        public UserControl CurrentPageUserControl { get { return contentUserControls[currentPageIndex]; } }

        public Visibility PreviousPageVisibility
        {
            get
            {
                // The Previous button shows only when the command can run and the current page
                // allows going back.
                return (PreviousPageCommand.CanExecute(null) && CurrentPage.PreviousPageEnabled) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility NextPageVisibility
        {
            get
            {
                // Stays visible during validation even though the command is disabled then, so the
                // Next button does not disappear while a page is being checked.
                return (NextPageCommand.CanExecute(null) || Validating) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility FinishVisibility
        {
            get
            {
                // Depends only on the index: with 3 pages, index 2 shows Finish.
                return (currentPageIndex == wizardDefinition.Pages.Count - 1) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility CancelVisibility
        {
            get { return (CurrentPage.CancelEnabled) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public T UnderlyingViewModel { get { return underlyingViewModel; } }

        public bool Validating
        {
            get
            {
                return validating;
            }
            private set
            {
                if (validating != value)
                {
                    validating = value;
                    OnPropertyChanged("Validating");
                }
            }
        }

        public WizardDefinition WizardDefinition
        {
            get { return wizardDefinition; }
            private set
            {
                if (wizardDefinition != value)
                {
                    wizardDefinition = value;
                    OnPropertyChanged("WizardDefinition");
                }
            }
        }

        public event System.EventHandler<FinishedEventArgs> Finished;
        public event System.EventHandler CurrentPageChanging;

        public WizardViewModel(WizardDefinition wizardDefinition, bool createPageInstances)
        {
            this.createPageInstances = createPageInstances;

            this.Initialize(wizardDefinition);
        }

        /// <summary>
        /// The wizard of XAML markup whose root is a WizardDefinition, e.g. an embedded resource (the shell's export
        /// wizard, the account configuration wizard).
        /// </summary>
        public WizardViewModel(System.IO.Stream resourceStream, bool createPageInstances)
            : this(System.Windows.Markup.XamlReader.Load(resourceStream) as WizardDefinition, createPageInstances)
        {
        }

        /// <summary>
        /// Every notification goes through Dispatcher.Invoke because page changes happen in the
        /// validation callback on a pool thread; dependent properties are raised recursively
        /// through this same override.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            this.Dispatcher.Invoke(() =>
            {
                base.OnPropertyChanged(propertyName);

                // A CurrentPageIndex change fans out to every page-dependent property; a
                // Validating change only to the buttons it affects.
                switch (propertyName)
                {
                    case "CurrentPageIndex":
                        this.OnPropertyChanged("CurrentPage");
                        this.OnPropertyChanged("CurrentPageUserControl");
                        this.OnPropertyChanged("PreviousPageVisibility");
                        this.OnPropertyChanged("NextPageVisibility");
                        this.OnPropertyChanged("FinishVisibility");
                        this.OnPropertyChanged("CancelVisibility");
                        break;
                    case "Validating":
                        this.OnPropertyChanged("NextPageVisibility");
                        this.OnPropertyChanged("FinishVisibility");
                        break;
                }
            });
        }

        private void Initialize(WizardDefinition wizardDefinition)
        {
            this.validating = false;

            // At least one page is required because CurrentPage indexes the page list directly.
            if (wizardDefinition.Pages.Count == 0)
            {
                throw new ArgumentException("The wizard definition must at least contain one page", "wizardDefinition");
            }

            this.WizardDefinition = wizardDefinition;

            this.contentUserControls = new UserControl[this.wizardDefinition.Pages.Count];

            int count = 0;
            if (createPageInstances)
            {
                foreach (WizardPageDefinition pageDefinition in this.wizardDefinition.Pages)
                {
                    // Each page control is created through its type's parameterless constructor;
                    // the as-cast gives null for a type that is not a UserControl.
                    this.contentUserControls[count++] = Activator.CreateInstance(pageDefinition.PageControlType) as UserControl;
                }
            }

            // A single content model is created for the whole wizard and shared by all pages, so T
            // needs a public parameterless constructor.
            this.underlyingViewModel = Activator.CreateInstance(typeof(T)) as T;
            this.underlyingViewModel.PropertyChanged += new PropertyChangedEventHandler(UnderlyingViewModel_PropertyChanged);

            this.NextPageCommand = new DelegateCommand<object>((o) =>
                {
                    // Next needs a later page, no running validation and no work in progress in
                    // the content model.
                    return (this.currentPageIndex < this.wizardDefinition.Pages.Count - 1) && !this.Validating && !this.underlyingViewModel.WorkInProgress;
                }, (o) =>
                {
                    ChangePage(1);
                });

            this.PreviousPageCommand = new DelegateCommand<object>((o) =>
                {
                    return (this.currentPageIndex > 0) && !this.Validating && !this.underlyingViewModel.WorkInProgress;
                }, (o) =>
                {
                    ChangePage(-1);
                });

            this.FinishCommand = new DelegateCommand<object>((o) =>
                {
                    return this.currentPageIndex == this.wizardDefinition.Pages.Count - 1 && !this.Validating && !this.underlyingViewModel.WorkInProgress;
                }, OnFinish);

            // Cancel is always available, even while validating.
            this.CancelCommand = new DelegateCommand<object>((o) => { return true; }, OnCancel);
        }

        private void UnderlyingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WorkInProgress")
            {
                // Asks WPF's CommandManager to re-query command states, because WorkInProgress
                // feeds every navigation command's can-execute check.
                CommandManager.InvalidateRequerySuggested();
                this.OnPropertyChanged("PreviousPageVisibility");
                this.OnPropertyChanged("FinishVisibility");
                this.OnPropertyChanged("NextPageVisibility");
            }
        }

        private void ChangePage(int distance)
        {

            // Raised before any validation or index change, including for backward moves and for
            // forward moves that later fail validation.
            if (CurrentPageChanging != null)
            {
                CurrentPageChanging(this, new EventArgs());
            }

            // A positive distance moves only after validation succeeds, and then the index changes
            // later, on a pool thread.
            if (distance > 0)
            {
                this.ValidateViewModel(() =>
                {
                    this.CurrentPageIndex += distance;
                });
            }
            else
            {
                // Moving back skips validation and clears any error left over from the page being
                // left.
                this.UnderlyingViewModel.Error = string.Empty;
                this.CurrentPageIndex += distance;
            }
        }

        private void ValidateViewModel(Action actionForSuccess)
        {
            WizardContentViewModel validatingPageViewModel = this.UnderlyingViewModel;

            if (validatingPageViewModel != null)
            {
                // Cultures are captured on the calling thread and applied on the pool threads, so
                // validation messages and formatting match the UI.
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;

                Action validateViewModelAction = () =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                    // Validation receives the current page control's type, so it can tell which
                    // page is being checked.
                    validatingPageViewModel.Validate(this.CurrentPage.PageControlType);
                };

                // Set before starting so the commands are blocked at once; it is cleared in the
                // callback before the error is checked.
                this.Validating = true;

                // Delegate.BeginInvoke runs validation on a thread-pool thread, and the callback
                // also runs off the UI thread after it completes; the model travels as the async
                // state.
                validateViewModelAction.BeginInvoke(ar =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                    this.Validating = false;
                    try
                    {
                        validateViewModelAction.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        ((WizardContentViewModel)ar.AsyncState).Error = ex.Message;
                        return;
                    }
                    // A null or empty Error means success; any text leaves the index unchanged.
                    if (string.IsNullOrEmpty(((WizardContentViewModel)ar.AsyncState).Error))
                    {
                        actionForSuccess();
                    }
                },
                validatingPageViewModel);

            }
            else
            {
                // With no content model there is nothing to validate, so the success action runs
                // at once on the calling thread.
                actionForSuccess();
            }
        }

        private void OnFinish(object o)
        {
            // Finish validates the last page the same way Next does, and Finished(true) is raised
            // from the pool thread only on success.
            this.ValidateViewModel(() =>
            {
                if (this.Finished != null)
                {
                    this.Finished(this, new FinishedEventArgs(true));
                }
            });
        }

        private void OnCancel(object o)
        {
            // Nothing happens, not even the content model's OnCancel, unless a Finished handler is
            // attached.
            if (this.Finished != null)
            {
                this.UnderlyingViewModel.OnCancel();
                this.Finished(this, new FinishedEventArgs(false));
            }
        }
    }
}
