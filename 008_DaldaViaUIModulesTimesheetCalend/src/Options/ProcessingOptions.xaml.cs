namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    using System.ComponentModel.Composition;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Options;
    using Configuration = DaldaVia.UI.Common.Properties.Resources;
    using DaldaVia.UI.Modules.TimesheetCalendar.Properties;

    /// <summary>
    /// Interaction logic for ProcessingOptions.xaml
    /// </summary>
    [Export(typeof(OptionPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProcessingOptions : OptionPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingOptions"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        [ImportingConstructor]
        public ProcessingOptions(ProcessingOptionsModel model)
        {
            // The title and data context are set before InitializeComponent, so the bindings in
            // XAML resolve against the model.
            this.Title = Properties.Resources.ProcessingOptions_Title;
            this.Model = model;
            this.DataContext = model;

            this.InitializeComponent();
        }
    }
}
