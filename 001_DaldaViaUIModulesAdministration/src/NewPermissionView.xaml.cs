/*
 * Code-behind for the new-permission dialog. Unlike the sibling dialogs, it registers the view
 * model as a resource and sets the data context before the XAML loads, then attaches a submit
 * command that closes the dialog only when validation passes.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Interaction logic for NewPermissionView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class NewPermissionView : Dialog
    {
        [ImportingConstructor]
        public NewPermissionView(NewPermissionViewModel model)
        {
            // This is the element's own ResourceDictionary, not the Properties resources class.
            // The model is registered under the key "ViewModel" before InitializeComponent so that
            // XAML referring to that key can find it while loading.
            this.Resources.Add("ViewModel", model);
            this.Model = model;
            this.DataContext = model;
            InitializeComponent();
            // The submit command is always executable and sets a true dialog result only when
            // Validator.Error returns null for this view.
            Model.SubmitDialogCommand = new DelegateCommand<object>((o) => { return true; },
                                                                 (o) => { if (Validator.Error(this) == null)
                                                                          { this.SetDialogResult(true); } });
        }

        #region properties

        public NewPermissionViewModel Model { get; private set; }

        #endregion properties
    }
}
