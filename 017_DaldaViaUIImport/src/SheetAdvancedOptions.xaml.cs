/*
 * Hosts the advanced sheet options dialog: it takes its view model through MEF, uses it as the
 * binding context, and supplies the command that closes the dialog with a true result.
 */
using System.ComponentModel.Composition;
using System.Windows;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Import
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SheetAdvancedOptions : ApplicationPart
    {
        /// <summary>
        /// Property containing the data object
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(SheetAdvancedOptionsViewModel), typeof(SheetAdvancedOptions), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Edit dialog view model
        /// </summary>
        public SheetAdvancedOptionsViewModel ViewModel
        {
            get
            {
                return (SheetAdvancedOptionsViewModel)GetValue(ViewModelProperty);
            }

            set
            {
                SetValue(ViewModelProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the SheetAdvancedOptions class.
        /// </summary>
        /// <param name="viewModel">The viewmodel to use.</param>
        [ImportingConstructor]
        public SheetAdvancedOptions(SheetAdvancedOptionsViewModel viewModel)
            : base()
        {
            this.ViewModel = viewModel;
            // Setting DataContext before InitializeComponent means the bindings created there
            // resolve against the view model.
            this.DataContext = this.ViewModel;

            // The first delegate is true only while ViewModel.Error is empty; the second closes
            // the dialog with a true result, but only when Validator.Error finds no error on this
            // view.
            this.ViewModel.SubmitDialogCommand = new DelegateCommand<object>(o => string.IsNullOrEmpty(ViewModel.Error), o =>
            {
                if (Validator.Error(this) == null)
                {
                    this.SetDialogResult(true);
                }
            });

            // The command is assigned before the XAML loads, so bindings to SubmitDialogCommand
            // pick up this instance.
            this.InitializeComponent();

        }
    }
}
