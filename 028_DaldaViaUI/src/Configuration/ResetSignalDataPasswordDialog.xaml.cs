using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Configuration
{
	/// <summary>
	/// Interaction logic for ResetSignalDataPasswordDialog.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ResetSignalDataPasswordDialog : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResetSignalDataPasswordDialog"/> class.
		/// </summary>
		/// <param name="viewModel">The view model.</param>
		[ImportingConstructor]
		public ResetSignalDataPasswordDialog(ResetSignalDataPasswordDialogViewModel viewModel)
		{
			ViewModel = viewModel;

			DataContext = viewModel;

			ViewModel.Close += (o, e) =>
			{
				// The dialog may be hosted in a plain WPF Window or in a ModalWindow, so both
				// parents are tried; the Window wins when both exist.
				var parent = this.ParentOfType<System.Windows.Window>();
				if (parent != null)
				{
					// Setting DialogResult closes the host window and ends its ShowDialog call.
					parent.DialogResult = true;
				}
				else
				{
					var modal = this.ParentOfType<ModalWindow>();
					if (modal != null)
						modal.DialogResult = true;
				}
			};

			// The view model is assigned before InitializeComponent so bindings resolve against it
			// from the start.
			InitializeComponent();
		}

		/// <summary>
		/// Gets the view model.
		/// </summary>
		/// <value>The view model.</value>
		public ResetSignalDataPasswordDialogViewModel ViewModel { get; private set; }
	}
}
