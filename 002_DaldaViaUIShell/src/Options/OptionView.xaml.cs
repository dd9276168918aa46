/*
 * Code-behind for the options dialog. Its constructor takes the OptionViewModel through
 * composition, makes it the DataContext and gives it the submit command. It also registers the
 * model's signal-cleanup command binding on the view before the XAML is initialised.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public partial class OptionView : INotifyPropertyChanged
    {
		private OptionViewModel model;

		[ImportingConstructor]
		public OptionView(OptionViewModel model)
		{
			this.Model = model;
			this.DataContext = model;
			// The command can always execute; whether submitting closes the dialog is decided in
			// OnSubmit.
			this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o => this.OnSubmit());
			this.CommandBindings.Add(this.Model.ShowSignalCleanupDialogCommandBinding);
			this.HeaderDescription = string.Format(Properties.Resources.Option_Description, GlobalApplicationResources.ApplicationSuiteName);
			InitializeComponent();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public OptionViewModel Model
		{
			get
			{
				return this.model;
			}

			private set
			{
				this.model = value;
				this.OnPropertyChanged("Model");
			}
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;

			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnSubmit()
		{
			// The dialog closes with a true result only when validation reports no error;
			// otherwise it stays open.
			if (Validator.Error(this) == null)
			{
				this.SetDialogResult(true);
			}
		}
	}
}
