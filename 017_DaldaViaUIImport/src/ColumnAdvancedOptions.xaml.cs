/*
 * Supplies the dialog view for a column mapping's advanced options and connects it to its view
 * model. The constructor receives the view model through MEF, makes it the data context and gives
 * it a submit command. The command can run only while the view model's Error is empty, and running
 * it sets a true dialog result only when Validator.Error(this) returns null.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Import
{
	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ColumnAdvancedOptions : ApplicationPart
	{
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(ColumnAdvancedOptionsViewModel), typeof(ColumnAdvancedOptions), null);

		[ImportingConstructor]
		public ColumnAdvancedOptions(ColumnAdvancedOptionsViewModel viewModel)
		{
			this.ViewModel = viewModel;
			this.DataContext = this.ViewModel;
			// The command is assigned before InitializeComponent because SubmitDialogCommand is a
			// plain auto-property that raises no change notification, so bindings made later would
			// not see a later assignment.
			this.ViewModel.SubmitDialogCommand = new DelegateCommand<object>((o) => { return string.IsNullOrEmpty(this.ViewModel.Error); }, (o) =>
			{
				if (Validator.Error(this) == null) this.SetDialogResult(true);
			});
			InitializeComponent();
		}

		public ColumnAdvancedOptionsViewModel ViewModel
		{
			get { return (ColumnAdvancedOptionsViewModel)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}
	}
}
