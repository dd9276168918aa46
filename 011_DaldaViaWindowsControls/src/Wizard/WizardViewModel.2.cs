using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls.Wizard
{
    /// <summary>
    /// View model for the wizard view. Only valid to use with a view model deriving from <see cref="WizardContentViewModel"/>.
    /// </summary>
    /// <typeparam name="T">Specifies the type of the underlying view model. Must derive from <see cref="WizardContentViewModel"/>.</typeparam>
    public sealed class WizardViewModel<T> : ViewModel, IWizardViewModel
        where T : WizardContentViewModel
    {
        #region Fields
        private WizardDefinition wizardDefinition;
        private int currentPageIndex;
        private T underlyingViewModel;
        private UserControl[] contentUserControls;
        private bool validating;
        private bool createPageInstances;
        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardViewModel{T}"/> class using the specified wizard definition.
        /// </summary>
        /// <param name="wizardDefinition">The wizard definition that defines the pages used when displaying the wizard.</param>
        /// <param name="createPageInstances">Pass false if pages should not be created to the wizard. Use this only
        /// if your custom wizard view performs its own loading of pages, i.e. when the view is lazy.</param>
        public WizardViewModel(WizardDefinition wizardDefinition, bool createPageInstances)
        {
            // This must be set before Initialize runs, because Initialize reads it to decide
            // whether page controls are created.
            this.createPageInstances = createPageInstances;
            Initialize(wizardDefinition);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WizardViewModel{T}"/> class using the resource stream pointing
        /// at an xaml file containing a <see cref="WizardDefinition"/> object.
        /// </summary>
        /// <param name="resourceStream">The resource stream pointing at an xaml file containing a 
        /// <see cref="WizardDefinition"/> object.</param>
        /// <param name="createPageInstances">Pass false if pages should not be created to the wizard. Use this only
        /// if your custom wizard view performs its own loading of pages, i.e. when the view is lazy.</param>
        public WizardViewModel(Stream resourceStream, bool createPageInstances)
        {
            this.createPageInstances = createPageInstances;
            // The root element of the XAML has to be a WizardDefinition. Any other root gives null
            // here, and Initialize then fails when it reads Pages.
            Initialize(XamlReader.Load(resourceStream) as WizardDefinition);
        }

        #region Events

        /// <summary>
        /// Occurs when the wizard has been finished. Identifies whether the user cancelled the wizard or
        /// executed it successfully.
        /// </summary>
        public event EventHandler<FinishedEventArgs> Finished;

        /// <summary>
        /// Occurs when the current page will change, for instance because the user presses "Next". The event is raised
        /// before the request is made, so that the view can perform some required pre changing actions on the underlying
        /// view model. As an example "Validate" is called by this event.
        /// </summary>
        public event EventHandler CurrentPageChanging;
        #endregion Events

        #region Commands

        /// <summary>
        /// Gets the command for advancing to the next page.
        /// </summary>
        public ICommand NextPageCommand { get; private set; }

        /// <summary>
        /// Gets the command for backing by one page.
        /// </summary>
        public ICommand PreviousPageCommand { get; private set; }

        /// <summary>
        /// Gets the command for finishing the wizard.
        /// </summary>
        public ICommand FinishCommand { get; private set; }

        /// <summary>
        /// Gets the command for cancelling the wizard.
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        #endregion Commands

        #region Properties

        /// <summary>
        /// Gets or sets the zero-based index of the currently visible <see cref="WizardPage"/>.
        /// </summary>
        public int CurrentPageIndex
        {
            get
            {
                return currentPageIndex;
            }
            set
            {
                // The valid range is 0 to Pages.Count - 1. With 3 pages, only 0, 1 and 2 are
                // accepted.
                if (value < 0 || value > wizardDefinition.Pages.Count - 1)
                    throw new ArgumentOutOfRangeException("value", value, "Page index must be zero-based and lower than the available number of pages in the wizard.");

                currentPageIndex = value;
                OnPropertyChanged("CurrentPageIndex");
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Gets the current page definition.
        /// </summary>
        public WizardPageDefinition CurrentPage
        {
            get { return wizardDefinition.Pages[currentPageIndex]; }
        }

        /// <summary>
        /// Gets the current page user control.
        /// </summary>
        public UserControl CurrentPageUserControl
        {
            // Every entry is null when the view model was built with createPageInstances set to
            // false.
            get { return contentUserControls[currentPageIndex]; }
        }

        /// <summary>
        /// Gets the visibility for the previous page button.
        /// </summary>
        public Visibility PreviousPageVisibility
        {
            get
            {
                // Previous is hidden on the first page, while busy, or when the page definition
                // turns it off.
                if (PreviousPageCommand.CanExecute(null) == false || CurrentPage.PreviousPageEnabled == false)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Get the visibility for the next page button.
        /// </summary>
        public Visibility NextPageVisibility
        {
            get
            {
                // Next stays visible while validating even though its command is disabled, so the
                // button does not flicker away during validation. On the last page with no
                // validation running, it is hidden.
                if (NextPageCommand.CanExecute(null) == false && Validating == false)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the visibility for the finish button.
        /// </summary>
        public Visibility FinishVisibility
        {
            get
            {
                // Finish shows only on the last page, whether or not validation or work is in
                // progress.
                if (currentPageIndex != wizardDefinition.Pages.Count - 1)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the visibility for the cancel button.
        /// </summary>
        public Visibility CancelVisibility
        {
            get
            {
                if (CurrentPage.CancelEnabled == false)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the underlying view model. This is the view model which is the DataContext for every page in the wizard.
        /// </summary>
        public T UnderlyingViewModel
        {
            get
            {
                return underlyingViewModel;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the wizard is currently validating input. You should use this to prevent
        /// the user from doing stuff. When the wizard is validating, it can be considered as "busy" ...
        /// </summary>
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

        /// <summary>
        /// Gets the wizard definition.
        /// </summary>
        public WizardDefinition WizardDefinition
        {
            get
            {
                return wizardDefinition;
            }
            private set
            {
                if (wizardDefinition != value)
                {
                    wizardDefinition = value;
                    OnPropertyChanged("WizardDefinition");
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Called when the value of a property changes.
        /// </summary>
        /// <param name="propertyName">Name of the property that was changed.</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // Validating is changed from the validation callback on a worker thread. The
            // notifications are therefore marshalled to the dispatcher thread, and Invoke blocks
            // until the bindings have been told.
            Dispatcher.Invoke((Action)(() =>
            {
                base.OnPropertyChanged(propertyName);

                // These properties are computed from the one that changed, so their bindings are
                // refreshed too. The nested calls pass through this override again.
                switch (propertyName)
                {
                    case "CurrentPageIndex":
                        OnPropertyChanged("CurrentPage");
                        OnPropertyChanged("CurrentPageUserControl");
                        OnPropertyChanged("PreviousPageVisibility");
                        OnPropertyChanged("NextPageVisibility");
                        OnPropertyChanged("FinishVisibility");
                        OnPropertyChanged("CancelVisibility");
                        break;
                    case "Validating":
                        OnPropertyChanged("NextPageVisibility");
                        OnPropertyChanged("FinishVisibility");
                        break;
                }
            }));

        }

        #region Private helpers
        private void Initialize(WizardDefinition wizardDefinition)
        {
            // This is reset without a notification because no binding exists yet during
            // construction.
            validating = false;

            // At least one page is required, because CurrentPage and CurrentPageUserControl index
            // into the pages from index 0 onward.
            if (wizardDefinition.Pages.Count == 0)
                throw new ArgumentException("The wizard definition must at least contain one page", "wizardDefinition");

            WizardDefinition = wizardDefinition;

            // The array is sized to the page count so that a page index also indexes its control.
            contentUserControls = new UserControl[this.wizardDefinition.Pages.Count];

            int idx = 0;
            if (createPageInstances)
                foreach (var page in this.wizardDefinition.Pages)
                    contentUserControls[idx++] = Activator.CreateInstance(page.PageControlType) as UserControl;

            // T needs a public parameterless constructor, otherwise Activator throws.
            underlyingViewModel = Activator.CreateInstance(typeof(T)) as T;
            // A change to WorkInProgress must re-evaluate the commands and the button
            // visibilities.
            underlyingViewModel.PropertyChanged += new PropertyChangedEventHandler(UnderlyingViewModel_PropertyChanged);

            // Next is allowed only before the last page, and only while neither validation nor
            // work is running.
            NextPageCommand = new DelegateCommand<object>(o => (currentPageIndex < this.wizardDefinition.Pages.Count - 1 &&
                                                                  Validating == false && underlyingViewModel.WorkInProgress == false),
                                                          o => ChangePage(1));

            PreviousPageCommand = new DelegateCommand<object>(o => (currentPageIndex > 0 && Validating == false && underlyingViewModel.WorkInProgress == false),
                                                              o => ChangePage(-1));

            FinishCommand = new DelegateCommand<object>(o => (currentPageIndex == this.wizardDefinition.Pages.Count - 1 &&
                                                                  Validating == false && underlyingViewModel.WorkInProgress == false),
                                                        OnFinish);

            // Cancel is always allowed, even during validation or work.
            CancelCommand = new DelegateCommand<object>(o => true, OnCancel);
        }

        void UnderlyingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WorkInProgress")
            {
                // This asks WPF to call CanExecute again on every command source.
                CommandManager.InvalidateRequerySuggested();
                OnPropertyChanged("PreviousPageVisibility");
                OnPropertyChanged("FinishVisibility");
                OnPropertyChanged("NextPageVisibility");

            }
        }

        private void ChangePage(int distance)
        {
            // The event is raised in both directions before anything else, so listeners can push
            // pending input into the underlying view model before it is validated.
            if (CurrentPageChanging != null)
                CurrentPageChanging(this, new EventArgs());

            // Validate when going forward ...
            if (distance > 0)
                ValidateViewModel(() => CurrentPageIndex = CurrentPageIndex + distance);
            else
            {
                // When going backwards no validation is needed, but clear any errors since the user wants to change
                // stuff ..
                UnderlyingViewModel.Error = string.Empty;

                // Going back skips validation. Clearing Error collapses the error border, whose
                // triggers hide it on null or empty.
                CurrentPageIndex = CurrentPageIndex + distance;
            }
        }

        private void ValidateViewModel(Action actionForSuccess)
        {
            T validatingPageViewModel = UnderlyingViewModel as T;
            if (validatingPageViewModel != null)
            {
                // The cultures are captured on the calling thread and applied on the worker
                // thread. This keeps validation messages and parsing in the user's settings
                // whatever culture the pool thread has.
                CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
                CultureInfo currentUiCulture = Thread.CurrentThread.CurrentUICulture;

                // Spin off a thread for executing the validation (UI thread might freeze of its too slow, and there's
                // no need for blocking on a user interface thread if possible ...
                Action act = () =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                    // Validate receives the type of the current page control, so the underlying
                    // view model can check only that page.
                    validatingPageViewModel.Validate(this.CurrentPage.PageControlType);
                };

                // Set before starting the work so the commands disable at once.
                Validating = true;

                // The callback runs on a worker thread after Validate returns. The cultures are
                // set again so the success action runs with the same settings.
                AsyncCallback callback = ar =>
                {
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUiCulture;

                    // This is cleared before the success action, so a page change afterwards sees
                    // the wizard as not busy.
                    Validating = false;

                    try
                    {
                        act.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        validatingPageViewModel.Error = ex.Message;
                        return;
                    }

                    // AsyncState is the view model passed to BeginInvoke. A null or empty Error
                    // counts as success.
                    if (string.IsNullOrEmpty((ar.AsyncState as T).Error))
                        actionForSuccess.Invoke();
                };
                // Delegate.BeginInvoke runs act on a thread pool thread. The success action,
                // including the Finished event, therefore runs off the UI thread.
                act.BeginInvoke(callback, validatingPageViewModel);
            }
            else
                actionForSuccess.Invoke();
        }

        private void OnFinish(object o)
        {
            ValidateViewModel(() =>
            {
                if (Finished != null)
                    Finished(this, new FinishedEventArgs(true));
            });
        }

        /// <summary>
        /// The underlying view model is told about the cancel only when someone listens to
        /// Finished.
        /// </summary>
        private void OnCancel(object o)
        {
            if (Finished != null)
            {
                UnderlyingViewModel.OnCancel();
                // FinishedEventArgs(false) marks the wizard as cancelled, while OnFinish passes
                // true.
                Finished(this, new FinishedEventArgs(false));
            }
        }
        #endregion Private helpers
    }
}
