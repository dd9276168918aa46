/*
 * Code-behind for the advanced column options dialog. It takes its view model through the MEF
 * constructor and makes it the DataContext. It also supplies the view model's submit command,
 * which closes the dialog with a true result only when validation reports no error.
 */
namespace DaldaVia.UI.Import
{
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Controls;

  using DaldaVia.UI.Common;
  using DaldaVia.UI.Common.Commands;
  using DaldaVia.UI.Common.Modularity;

  [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ColumnAdvancedOptions : ApplicationPart
    {
        /// <summary>
        /// Registered with no metadata, so the value stays null until the constructor assigns the
        /// injected view model.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ColumnAdvancedOptionsViewModel), typeof(ColumnAdvancedOptions), null);

        [ImportingConstructor]
        public ColumnAdvancedOptions(ColumnAdvancedOptionsViewModel viewModel)
        {
            this.ViewModel = viewModel;

            this.DataContext = this.ViewModel;

            // The command can run only while the view model's Error is empty. When it runs, it
            // checks again with Validator.Error on the whole view, and the dialog stays open if
            // that returns any non-null error.
            this.ViewModel.SubmitDialogCommand = new DelegateCommand<object>((o) => { return string.IsNullOrEmpty(this.ViewModel.Error); }, (o) =>
            {
                var error = Validator.Error(this);

                if ((error == null))
                {
                    this.SetDialogResult(true);
                }
            });

            // The view model, DataContext and command are all set before the XAML is loaded, so
            // they are already in place when the markup is built.
            this.InitializeComponent();
        }

        public ColumnAdvancedOptionsViewModel ViewModel
        {
            get
            {
                return (ColumnAdvancedOptionsViewModel)this.GetValue(ViewModelProperty);
            }

            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }
    }
}
