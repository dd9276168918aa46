/*
 * Options page for sync settings, exported as an OptionPage so OptionViewModel lists it. Model,
 * DataContext and Title are set before the XAML is initialised.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(OptionPage))]
	public partial class SyncOptions
    {
		[ImportingConstructor]
		public SyncOptions(SyncOptionsModel model)
		{
            this.Model = model;
			this.DataContext = model;
			this.Title = Properties.Resources.SyncOptions_Title;
            InitializeComponent();
        }
    }
}
