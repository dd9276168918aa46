/*
 * MEF exports this calendar options page as an OptionPage and builds a new instance for each
 * import, passing in the CalendarOptionsModel that supplies the page's model and its binding
 * source.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Modules.TimesheetCalendar.Properties;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Options {
	/// <summary>
	/// Interaction logic for CalendarOptions.xaml
	/// </summary>
	[Export(typeof(OptionPage))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class CalendarOptions : OptionPage {

		[ImportingConstructor]
		public CalendarOptions(CalendarOptionsModel model) {
			Title = Properties.Resources.CalendarOptions_Title;
			Model = model;
			// Set before InitializeComponent so the XAML bindings start out against the model.
			DataContext = model;
			InitializeComponent();
		}
	}
}
