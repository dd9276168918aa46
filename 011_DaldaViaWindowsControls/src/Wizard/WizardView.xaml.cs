/*
 * Hosts a wizard view model as the data context of a dialog and fills the captions of its cancel,
 * finish, next and previous buttons and its validation message from the resource strings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls.Wizard
{
    /// <summary>
    /// Interaction logic for WizardView.xaml
    /// </summary>
    public partial class WizardView : Dialog, INotifyPropertyChanged
    {
        private IWizardViewModel viewModel;

        public WizardView()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IWizardViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                // The field and DataContext get the same object in one step, so bindings in the
                // XAML work against the view model that the getter returns.
                DataContext = viewModel = value;
                OnPropertyChanged("ViewModel");
            }
        }

        /// <summary>
        /// Resource lookups follow the current UI culture, so calling this after the culture
        /// changes re-reads every caption in the new language.
        /// </summary>
        public void ReloadLocalizedStrings()
        {
            CancelButton.Content = Properties.Resources.WizardView_Cancel;
            FinishButton.Content = Properties.Resources.WizardView_Finish;
            NextPageButton.Content = Properties.Resources.WizardView_Next;
            PreviousPageButton.Content = Properties.Resources.WizardView_Previous;

            ValidationTextBlock.Text = Properties.Resources.WizardView_CheckInput;
        }

        protected void OnPropertyChanged(string property)
        {
            // With no subscribers the event is null and the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
