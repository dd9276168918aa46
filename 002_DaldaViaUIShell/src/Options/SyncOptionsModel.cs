/*
 * Loads sync and proxy settings from the application settings, exposes them as notifying
 * properties, and writes them all back in Save. The proxy mode is held in two flags; NoProxy has
 * no field and reads true only when both flags are false. The indexer checks that the proxy
 * address is present and the port is valid, and Validate checks the address format. Save returns
 * false, so this page never triggers the restart alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Shell.Properties;
using Resources = DaldaVia.UI.Shell.Properties.Resources;

namespace DaldaVia.UI.Shell.Options
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class SyncOptionsModel : OptionPageModel, IDataErrorInfo
	{
		private bool autoSync;
		private TimeSpan selectedAutoSyncInterval;
		private bool useProxy;
		private bool useIESettings;
		private string proxyAddress;
		private string proxyPort;
		private bool useProxyAuthentication;
		private string proxyUsername;
		private string proxyPassword;
		private bool syncOnShutdown;
		/// <summary>
		/// Eight choices from 10 minutes to 4 hours; the interval loaded from settings is not
		/// checked against this list.
		/// </summary>
		private IEnumerable<TimeSpan> autoSyncIntervals = new TimeSpan[]
			{
				new TimeSpan(0, 10, 0),
				new TimeSpan(0, 15, 0),
				new TimeSpan(0, 20, 0),
				new TimeSpan(0, 30, 0),
				new TimeSpan(0, 45, 0),
				new TimeSpan(1, 0, 0),
				new TimeSpan(2, 0, 0),
				new TimeSpan(4, 0, 0)
			};

		/// <summary>
		/// Accepts http, https or ftp with either a host ending in a dot and two or three letters,
		/// then an optional colon part and path, or a dotted IPv4 address with each part 0 to 255
		/// and nothing after it. A host without a scheme fails both forms.
		/// </summary>
		private Regex urlRegex = new Regex("^(?:((http|https|ftp)\\://[a-zA-Z0-9\\-\\.]+\\.[a-zA-Z]{2,3}(:[a-zA-Z0-9]*)?/?([a-zA-Z0-9\\-\\._\\?\\,\\'/\\\\\\+&amp;%\\$#\\=~])*)|((http|https|ftp)\\://(\\d{1,2}|1\\d\\d|2[0-4]\\d|25[0-5])\\.(\\d{1,2}|1\\d\\d|2[0-4]\\d|25[0-5])\\.(\\d{1,2}|1\\d\\d|2[0-4]\\d|25[0-5])\\.(\\d{1,2}|1\\d\\d|2[0-4]\\d|25[0-5])))$", RegexOptions.Compiled);

		public SyncOptionsModel()
		{
			this.AutoSync = DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronization;
			this.SelectedAutoSyncInterval = DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronizationInterval;
			this.UseIESettings = DaldaViaApplication.Current.ApplicationSettings.UseIEProxySettings;
			this.UseProxy = DaldaViaApplication.Current.ApplicationSettings.UseProxy;

			// Both flags are already loaded here; NoProxy = true only clears them again and raises
			// its notification.
			if (!this.UseIESettings && !this.UseProxy)
			{
				this.NoProxy = true;
			}

			this.ProxyPort = DaldaViaApplication.Current.ApplicationSettings.ProxyServerPort;
			this.ProxyAddress = DaldaViaApplication.Current.ApplicationSettings.ProxyServerAddress;
			this.UseProxyAuthentication = DaldaViaApplication.Current.ApplicationSettings.UseProxyAuthentication;
			this.ProxyUsername = DaldaViaApplication.Current.ApplicationSettings.ProxyUsername;
			this.ProxyPassword = DaldaViaApplication.Current.ApplicationSettings.ProxyPassword;
			this.SyncOnShutdown = DaldaViaApplication.Current.ApplicationSettings.SyncOnShutdown;
		}

		public bool AutoSync
		{
			get
			{
				return this.autoSync;
			}

			set
			{
				this.autoSync = value;
				this.OnPropertyChanged("AutoSync");
			}
		}

		public IEnumerable<TimeSpan> AutoSyncIntervals
		{
			get
			{
				return this.autoSyncIntervals;
			}

			set
			{
				this.autoSyncIntervals = value;
				this.OnPropertyChanged("AutoSyncIntervals");
			}
		}

		public TimeSpan SelectedAutoSyncInterval
		{
			get
			{
				return this.selectedAutoSyncInterval;
			}

			set
			{
				this.selectedAutoSyncInterval = value;
				this.OnPropertyChanged("SelectedAutoSyncInterval");
			}
		}

		public string ProxyAddress
		{
			get
			{
				return this.proxyAddress;
			}

			set
			{
				this.proxyAddress = value;
				this.OnPropertyChanged("ProxyAddress");
			}
		}

		public string ProxyPort
		{
			get
			{
				return this.proxyPort;
			}

			set
			{
				this.proxyPort = value;
				this.OnPropertyChanged("ProxyPort");
			}
		}

		public bool NoProxy
		{
			get
			{
				return !this.UseIESettings && !this.UseProxy;
			}

			set
			{
				// Only true changes state. Setting false touches neither flag, so NoProxy keeps
				// reading true until another mode is set to true.
				if (value) // Enable No Proxy 
				{
					this.UseIESettings = false;
					this.UseProxy = false;
				}

				this.OnPropertyChanged("NoProxy");
			}
		}

		public bool UseIESettings
		{
			get
			{
				return this.useIESettings;
			}

			// This setter and the UseProxy setter don't clear each other, so both flags can be
			// true; NoProxy is raised because it is derived from them.
			set
			{
				this.useIESettings = value;
				this.OnPropertyChanged("UseIESettings");
				this.OnPropertyChanged("NoProxy");
			}
		}

		public bool UseProxy
		{
			get
			{
				return this.useProxy;
			}

			set
			{
				this.useProxy = value;
				this.OnPropertyChanged("UseProxy");
				this.OnPropertyChanged("NoProxy");
			}
		}

		public bool UseProxyAuthentication
		{
			get
			{
				return this.useProxyAuthentication;
			}

			set
			{
				this.useProxyAuthentication = value;
				this.OnPropertyChanged("UseProxyAuthentication");
			}
		}

		public string ProxyUsername
		{
			get
			{
				return this.proxyUsername;
			}

			set
			{
				this.proxyUsername = value;
				this.OnPropertyChanged("ProxyUsername");
			}
		}

		public string ProxyPassword
		{
			get
			{
				return this.proxyPassword;
			}

			set
			{
				this.proxyPassword = value;
				this.OnPropertyChanged("ProxyPassword");
			}
		}

		public bool SyncOnShutdown
		{
			get
			{
				return this.syncOnShutdown;
			}
			set
			{
				this.syncOnShutdown = value;
				this.OnPropertyChanged("SyncOnShutdown");
			}
		}

		/// <summary>
		/// The page as a whole has no error of its own beyond its properties' (IDataErrorInfo).
		/// </summary>
		public string Error
		{
			get
			{
				// Validate returns an error only for "ProxyAddress", so Error here is always null.
				return this.Validate(null);
			}
		}

		public string this[string columnName]
		{
			get
			{
				string result = null;

				// Both checks apply only while UseProxy is set; the indexer checks the address is
				// present, not its format.
				if (columnName == "ProxyAddress")
				{
					if (this.UseProxy && string.IsNullOrEmpty(this.ProxyAddress))
					{
						result = Resources.SyncOptions_ProxyRequired;
					}
				}
				else if (columnName == "ProxyPort")
				{
					if (this.UseProxy)
					{
						var portNumber = 0;

						// A failed parse leaves portNumber at 0, which passes the range test, so
						// the parse error stands. For example, "abc" and "70000" are rejected,
						// while "8080" passes.
						if (!int.TryParse(this.ProxyPort, out portNumber))
						{
							result = Resources.SyncOptions_ProxyPortNotValid;
						}

						if (portNumber < 0 || portNumber > 65535)
						{
							result = Resources.SyncOptions_ProxyPortNotValid;
						}
					}
				}

				return result;
			}
		}

		public override bool Save()
		{
			// Only assigns values; the settings are persisted when OptionViewModel.Save calls
			// ApplicationSettings.Save after all pages. NoProxy is not stored, because it follows
			// from both flags being false.
			DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronization = this.AutoSync;
			DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronizationInterval = this.SelectedAutoSyncInterval;
			DaldaViaApplication.Current.ApplicationSettings.UseProxy = this.UseProxy;
			DaldaViaApplication.Current.ApplicationSettings.UseIEProxySettings = this.UseIESettings;
			DaldaViaApplication.Current.ApplicationSettings.ProxyServerPort = this.ProxyPort;
			DaldaViaApplication.Current.ApplicationSettings.ProxyServerAddress = this.ProxyAddress;
			DaldaViaApplication.Current.ApplicationSettings.UseProxyAuthentication = this.UseProxyAuthentication;
			DaldaViaApplication.Current.ApplicationSettings.ProxyUsername = this.ProxyUsername;
			DaldaViaApplication.Current.ApplicationSettings.ProxyPassword = this.ProxyPassword;
			DaldaViaApplication.Current.ApplicationSettings.SyncOnShutdown = this.SyncOnShutdown;
			return false;
		}

		protected override string Validate(string property)
		{
			// Unlike the indexer, this format check ignores UseProxy.
			if (property == "ProxyAddress")
			{
				if (this.urlRegex.IsMatch(this.proxyAddress))
				{
					return null;
				}

				return Resources.SyncOptions_ProxyNotValid;
			}

			return null;
		}
	}
}
