using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace DaldaVia.Tests.Controls
{
    /// <summary>
    /// The default theme the signal tracker program merges at its start (026 App.OnStartup:
    /// /DaldaVia.Windows.Controls;component/themes/Default/Theme.xaml). The controls' assembly is read for reflection
    /// only: it names WPF in its attributes, which Mono's XAML reader then fails on (see ReportDefinitionTests).
    /// </summary>
    public class ThemeDictionaryTests
    {
        [Fact]
        public void TheDefaultThemeIsCompiledIntoTheControlsAssembly()
        {
            var assembly = Assembly.ReflectionOnlyLoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DaldaVia.Windows.Controls.dll"));
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("DaldaVia.Windows.Controls.g.resources")))
            {
                Assert.Contains("themes/default/theme.baml", reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
            }
        }
    }
}
