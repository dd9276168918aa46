/*
 * Document pane for editing a culture through CultureViewModel. Save first runs validation over
 * the view's bindings and then the model's own check. It is enabled only when there are changes,
 * the model is writeable and a writable culture exists. The model's TriggerClose asks the host to
 * remove this pane.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.UI.Common.Events;

namespace DaldaVia.UI.Modules.Administration
{
	/// <summary>
	/// Interaction logic for CultureView.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class CultureView : DocumentView
	{
		[ImportingConstructor]
		public CultureView(CultureViewModel model)
			: base(model)
		{
			// The model is registered before InitializeComponent so the ViewModel resource is
			// available when the markup loads.
			this.Resources.Add("ViewModel", model);
			base.Model = model;
			base.DataContext = model;

			InitializeComponent();

			CommandBinding binding = new CommandBinding(ApplicationCommands.Save,
				new ExecutedRoutedEventHandler((o, e) =>
				{
					// Binding errors from the controls come first and are shown as an alert. Only
					// when there are none does IsValid choose between saving and showing the
					// model's Error text.
					var error = Validator.Error(this);
					if (error != null)
					{
						Telerik.Windows.Controls.RadWindow.Alert(error.ErrorContent);
					}
					else if (Model.IsValid)
					{
						Model.Save();
					}
					else
					{
						DaldaVia.Windows.Controls.ErrorDialog.ShowMessage(Model.Error);
					}
				}), new CanExecuteRoutedEventHandler((o, e) =>
				{
					e.CanExecute = (model.HasChanges && model.IsWriteable && model.WritableCulture != null);
				}));
			this.CommandBindings.Add(binding);

			model.TriggerClose += (o, e) =>
			{
				EventAggregator.Instance.GetEvent<RemoveWindowEvent>().Publish(this);
			};

		}

		public CultureViewModel ViewModel
		{
			get { return (CultureViewModel)base.Model; }
		}
		public override void OnClosed()
		{
			((CultureViewModel)Model).Culture = null;
			base.OnClosed();
		}
	}
}
