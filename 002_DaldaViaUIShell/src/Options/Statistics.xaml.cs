/*
 * Options page showing statistics, exported as an OptionPage so OptionViewModel lists it. Model,
 * DataContext and Title are set before the XAML is initialised.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(OptionPage))]
	public partial class Statistics
    {
		[ImportingConstructor]
		public Statistics(StatisticsModel model)
		{
			this.DataContext = model;
			this.Model = model;
			this.Title = Properties.Resources.Statistics_Title;
            InitializeComponent();
        }
    }
}
