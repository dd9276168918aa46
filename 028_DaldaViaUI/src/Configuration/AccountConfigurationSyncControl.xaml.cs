using System.Windows.Controls;

namespace DaldaVia.UI.Configuration
{
    /// <summary>
    /// The wizard's last page: the first sync the signal data page started, and the key the signal data is encrypted with.
    /// </summary>
    public partial class AccountConfigurationSyncControl : UserControl
    {
        public AccountConfigurationSyncControl()
        {
            InitializeComponent();
        }
    }
}
