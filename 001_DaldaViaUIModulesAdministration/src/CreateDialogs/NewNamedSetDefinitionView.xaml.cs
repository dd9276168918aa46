/*
 * Shows the new named-set-definition dialog, created by the container with its own
 * NewNamedSetDefinitionViewModel as both Model and data context, set after InitializeComponent.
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
    /// Interaction logic for NewNamedSetDefinitionView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewNamedSetDefinitionView : Dialog
    {
        [ImportingConstructor]
        public NewNamedSetDefinitionView(NewNamedSetDefinitionViewModel model)
        {
            InitializeComponent();

            DataContext = model;
            Model = model;

            // CanExecute never disables submitting. Instead the execute handler asks
            // Validator.Error about this dialog and sets a true dialog result only when it returns
            // null, leaving the result unset on any error.
            Model.SubmitDialogCommand = new DelegateCommand<object>(
                (o) => { return true; },
                (o) =>
                    {
                        if (Validator.Error(this) == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
        }

        public NewNamedSetDefinitionViewModel Model { get; private set; }
    }
}
