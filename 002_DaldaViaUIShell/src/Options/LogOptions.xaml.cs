/*
 * Supplies the Log page of the options dialog. The page binds to an imported LogOptionsModel and
 * routes its three button clicks to that model's ShowLog, LogEmail and ResetConfiguration methods.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Options;
using DaldaVia.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
    /// <summary>
    /// Interaktionslogik für LogOptions.xaml
    /// </summary>
    [Export(typeof(DaldaVia.UI.Common.Options.OptionPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LogOptions : OptionPage
    {
        [ImportingConstructor]
        public LogOptions(LogOptionsModel model)
        {
            this.Title = Properties.Resources.LogOptions_Title;
            this.DataContext = model;
            this.Model = model;

            this.InitializeComponent();
        }

        /// <summary>
        /// The as-cast depends on Model being the LogOptionsModel assigned in the constructor; any
        /// other model type would yield null here.
        /// </summary>
        private void ShowLogButton_Click(object sender, RoutedEventArgs e)
        {
            (this.Model as LogOptionsModel).ShowLog();
        }

        private void LogEmailButton_Click(object sender, RoutedEventArgs e)
        {
            (this.Model as LogOptionsModel).LogEmail();
        }

        private void ResetConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            (this.Model as LogOptionsModel).ResetConfiguration();
        }
    }
}
