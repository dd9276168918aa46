/*
 * Holds a URL and exposes OpenUrlCommand, which passes it to Process.Start once ToWebUri has
 * turned it into an absolute http or https address; invalid input shows an error dialog instead.
 * The command is enabled only while Url is non-empty, and OnUrlChanged asks it to re-evaluate that
 * whenever Url changes.
 */
namespace DaldaVia.Windows.Controls
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using Telerik.Windows.Controls;
	using DaldaVia.Windows.Controls.Properties;

	public class UrlTextBlock : Control
	{
		public static readonly DependencyProperty UrlProperty = DependencyProperty.Register("Url", typeof(string), typeof(UrlTextBlock), new PropertyMetadata(string.Empty, OnUrlChanged));

		static UrlTextBlock()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(UrlTextBlock), new FrameworkPropertyMetadata(typeof(UrlTextBlock)));
		}

		public UrlTextBlock()
		{
			this.OpenUrlCommand = new DelegateCommand(
				(object o) =>
				{
					try
					{
						Process.Start(UrlTextBlock.ToWebUri(this.Url).AbsoluteUri);
					}
					catch (Exception)
					{
						ErrorDialog.ShowErrorMessage(Properties.Resources.UrlTextBlock_UrlNotValidTitle, Properties.Resources.UrlTextBlock_UrlNotValidDescription);
					}
				},
				(object o) => !string.IsNullOrEmpty(this.Url));
		}

		public string Url
		{
			get { return (string)this.GetValue(UrlProperty); }
			set { this.SetValue(UrlProperty, value); }
		}

		public DelegateCommand OpenUrlCommand { get; private set; }

		private static Uri ToWebUri(string url)
		{
			string text = url.Trim();
			Uri uri;
			// Input that is not absolute, or that parses as a file or UNC path, is retried with
			// the http scheme prefixed, so a bare host name becomes an http address.
			if (!Uri.TryCreate(text, UriKind.Absolute, out uri) || uri.IsFile || uri.IsUnc)
			{
				if (!Uri.TryCreate(Uri.UriSchemeHttp + Uri.SchemeDelimiter + text, UriKind.Absolute, out uri))
				{
					throw new UriFormatException();
				}
			}

			// Any other scheme, such as ftp or mailto, is rejected.
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
			{
				throw new UriFormatException();
			}

			return uri;
		}

		protected static void OnUrlChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
		{
			UrlTextBlock urlTextBlock = source as UrlTextBlock;
			if (urlTextBlock != null)
			{
				urlTextBlock.OpenUrlCommand.InvalidateCanExecute();
			}
		}
	}
}
