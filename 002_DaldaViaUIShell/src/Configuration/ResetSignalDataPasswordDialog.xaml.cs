/*
 * Hosts the reset-password view model as a MEF-exported control, creating a new instance per
 * import, and closes its hosting dialog with a true result when the view model raises Close.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Theming.DaldaViaStandard;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Shell.Configuration
{
    /// <summary>
    /// Interaction logic for ResetSignalDataPasswordDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ResetSignalDataPasswordDialog : UserControl
    {
        [ImportingConstructor]
        public ResetSignalDataPasswordDialog(ResetSignalDataPasswordDialogViewModel viewModel)
        {
            this.ViewModel = viewModel;
            this.DataContext = viewModel;
            // The parent is looked up only when Close fires, so the control must already sit
            // inside a dialog by then; if neither a Window nor a ModalWindow encloses it, nothing
            // happens.
            ViewModel.Close += (o, e) => {
                var window = this.ParentOfType<Window>();
                if (window != null)
                {
                    window.DialogResult = true;
                }
                else
                {
                    // Checked only when no WPF Window encloses the control.
                    var modalWindow = this.ParentOfType<ModalWindow>();
                    if (modalWindow != null)
                    {
                        modalWindow.DialogResult = true;
                    }
                }
            };
            InitializeComponent();
        }

        public ResetSignalDataPasswordDialogViewModel ViewModel { get; private set; }
    }
}
