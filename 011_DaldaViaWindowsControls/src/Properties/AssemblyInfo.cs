using System.Windows;
using System.Windows.Markup;

// Default styles of the custom controls are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// The XML namespace of the controls, the cell templates and the stored part configurations.
[assembly: XmlnsDefinition("http://www.daldavia.com/2009/ui/controls", "DaldaVia.Windows.Controls")]
[assembly: XmlnsDefinition("http://www.daldavia.com/2009/ui/controls", "DaldaVia.Windows.Controls.ModelEntityControls")]
