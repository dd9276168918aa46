/*
 * Code-behind for the new-module dialog. The constructor gives the view model a submit command
 * that closes the dialog only when the view validates cleanly, then binds the view to the model.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Interaction logic for NewModuleView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class NewModuleView : Dialog
    {
        [ImportingConstructor]
        public NewModuleView(NewModuleViewModel model)
        {
            InitializeComponent();
            this.Model = model;
            // CanExecute always returns true. The execute action sets a true dialog result only if
            // Validator.Error returns null for this view, so validation errors keep the dialog
            // open.
            Model.SubmitDialogCommand = new DelegateCommand<object>((o) => { return true; },
                                                                 (o) => { if (Validator.Error(this) == null)
                                                                          { this.SetDialogResult(true); } });
            this.DataContext = model;
        }

        #region properties

        public NewModuleViewModel Model { get; private set; }

        #endregion properties
    }
}
