/*
 * Pairs an option page with the title shown for it, held in two dependency properties so both can
 * be bound. OptionViewModel builds one container per exported OptionPage, using the page's own
 * Title.
 */
using System.Windows;
using DaldaVia.UI.Common.Options;

namespace DaldaVia.UI.Shell.Options
{
	public class OptionPageContainer : DependencyObject
	{
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(OptionPageContainer));

		public static readonly DependencyProperty OptionPageProperty =
			DependencyProperty.Register("OptionPage", typeof(OptionPage), typeof(OptionPageContainer));

		/// <summary>
		/// Both values are set through the dependency properties, so bindings see them from
		/// construction on.
		/// </summary>
		public OptionPageContainer(string title, OptionPage optionPage)
		{
			this.Title = title;
			this.OptionPage = optionPage;
		}

		public string Title
		{
			get
			{
				return (string)this.GetValue(OptionPageContainer.TitleProperty);
			}

			set
			{
				this.SetValue(OptionPageContainer.TitleProperty, value);
			}
		}

		public OptionPage OptionPage
		{
			get
			{
				return (OptionPage)this.GetValue(OptionPageContainer.OptionPageProperty);
			}

			set
			{
				this.SetValue(OptionPageContainer.OptionPageProperty, value);
			}
		}
	}
}
