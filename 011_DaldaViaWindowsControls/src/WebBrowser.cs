/*
 * Shows a website in an application part that docks as a document by default. Uri is set directly
 * or from a WebBrowserConfiguration in LoadConfiguration, and every change calls UpdateFrame.
 * UpdateFrame navigates only after OnApplyTemplate has found PART_WebBrowser, which is why
 * OnApplyTemplate calls it once more to show a Uri set earlier. Each navigation adds a target
 * query parameter and stores a userAgent cookie for the host through WinINet first. Failures are
 * logged and replace the hidden browser with a formatted Error message. A script interface is
 * exposed to the page and flagged as loaded once a document finishes loading.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents a <see cref="ApplicationPart"/> that displays a website.
    /// </summary>
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [ApplicationPartMetadata(Type = typeof(WebBrowser), InvariantFriendlyName = "Web Browser", ApplicationPartConfigurationType = typeof(WebBrowserConfiguration), ApplicationPartConfigurationViewType = typeof(WebBrowserConfigurationView))]
    [TemplatePart(Name = "PART_WebBrowser", Type = typeof(System.Windows.Controls.WebBrowser))]
    public class WebBrowser : ApplicationPart
    {
        #region Fields
        /// <summary>
        /// Each change calls UpdateFrame through OnUriChanged.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri", typeof(string), typeof(WebBrowser), new PropertyMetadata(null, OnUriChanged));
        /// <summary>
        /// Holds the message shown when navigation fails; UpdateFrame clears it at the start of
        /// each attempt.
        /// </summary>
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(string), typeof(WebBrowser));
        #endregion

        #region Implementation
        /// <summary>
        /// Null until OnApplyTemplate runs, and UpdateFrame does nothing while it is null.
        /// </summary>
        private System.Windows.Controls.WebBrowser webBrowser;
        private WebBrowserScriptInterface scriptInterface;
        #endregion

        #region Constructors
        /// <summary>
        /// Static constructor
        /// </summary>
        static WebBrowser()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WebBrowser), new FrameworkPropertyMetadata(typeof(WebBrowser)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowser"/> class.
        /// </summary>
        public WebBrowser()
            : base()
        {
            this.DefaultDockPosition = DockPosition.Document;
        }
        #endregion

        /// <summary>
        /// Writes a cookie into the WinINet store, which the WPF WebBrowser uses when it sends
        /// requests.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        #region Properties
        /// <summary>
        /// Gets or sets the URI of a website to display.
        /// </summary>
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// Gets or sets the error that is shown instead of the website when there is a problem.
        /// </summary>
        public string Error
        {
            get { return (string)GetValue(ErrorProperty); }
            set { SetValue(ErrorProperty, value); }
        }
        #endregion

        /// <summary>
        /// Occurs when the <see cref="WebBrowser"/> is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.webBrowser = this.GetTemplateChild("PART_WebBrowser") as System.Windows.Controls.WebBrowser;
            // Pages reach the data context connection through this object, and it is handed the
            // Dispatcher.
            this.scriptInterface = new WebBrowserScriptInterface(this.webBrowser, this.DataContextConnection, this.Dispatcher);
            this.webBrowser.ObjectForScripting = this.scriptInterface;
            this.webBrowser.LoadCompleted += (sender, e) => 
            {
                // Set on every completed load; nothing in this class sets it back to false.
                this.scriptInterface.Loaded = true;
            };
            // Applies a Uri that was assigned before the template existed.
            this.UpdateFrame();
        }

        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            base.LoadConfiguration(configuration);
            // Configurations of any other type pass only through the base handling.
            var configurationImpl = configuration as WebBrowserConfiguration;
            if (configurationImpl != null)
            {
                this.Uri = configurationImpl.Uri;
            }
        }

        #region Event handlers
        /// <summary>
        /// Updates the webbrowser with the new content.
        /// </summary>
        private static void OnUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WebBrowser)d).UpdateFrame();
        }

        private void UpdateFrame()
        {
            try
            {
                this.Error = string.Empty;
                if (this.webBrowser != null)
                {
                    // A null Uri clears the source but leaves the visibility as it was.
                    if (this.Uri == null)
                    {
                        this.webBrowser.Source = null;
                    }
                    else
                    {
                        string address = this.Uri;
                        int hashIndex = address.IndexOf('#');
                        string fragment = hashIndex >= 0 ? address.Substring(hashIndex) : string.Empty;
                        address = hashIndex >= 0 ? address.Substring(0, hashIndex) : address;
                        // A relative or malformed address throws here and ends in ShowException.
                        Uri url = new Uri(address + (address.Contains("?") ? "&" : "?") + "target=daldavia.ui" + fragment, UriKind.Absolute);

                        Cookie cookie = new Cookie("userAgent", "DaldaVia.UI", "/", "/");

                        var host = url.GetLeftPart(UriPartial.Authority);
                        // Expires ten days ahead, written in the RFC 1123 form that the "R" format
                        // gives.
                        var cookieExpires = cookie.ToString() + "; expires = " + DateTime.UtcNow.AddDays(10).ToString("R");
                        
                        InternetSetCookie(host, null, cookieExpires);
                        this.webBrowser.Navigate(url);
                        // Makes the browser visible again after an earlier failure hid it.
                        this.webBrowser.Visibility = Visibility.Visible;
                    }
                }
            }
            catch(Exception e)
            {
                // Any exception from building the address, setting the cookie or navigating ends
                // up here.
                this.ShowException(e);
            }
        }

        private void ShowException(Exception ex)
        {
            Logger.Write(LogLevel.Error, ex);
            if (this.webBrowser != null)
            {
                this.webBrowser.Visibility = Visibility.Hidden;
            }
            // The resource format receives the Uri and the exception message as arguments 0 and 1.
            this.Error = string.Format(Properties.Resources.WebSite_SiteNotAvailable, this.Uri, ex.Message);
        }

        private void ShowException(ValidationError e)
        {
            Logger.Write(LogLevel.Error, e.Exception);
            if (this.webBrowser != null)
            {
                this.webBrowser.Visibility = Visibility.Hidden;
            }
            // Same as the exception overload, but it formats the ValidationError's ErrorContent
            // instead of a message.
            this.Error = string.Format(Properties.Resources.WebSite_SiteNotAvailable, this.Uri, e.ErrorContent);
        }

        #endregion Event handlers
    }
}
