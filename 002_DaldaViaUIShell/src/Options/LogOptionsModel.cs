/*
 * Backs the logging option page. It stores the chosen minimum log level into the application
 * settings, opens the log folder in the shell, and calls the log e-mail hook. It can also reset
 * the configuration by launching DaldaVia.UI.exe with reset arguments and then shutting down this
 * process.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class LogOptionsModel : OptionPageModel
	{
		private IEnumerable<LogLevel> logLevels;
		private LogLevel selectedLogLevel;

		public IEnumerable<LogLevel> LogLevels
		{
			get
			{
				return this.logLevels;
			}
		}

		public LogLevel SelectedLogLevel
		{
			get
			{
				return this.selectedLogLevel;
			}
			set
			{
				this.selectedLogLevel = value;
				this.OnPropertyChanged("SelectedLogLevel");
			}
		}

		public override bool Save()
		{
			DaldaViaApplication.Current.ApplicationSettings.MinimumLogLevel = SelectedLogLevel;

			// Returning false adds no restart request when OptionViewModel.Save ORs the results of
			// all pages.
			return false;
		}

		public void ShowLog()
		{
			// The folder is derived from Logger.FileName; if it does not exist, nothing is opened
			// and no error is shown.
			if (Directory.Exists(Path.GetDirectoryName(Logger.FileName)))
			{
				Process.Start(Path.GetDirectoryName(Logger.FileName));
			}
		}

		public void LogEmail()
		{
			// SendLogEmail is a delegate field that may be unset; without a handler the call does
			// nothing.
			if (ApplicationHelper.SendLogEmail != null)
			{
				ApplicationHelper.SendLogEmail();
			}
		}

		public void ResetConfiguration()
		{
			var resetConfiguration = false;

			// Closed sets the flag only for an explicit true result; a null or false result leaves
			// it false, so no reset happens.
			RadWindow.Confirm(new DialogParameters
			{
				Header = Resources.LogOptions_ResetConfigurationHeader,
				Content = Resources.LogOptions_ResetConfigurationConfirmation,
				DialogStartupLocation = WindowStartupLocation.CenterScreen,
				Closed = (sender, e) => resetConfiguration = e.DialogResult.HasValue && e.DialogResult.Value
			});

			if (resetConfiguration)
			{
				// Start command line utility that resets the configuration of this application
				var args = $@"-c ""{IdentifierHelper.ConfigurationName}"" --reset-configuration --wait-for-pid {Process.GetCurrentProcess().Id}";
				ProcessHelper.StartProcess("DaldaVia.UI.exe", args);

				Application.Current.ShutdownClean();

				return;
			}
		}
	}
}
