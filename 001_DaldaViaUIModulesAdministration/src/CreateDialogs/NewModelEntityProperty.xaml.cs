/*
 * Code-behind for the new-property dialog. It binds the imported view model and gives it a submit
 * command that always counts as executable. That command closes the dialog with true only when
 * Validator.Error finds nothing.
 */
using System.ComponentModel.Composition;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
	/// <summary>
	/// Interaktionslogik für NewModelEntityProperty.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class NewModelEntityProperty : Dialog
	{
		public NewModelEntityPropertyModel Model { get; private set; }

		[ImportingConstructor]
		public NewModelEntityProperty(NewModelEntityPropertyModel model)
		{
			this.InitializeComponent();
			// The model becomes the DataContext right after InitializeComponent, so XAML bindings
			// resolve against it.
			DataContext = model;
			this.Model = model;
			Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
			{
				if (Validator.Error(this) == null)
				{
					this.SetDialogResult(true);
				}
			});
		}
	}
}
