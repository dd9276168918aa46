/*
 * Configuration view model that holds the Uri for WebBrowser, which copies it in
 * LoadConfiguration. It is a MEF export with a new instance per import and serializes through its
 * DataMember. A change to Uri raises PropertyChanged for "Configuration", not for "Uri". Save does
 * nothing.
 */
namespace DaldaVia.Windows.Controls
{
    using System;
    using DaldaVia.UI.Common.Modularity;
    using System.Windows;
    using System.Windows.Markup;
    using System.ComponentModel.Composition;
    using System.Runtime.Serialization;

    [Export]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [DataContract]
    public class WebBrowserConfiguration : ConfigurationViewModel
    {
        #region Fields
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(string), typeof(WebBrowserConfiguration), new PropertyMetadata(null, OnUriChanged));
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the URI for the <see cref="WebBrowser"/>.
        /// </summary>
        [DataMember]
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        #endregion

        /// <summary>
        /// Saves the view model.
        /// </summary>
        public override void Save()
        {
        }

        #region Event handlers
        /// <summary>
        /// Occurs when the <see cref="Uri"/> property is changed.
        /// </summary>
        private static void OnUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Instances of other types are ignored.
            if (d is WebBrowserConfiguration impl)
            {
                // Raises a change of the whole configuration, so listeners of that name see every
                // Uri edit.
                impl.OnPropertyChanged("Configuration");
            }
        }
        #endregion
    }
}
