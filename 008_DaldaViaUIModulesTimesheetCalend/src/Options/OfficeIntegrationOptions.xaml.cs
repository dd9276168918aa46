/*
 * MEF exports this Office integration options page as an OptionPage and creates a separate
 * instance for each import, injecting an OfficeIntegrationOptionsModel that the page keeps as
 * Model and binds to.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Modules.TimesheetCalendar.Properties;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    /// <summary>
    /// Interaction logic for OfficeIntegrationOptions.xaml
    /// </summary>
    [Export(typeof(OptionPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OfficeIntegrationOptions : OptionPage
    {
        [ImportingConstructor]
        public OfficeIntegrationOptions(OfficeIntegrationOptionsModel model)
        {
            this.Title = "Office Integration";
            this.Model = model;
            // Assigned ahead of InitializeComponent so the bindings in the XAML resolve against
            // the injected model.
            this.DataContext = model;
            this.InitializeComponent();
        }
    }
}
