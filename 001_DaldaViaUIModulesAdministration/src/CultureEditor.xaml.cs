/*
 * Hosts the culture editor view. It binds a CultureViewModel as both a resource and the data
 * context, and wires the Save command so that view and model validation run before the model's
 * Save. It also removes its own window when the model raises TriggerClose.
 */
using System.Windows.Markup;
using System.Windows;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common;
using Telerik.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaVia.UI.Modules.Administration {
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CultureView {

        [ImportingConstructor]
        public CultureView(CultureViewModel model) : base(model) {
            // The model is registered under the ViewModel key before InitializeComponent, so
            // markup lookups of that key resolve while the view loads.
            this.Resources.Add("ViewModel", model);
            Model = model;
            DataContext = model;
            InitializeComponent();

            //Save
            CommandBinding save = new CommandBinding(ApplicationCommands.Save,
                (o, e) => {
                    ValidationError error = Validator.Error(this);
                    // Binding errors in the view are checked first and shown as an alert; the
                    // model's Error is shown only when the view has none.
                    if (error == null) {
                        if (Model.IsValid) {
                            Model.Save();
                        }
                        else {
                            ErrorDialog.ShowMessage(Model.Error, null);
                        }
                    }
                    else {
                        RadWindow.Alert(error.ErrorContent);
                    }
                },
                (o, e) => {
                    // Save is enabled only after an edit, on a writable connection, and once the
                    // culture has been found in the loaded model.
                    e.CanExecute = (model.HasChanges && model.IsWriteable && model.WritableCulture != null);
                });
            CommandBindings.Add(save);

            model.TriggerClose += (o, e) => {
                EventAggregator.Instance.GetEvent<RemoveWindowEvent>().Publish(this);
            };
        }

        public CultureViewModel ViewModel { get { return (CultureViewModel)Model; } }

        public override void OnClosed() {
            ((CultureViewModel)Model).Culture = null;
            base.OnClosed();
        }
    }
}
