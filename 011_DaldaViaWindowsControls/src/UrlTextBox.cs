using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.Windows.Controls.Properties;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents a TextBox for entering urls.
    /// </summary>
    [TemplatePart(Name = "OpenUrlButton", Type = typeof(Button))]
    [TemplateVisualState(GroupName = "Standard", Name = "Disabled")]
    [TemplateVisualState(GroupName = "Standard", Name = "Normal")]
    [TemplateVisualState(GroupName = "Standard", Name = "Focused")]
    public class UrlTextBox : TextBox
    {
        /// <summary>
        /// Dependency property identifier for the <see cref="Url"/> property.
        /// </summary>
        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register(
                "Url",
                typeof(string),
                typeof(UrlTextBox),
                new PropertyMetadata(string.Empty, OnUrlChanged));

        /// <summary>
        /// Initializes the <see cref="UrlTextBox"/> class.
        /// </summary>
        static UrlTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UrlTextBox), new FrameworkPropertyMetadata(typeof(UrlTextBox)));
        }

        /// <summary>
        /// Initializes a new instance of the UrlTextBox class. 
        /// </summary>
        public UrlTextBox()
        {
            this.OpenUrlCommand = new DelegateCommand(
                (o) =>
                {
                    try
                    {
                        Uri uri;
                        if (!TryGetWebUri(this.Url, out uri))
                        {
                            ErrorDialog.ShowErrorMessage(Properties.Resources.UrlTextBox_UrlNotValidTitle, Properties.Resources.UrlTextBox_UrlNotValidDescription);
                            return;
                        }

                        // AbsoluteUri passes the normalized form to the shell instead of the raw
                        // text. A failure to launch shows the same invalid-URL dialog.
                        Process.Start(uri.AbsoluteUri);
                    }
                    catch (System.Exception)
                    {
                        ErrorDialog.ShowErrorMessage(Properties.Resources.UrlTextBox_UrlNotValidTitle, Properties.Resources.UrlTextBox_UrlNotValidDescription);
                    }
                },
                (o) =>
                {
                    // The command is enabled for any non-empty text; full validation happens only
                    // when it runs.
                    return !string.IsNullOrEmpty(this.Url);
                });
        }

        /// <summary>
        /// Gets or sets the url for entering a known address.
        /// </summary>
        /// <value>
        /// The url.
        /// </value>
        public string Url
        {
            get { return (string)this.GetValue(UrlProperty); }
            set { this.SetValue(UrlProperty, value); }
        }

        /// <summary>
        /// Gets the open url command.
        /// </summary>
        /// <value>
        /// The open url command.
        /// </value>
        public DelegateCommand OpenUrlCommand { get; private set; }

        /// <summary>
        /// Called when url has been changed.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <param name="eventArgs">The property changed event args.</param>
        protected static void OnUrlChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            UrlTextBox control = source as UrlTextBox;
            if (control != null)
            {
                // Can-execute depends on Url, so bound buttons have to be told to query it again
                // whenever the value changes.
                control.OpenUrlCommand.InvalidateCanExecute();
            }
        }

        private static bool TryGetWebUri(string url, out Uri uri)
        {
            uri = null;
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            string text = url.Trim();
            if (!Uri.TryCreate(text, UriKind.Absolute, out uri) && !Uri.TryCreate("http://" + text, UriKind.Absolute, out uri))
            {
                return false;
            }

            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }
    }
}
