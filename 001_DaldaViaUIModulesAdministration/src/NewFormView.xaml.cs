/*
 * Code-behind for the new-form dialog. The constructor wires a submit command into the view model
 * that closes the dialog only when validation of the view finds no error, then makes the model the
 * binding source.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Utils;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Interaction logic for NewFormView.xaml
    /// </summary>
    [Export]
    public partial class NewFormView : Dialog
    {
        [ImportingConstructor]
        public NewFormView(NewFormViewModel model)
        {
            InitializeComponent();
            this.Model = model;
            // CanExecute is always true, and the execute action sets a true dialog result only
            // when Validator.Error returns null for this view.
            Model.SubmitDialogCommand = new DelegateCommand<object>((o) => { return true; },
                                                                 (o) => { if (Validator.Error(this) == null)
                                                                          { this.SetDialogResult(true); } });
            this.DataContext = model;
        }

        #region properties

        public NewFormViewModel Model { get; private set; }

        #endregion properties
    }
}
