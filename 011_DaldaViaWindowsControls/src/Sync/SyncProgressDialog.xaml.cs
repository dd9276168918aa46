/*
 * Dialog shell for sync progress with a cancel button bound to a command on the dialog itself;
 * cancelling closes the dialog with a false result.
 */
using System.Windows;
using DaldaVia.UI.Common;
using System.ComponentModel.Composition;
using DaldaVia.Windows.Controls.Events.DefaultHandler;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls.Sync
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class SyncProgressDialog : Dialog
    {
        public static readonly DependencyProperty CancelDialogCommandProperty =
            DependencyProperty.Register("CancelDialogCommand", typeof(System.Windows.Input.ICommand), typeof(SyncProgressDialog), new PropertyMetadata(null));

        public Telerik.Windows.Controls.DelegateCommand CancelDialogCommand
        {
            get { return (DelegateCommand)GetValue(CancelDialogCommandProperty); }
            private set { SetValue(CancelDialogCommandProperty, value); }
        }

        public SyncProgressDialog()
        {
            // Registered as a resource before InitializeComponent because the XAML's
            // StaticResource lookup for SyncProgressDialog is resolved while the markup loads.
            this.Resources.Add("SyncProgressDialog", this);
            this.InitializeComponent();

            // Adds the shared open-application-part command binding so that command is handled
            // inside this dialog.
            this.CommandBindings.Add(DefaultOpenApplicationPartHandler.OpenApplicationPartBinding);
            
            // Always executable; cancelling sets the dialog result to false.
            this.CancelDialogCommand = new DelegateCommand(o =>
            {
                this.SetDialogResult(false);
            }, o =>
            {
                return true;
            });
        }

    }
}
