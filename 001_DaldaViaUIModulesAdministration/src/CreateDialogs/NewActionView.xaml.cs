/*
 * Shows the new-action dialog, which the container creates with its own NewActionViewModel as both
 * binding source and Model. The constructor gives that view model its SubmitDialogCommand, which
 * can always execute and sets a true dialog result only if Validator.Error finds nothing on this
 * dialog.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    /// <summary>
    /// Interaction logic for NewActionView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewActionView : Dialog
    {
        [ImportingConstructor]
        public NewActionView(NewActionViewModel model)
        {
            InitializeComponent();

            DataContext = model;
            Model = model;

            Model.SubmitDialogCommand = new DelegateCommand<object>(
                (o) => { return true; },
                (o) =>
                    {
                        // An error skips SetDialogResult, so invalid input leaves the dialog
                        // result unset.
                        if (Validator.Error(this) == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
        }

        public NewActionViewModel Model { get; private set; }
    }
}
