/*
 * Configuration view for the web site part; its XAML binds to the Configuration object the base
 * class holds when this view is constructed.
 */
using System.Windows.Controls;
using DaldaVia.UI.Common.Modularity;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public partial class WebSiteConfigurationView : ConfigurationControl
  {
    public WebSiteConfigurationView()
    {
      InitializeComponent();

      DataContext = Configuration;
    }
  }
}
