/*
 * User control for sync progress details, created as a fresh instance for each composition import.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls.Sync
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class SyncProgressView : UserControl
    {
        public SyncProgressView()
        {
            this.InitializeComponent();
        }
    }
}
