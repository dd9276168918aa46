/*
 * Dialog window that hosts the wizard view and closes with the wizard's outcome. Setting ViewModel
 * passes it to the hosted view and subscribes to Finished, which turns true or false into the
 * dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace DaldaVia.Windows.Controls.Wizard
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class WizardViewWindow : Dialog, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public WizardViewWindow()
        {
            InitializeComponent();
        }

        public IWizardViewModel ViewModel
        {
            get
            {
                return this.WizardView.ViewModel;
            }
            set
            {
                this.WizardView.ViewModel = value;
                this.WizardView.ViewModel.Finished += (s, e) =>
                {
                    // Finished can arrive on a validation pool thread, so the dialog result is set
                    // through the window's dispatcher.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.SetDialogResult(e.DialogResult);
                    }));
                };
                this.OnPropertyChanged("ViewModel");
            }
        }

        public void ReloadLocalizedTexts()
        {
            // Passes the request on to the hosted view so it refreshes its localized strings.
            this.WizardView.ReloadLocalizedStrings();
        }

        protected void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
