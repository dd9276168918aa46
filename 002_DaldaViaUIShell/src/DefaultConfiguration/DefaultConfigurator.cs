/*
 * Asks the user for the initial account configuration in a 400 by 500 modal window that hosts a
 * DefaultConfigurationDialog, with its title and header texts formatted with the application suite
 * name. After the window closes, it packs the dialog's outcome into an AccountConfigurationResult.
 */
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Configuration;
using DaldaVia.Windows.Controls.Properties;

namespace DaldaVia.UI.Shell.DefaultConfiguration
{
	public class DefaultConfigurator : IAccountConfigurator
	{
		public AccountConfigurationResult PerformConfiguration()
		{
			string dialogTitle = string.Format(Resources.DefaultConfigurationDialog_TitleMessage, GlobalApplicationResources.ApplicationSuiteName);

			var configurationWindow = new ModalWindow { Width = 400, Height = 500, Title = dialogTitle };
			var configurationControl = new DefaultConfigurationDialog
			{
				HeaderTitle = string.Format(Resources.DefaultConfigurationDialog_Header, GlobalApplicationResources.ApplicationSuiteName),
				HeaderDescription = string.Format(Resources.DefaultConfigurationDialog_HeaderDescription, GlobalApplicationResources.ApplicationSuiteName)
			};

			configurationWindow.Content = configurationControl;

			configurationWindow.ShowDialog();

			// A DialogResult of null, which is what a window closed without a result gives, counts
			// as not saved, the same as false.
			bool configurationSaved = configurationWindow.DialogResult ?? false;

			// The control's flags are read after ShowDialog returns, so they hold the user's final
			// input; the third argument is always the negation of the saved flag.
			return new AccountConfigurationResult(configurationControl.UsernamePasswordValid, configurationSaved, !configurationSaved, configurationControl.RequestedApplicationShutdown);
		}
	}
}
