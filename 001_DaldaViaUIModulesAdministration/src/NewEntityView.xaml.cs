/*
 * Code-behind for the dialog that collects a new entity name. The constructor takes the view
 * model, makes it the binding source and gives it a submit command that closes the dialog only
 * when the form passes validation.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Utils;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Interaction logic for NewEntityView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class NewEntityView : Dialog
    {
        [ImportingConstructor]
        public NewEntityView(NewEntityViewModel model)
        {
            InitializeComponent();
            this.DataContext = model;
            this.Model = model;
            // The submit command can always run, and a click only closes the dialog with a true
            // result when Validator.Error reports nothing for this view, so an invalid name keeps
            // it open.
            Model.SubmitDialogCommand = new DelegateCommand<object>((o) => { return true; },
                                                                 (o) => { if (Validator.Error(this) == null)
                                                                          { this.SetDialogResult(true); } });
        }

        #region properties

        public NewEntityViewModel Model { get; private set; }

        #endregion properties
    }
}
