/*
 * Holds a web site address as a WPF dependency property that data-contract serialization reads and
 * writes, with MEF creating a new instance per import; each address change calls the base's
 * OnPropertyChanged with "Configuration".
 */
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.Windows;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[DataContract]
	public class WebSiteConfiguration : ConfigurationViewModel
	{
		/// <summary>
		/// Starts as null, and OnUriChanged runs whenever the value changes.
		/// </summary>
		public static readonly DependencyProperty UriProperty = 
			DependencyProperty.Register("Uri", typeof(string), typeof(WebSiteConfiguration), new PropertyMetadata(null, OnUriChanged));
		[DataMember]
		public string Uri
		{
			get { return (string)base.GetValue(UriProperty); }
			set { base.SetValue(UriProperty, value); }
		}

		public override void Save()
		{ }

		private static void OnUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WebSiteConfiguration config = d as WebSiteConfiguration;
			// The as-cast yields null for any other DependencyObject, which is then ignored.
			if (config != null)
				config.OnPropertyChanged("Configuration");
		}
	}
}
