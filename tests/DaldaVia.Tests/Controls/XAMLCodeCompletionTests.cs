using System;
using System.Linq;
using DaldaVia.Windows.Controls.Editor;
using Xunit;

namespace DaldaVia.Tests.Controls
{
    /// <summary>
    /// The attributes the entity-view markup editor suggests inside a cell tag. The controls' assembly is loaded in
    /// its own application domain: it names WPF in its attributes, which Mono's XAML reader fails on once the
    /// assembly is loaded beside the other tests (see ThemeDictionaryTests).
    /// </summary>
    public class XAMLCodeCompletionTests
    {
        [Fact]
        public void ACellUnderTheListFilterIsOfferedTheFilterAttributes()
        {
            var domain = AppDomain.CreateDomain("XAMLCodeCompletion", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var completer = (Completer)domain.CreateInstanceAndUnwrap(typeof(Completer).Assembly.FullName, typeof(Completer).FullName);
                var text = "<List ModelEntityName=\"Project\">\n  <List.Filter>\n    <TextCell Content=\"=Current.Name\" />";
                var completions = completer.Complete(text, text.IndexOf("Content"));

                Assert.Contains("FilterPath", completions);
                Assert.Contains("Content", completions);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private class Completer : MarshalByRefObject
        {
            public string[] Complete(string text, int caretPosition)
            {
                return XAMLCodeCompletion.GetTagCompletions(text, caretPosition, " ").Select(c => c.Text).ToArray();
            }
        }
    }
}
