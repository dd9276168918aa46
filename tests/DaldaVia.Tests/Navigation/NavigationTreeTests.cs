using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Tests.ImportExport;
using DaldaVia.UI.Common;
using DaldaVia.UI.Modules.Navigation;
using Xunit;

namespace DaldaVia.Tests.Navigation
{
    /// <summary>
    /// The navigation module's tree editor on a local database: sections and links created, saved and read back for
    /// the module, then deleted. It runs in an application domain of its own: the editor is a WPF Freezable, and once
    /// WindowsBase is loaded Mono's System.Xaml reads no XAML (see CalendarTests).
    /// </summary>
    public class NavigationTreeTests
    {
        [Fact]
        public void TheTreeEditorSavesSectionsAndLinksOfTheModuleAndDeletesThem()
        {
            var domain = AppDomain.CreateDomain("Navigation", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var scenario = (NavigationScenario)domain.CreateInstanceAndUnwrap(typeof(NavigationScenario).Assembly.FullName, typeof(NavigationScenario).FullName);
                scenario.Run();
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    public class NavigationScenario : MarshalByRefObject
    {
        /// <summary>
        /// A failure crosses the application domains as its text (xunit's exceptions do not serialize).
        /// </summary>
        public void Run()
        {
            // A link holds its configuration view, a WPF UserControl, which Mono lacks: the test assembly answers for
            // PresentationFramework with the type below.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? typeof(NavigationScenario).Assembly : null;
            using (var db = new LocalDatabase())
            {
                try
                {
                    NavigationSession.Run(db);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(ex.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Compiled only when called, after the database is made.
    /// </summary>
    internal static class NavigationSession
    {
        public static void Run(LocalDatabase db)
        {
            var module = db.NewObject("UIModule", "UIModuleName", "Navigation", "UIModuleInvariantFriendlyName", "Navigation", "UIModuleTypeName", typeof(NavigationModule).FullName, "SortOrder", 1m);
            db.Context.SaveObject(module);
            var other = db.NewObject("UIModule", "UIModuleName", "Other", "UIModuleInvariantFriendlyName", "Other", "UIModuleTypeName", "Other", "SortOrder", 2m);
            db.Context.SaveObject(other);

            var editor = Open(db, other);
            editor.CreateSection();
            editor.Save();
            editor = Open(db, module);
            editor.CreateSection();
            editor.CreateSection();
            var first = editor.Tree.Sections[0];
            first.SectionObject.SetMember("NavigationSectionName", "Customers");
            editor.CreateCommand(first);
            editor.CreateCommand(first);
            Assert.Equal(string.Empty, editor.Error);
            editor.Save();

            editor = Open(db, module);
            Assert.Equal(2, editor.Tree.Sections.Count);
            var saved = editor.Tree.Sections.Single(s => (string)s.SectionObject.GetMember("NavigationSectionName") == "Customers");
            Assert.Equal(2, saved.Commands.Count);

            // A link without a name is refused; the section and its links are deleted on save.
            saved.Commands[0].CommandObject.SetMember("NavigationCommandName", null);
            Assert.NotEqual(string.Empty, editor.Error);
            editor.Delete(saved);
            editor.Save();

            editor = Open(db, module);
            Assert.Single(editor.Tree.Sections);
            Assert.Empty(editor.Tree.Sections[0].Commands);
            Assert.Empty(db.Context.Select("From N In NavigationCommand Select N"));
        }

        private static NavigationModuleConfiguration Open(LocalDatabase db, EntityObject module)
        {
            var editor = new NavigationModuleConfiguration { Parent = module, DataContextConnection = new DataContextConnection { Name = "Local", DataContext = db.Context } };
            editor.ReloadNavigationTree();
            return editor;
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// Test stand-in for WPF's UserControl, the base of a link's configuration view (see NavigationScenario.Run).
    /// </summary>
    public class UserControl
    {
    }
}
