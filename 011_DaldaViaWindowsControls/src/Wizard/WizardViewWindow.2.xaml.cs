/*
 * Wraps a WizardView in a dialog window exported as a non-shared part, so each import gets its own
 * window. Its ViewModel passes through to the inner view, and the view model's Finished event is
 * turned into the window's dialog result.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls.Wizard
{
    [Export(typeof(WizardViewWindow))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    /// <summary>
    /// Interaction logic for WizardViewWindow.xaml
    /// </summary>
    public partial class WizardViewWindow : Dialog, INotifyPropertyChanged
    {
        public WizardViewWindow()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IWizardViewModel ViewModel
        {
            get
            {
                return WizardView.ViewModel;
            }
            set
            {
                // The inner view must hold the view model first, because the subscription below
                // reads it back through WizardView.ViewModel.
                this.WizardView.ViewModel = value;
                // WizardViewModel can raise Finished from its validation callback off the UI
                // thread, so the result is set through the dispatcher.
                this.WizardView.ViewModel.Finished += (s,e) => this.Dispatcher.Invoke(new Action(() => this.SetDialogResult(e.DialogResult)));
                OnPropertyChanged("ViewModel");
            }
        }

        public void ReloadLocalizedTexts()
        {
            WizardView.ReloadLocalizedStrings();
        }

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
