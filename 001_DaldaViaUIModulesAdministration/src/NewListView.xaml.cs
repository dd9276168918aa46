/*
 * Code-behind for the new-list dialog. It gives the injected view model a submit command that
 * closes the dialog only when validation passes, then binds the view to that model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Interaction logic for NewListView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class NewListView : Dialog
    {
        [ImportingConstructor]
        public NewListView(NewListViewModel model)
        {
            InitializeComponent();
            this.Model = model;
            // The command is always executable. Its action sets a true dialog result only when
            // Validator.Error returns null for this view, so an invalid input leaves the dialog
            // open.
            Model.SubmitDialogCommand = new DelegateCommand<object>((o) => { return true; },
                                                                 (o) => { if (Validator.Error(this) == null)
                                                                          { this.SetDialogResult(true); } });
            this.DataContext = model;
        }

        #region properties

        public NewListViewModel Model { get; private set; }

        #endregion properties
    }
}
