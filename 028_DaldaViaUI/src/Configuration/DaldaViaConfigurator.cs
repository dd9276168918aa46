/*
 * Shows the account configuration wizard in a 600 by 600 modal window and reports how it ended.
 * PerformConfiguration builds the window and a wizard view model from an embedded wizard
 * definition, wires the closing handlers, blocks in ShowDialog, then reads the finish and failure
 * flags. The two fields are shared with the culture handler, which swaps in a fresh view model
 * when the culture changes, so every read casts _settingsWizard.ViewModel again instead of keeping
 * the first instance.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reflection;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Properties;
using DaldaVia.UI.Shell;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Wizard;

namespace DaldaVia.UI.Configuration
{
	/// <summary>
	/// This class is responsible for configuring the daldavia client.
	/// It is used only if neccessary settings has not been made.
	/// </summary>
	[Export(typeof(IAccountConfigurator))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class DaldaViaConfigurator : IAccountConfigurator
	{
		private ModalWindow _settingsDialog;
		private WizardViewWindow _settingsWizard;



		/// <summary>
		/// Performs the configuration.
		/// </summary>
		/// <returns>Result of the configuration.</returns>
		public AccountConfigurationResult PerformConfiguration()
		{
			_settingsDialog = new ModalWindow
			{
				Width = 600,
				Height = 600,
				Title = Resources.AccountConfigruationWizardDefinition_WindowTitle
			};

			_settingsWizard = CompositionCatalog.Current.GetExportedValue<WizardViewWindow>();
			_settingsDialog.Content = _settingsWizard;

			WizardViewModel<AccountConfigurationViewModel> wizardViewModel = new WizardViewModel<AccountConfigurationViewModel>(typeof(DaldaViaConfigurator).Assembly.GetManifestResourceStream("DaldaVia.UI.Configuration.AccountConfigurationWizardDefinition.xaml"), true);
			// Subscribing here lets a culture change rebuild the whole wizard.
			wizardViewModel.UnderlyingViewModel.PropertyChanged += AccountConfigurationWizard_CultureChanged;
			_settingsWizard.ViewModel = wizardViewModel;
			
			// Set once the finish command has already run, so a later close passes through.
			bool closing = false;
			bool requestApplicationShutdown = false;
			// Example: if configuration is finished, the first close runs FinishCommand and is
			// cancelled, and the next close goes through. If it is unfinished, the close is
			// cancelled unless confirmed holds true when Confirm returns.
			_settingsDialog.PreviewClosed += (o, e) =>
			{
				if (((WizardViewModel<AccountConfigurationViewModel>)_settingsWizard.ViewModel).UnderlyingViewModel.InitialConfigurationFinished == false)
				{
					bool confirmed = false;
					RadWindow.Confirm(
						new DialogParameters
						{
							Header = Resources.AccountConfiguration_ClosingTitle,
							Content = Resources.AccountConfiguration_ClosingText,
							Closed = (oc, ec) => { confirmed = ec.DialogResult.HasValue && ec.DialogResult.Value; }
						});

					e.Cancel = !confirmed;
					return;
				}
				else if (!closing)
				{
					((WizardViewModel<AccountConfigurationViewModel>)_settingsWizard.ViewModel).FinishCommand.Execute(null);
					e.Cancel = true;
				}

				closing = true;
			};

			_settingsDialog.Closed += (o, e) =>
			{
				// An unfinished wizard forces a false dialog result and asks the caller to shut
				// the application down.
				if (((WizardViewModel<AccountConfigurationViewModel>)_settingsWizard.ViewModel).UnderlyingViewModel.InitialConfigurationFinished == false)
				{
					Logger.Write(LogLevel.Warn, "Initial configuration was not finished.");
					
					requestApplicationShutdown = true;
					e.DialogResult = false;
				}
			};

			_settingsDialog.ShowDialog();

			// Read from the current view model, because a culture change may have replaced the one
			// created above.
			AccountConfigurationViewModel underlyingViewModel = ((WizardViewModel<AccountConfigurationViewModel>)_settingsWizard.ViewModel).UnderlyingViewModel;
			return new AccountConfigurationResult(
				_settingsDialog.DialogResult ?? false,
				underlyingViewModel.InitialConfigurationFinished,
				underlyingViewModel.InitialConfigurationFailed,
				requestApplicationShutdown);
		}

		private void AccountConfigurationWizard_CultureChanged(object source, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "SelectedCulture")
			{
				// Rebuilt from the same embedded definition and re-subscribed, so later culture
				// changes are handled too.
				WizardViewModel<AccountConfigurationViewModel> wizardViewModel = new WizardViewModel<AccountConfigurationViewModel>(Assembly.GetExecutingAssembly().GetManifestResourceStream("DaldaVia.UI.Configuration.AccountConfigurationWizardDefinition.xaml"), true);
				wizardViewModel.UnderlyingViewModel.PropertyChanged += AccountConfigurationWizard_CultureChanged;
				_settingsWizard.ViewModel = wizardViewModel;
				
				// The title is re-read so that it shows in the newly selected culture.
				_settingsDialog.Title = Resources.AccountConfigruationWizardDefinition_WindowTitle;
				
				_settingsWizard.ReloadLocalizedTexts();
			}
		}
	}
}
