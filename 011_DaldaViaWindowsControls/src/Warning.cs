/*
 * Templated control holding a single Text string; its look comes from the default style for the
 * type, registered in the static constructor, and Text has no change callback.
 */
namespace DaldaVia.Windows.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	public class Warning : Control
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Warning), new PropertyMetadata(null as PropertyChangedCallback));

		static Warning()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Warning), new FrameworkPropertyMetadata(typeof(Warning)));
		}

		public string Text
		{
			get { return (string)this.GetValue(TextProperty); }
			set { this.SetValue(TextProperty, value); }
		}
	}
}
