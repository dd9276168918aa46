using System.ComponentModel.Composition;

namespace DaldaVia.Windows.Controls
{
  /// <summary>
  /// Configuration view of the <see cref="WebBrowser"/> part: edits the Uri of its <see cref="WebBrowserConfiguration"/>.
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public partial class WebBrowserConfigurationView : ConfigurationControl
  {
    public WebBrowserConfigurationView()
    {
      InitializeComponent();
    }
  }
}
