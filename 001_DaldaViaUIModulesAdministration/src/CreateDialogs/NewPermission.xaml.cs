/*
 * Code-behind for the new-permission dialog; its submit command closes with true only when
 * Validator.Error reports nothing.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class NewPermissionView : Dialog
	{
		public NewPermissionViewModel Model { get; private set; }

		[ImportingConstructor]
		public NewPermissionView(NewPermissionViewModel model)
		{
			// The model is added under the ViewModel key before InitializeComponent, so it is
			// already in the dictionary while the XAML loads.
			Resources.Add("ViewModel", model);
			this.Model = model;
			DataContext = model;
			InitializeComponent();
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
