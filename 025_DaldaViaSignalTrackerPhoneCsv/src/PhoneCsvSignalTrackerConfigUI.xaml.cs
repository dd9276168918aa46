/*
 * Code-behind for the WPF editor of the phone CSV tracker settings. The constructor creates a
 * browse command and adds it to the control's resources before the XAML is loaded. When run, the
 * command shows a folder picker and writes the chosen folder into the config found in DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.SignalTracker.PhoneCsv
{
    /// <summary>
    /// Interaction logic for PhoneCsvSignalTrackerConfigUI.xaml
    /// </summary>
    public partial class PhoneCsvSignalTrackerConfigUI : UserControl
    {
        public PhoneCsvSignalTrackerConfigUI()
        {
            // DataContext is read only when the command runs, so the config set after construction
            // is the one updated.
            BrowsePathCommand = new DelegateCommand<object>(o => Browse(DataContext as PhoneCsvSignalTrackerConfig));
            this.Resources.Add("BrowsePathCommand",this.BrowsePathCommand); ;
            InitializeComponent();
        }

        public System.Windows.Input.ICommand BrowsePathCommand { get; private set; }

        private void Browse(PhoneCsvSignalTrackerConfig config)
        {
            var browser = new System.Windows.Forms.FolderBrowserDialog();
            browser.ShowNewFolderButton = false;
            // If the dialog is cancelled, Path is left as it was.
            if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                config.Path = browser.SelectedPath;
            }
        }
    }
}
