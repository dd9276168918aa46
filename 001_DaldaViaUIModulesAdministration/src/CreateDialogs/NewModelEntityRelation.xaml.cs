/*
 * Dialog for entering a new model entity relation, created by MEF together with its view model,
 * which becomes both the binding context and the Model property.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs {
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
    using DaldaVia.Windows.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelEntityRelation : Dialog {
        [ImportingConstructor]
        public NewModelEntityRelation(NewModelEntityRelationModel model)
            : base() {

            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model;

            // Submit can always execute. The dialog result is set to true only when
            // Validator.Error returns null for this dialog.
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => { return true; }, o => {
                if (Validator.Error(this) == null) {
                    this.SetDialogResult(true);
                }
            });
        }

        public NewModelEntityRelationModel Model { get; private set; }
    }
}
