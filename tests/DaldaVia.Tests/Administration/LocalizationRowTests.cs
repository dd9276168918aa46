/*
 * Unit tests check that a row's user text hides the application text for a culture only while the
 * two differ, that DeleteCultures clears user texts down through child rows, and that
 * AddSortedByKey keeps rows in key order with duplicates side by side. Database tests save
 * translations through DefaultLocalizationManager into one shared installed model. They check that
 * edits and removals read back as saved, that a separate save of other keys leaves the editor's
 * texts alone, and that merging user over application texts gives the user's text.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Tests.Programmability;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
using Xunit;

namespace DaldaVia.Tests.Administration
{
    public class LocalizationRowTests
    {
        [Fact]
        public void UserTextOverridesTheApplicationTextUntilItEqualsItOrIsCleared()
        {
            // The application localizer holds "Name" for "en" and the user localizer starts empty,
            // so the row first shows the application text.
            var app = new StringLocalizer("Name");
            app["en"] = "Name";
            var user = new StringLocalizer("Name");
            var row = new RowViewModel("Name", RowType.Entity, app, user);
            // Construction may already mark the row dirty, so the flag is reset here; the Dirty
            // assertion below then reflects only the edit.
            row.ClearDirty();

            row.SetTextForCulture("en", "Title");
            Assert.Equal("Title", row.GetTextForCulture("en"));
            Assert.True(row.IsUserDefined("en"));
            Assert.True(row.Dirty);

            // Setting a text equal to the application text makes the row no longer user-defined
            // for that culture, yet it still reads "Name".
            row.SetTextForCulture("en", "Name");
            Assert.False(row.IsUserDefined("en"));
            Assert.Equal("Name", row.GetTextForCulture("en"));

            var child = new RowViewModel("Properties", RowType.CollectionMarker, new StringLocalizer("P"), new StringLocalizer("P"));
            row.Items.Add(child);
            row.SetTextForCulture("de", "Titel");
            child.SetTextForCulture("de", "Eigenschaften");
            // Called on the parent only, yet it also clears the child's "de" text. The "en" text
            // still reads "Name" because the application localizer holds it.
            row.DeleteCultures();
            Assert.Null(row.GetTextForCulture("de"));
            Assert.Null(child.GetTextForCulture("de"));
            Assert.Equal("Name", row.GetTextForCulture("en"));
        }

        [Fact]
        public void RowsAreInsertedInKeyOrder()
        {
            var rows = new ObservableCollection<RowViewModel>();
            // The key "b" appears twice, so the test also checks where an equal key is inserted.
            // The localizers are null because only the key is compared.
            foreach (var key in new[] { "b", "d", "a", "c", "b" })
            {
                rows.AddSortedByKey(new RowViewModel(key, RowType.GenericKey, null, null));
            }

            Assert.Equal(new[] { "a", "b", "b", "c", "d" }, rows.Select(r => r.Key));
        }
    }

    /// <summary>
    /// Translations saved through DefaultLocalizationManager on the standard model, as the localization editor and the
    /// object explorer's script export save and read them.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class LocalizationSaveTests : IClassFixture<StandardModelTests.InstalledDatabase>
    {
        private readonly DaldaVia.Data.DataContext context;

        public LocalizationSaveTests(StandardModelTests.InstalledDatabase database)
        {
            // Every test in the class writes to this one context from the shared fixture, so saved
            // texts from one test stay visible to the next.
            this.context = database.Context;
        }

        [Fact]
        public void AnEditedOrRemovedTranslationReadsBackAsSavedAndUntouchedTextsStay()
        {
            // The editor's user localizer as the localization grid loads it, and the row of a user entity's name.
            var user = new DefaultLocalizer();
            user.MergeFrom(DefaultLocalizationManager.GetUserLocalizations(this.context));
            // The user localizer passed to the row is the entity's FriendlyName inside the
            // editor's localizer, so edits on the row reach what SaveDirtyUserLocalizations saves.
            var row = new RowViewModel("USR_Machine", RowType.Entity, new StringLocalizer("FriendlyName"), user.Entities["USR_Machine"].FriendlyName);
            row.SetTextForCulture("de", "Maschine");
            row.SetTextForCulture("en", "Machine");
            DefaultLocalizationManager.SaveDirtyUserLocalizations(this.context, user);

            // Meanwhile an exported script's localization lines save a text the editor does not hold.
            var script = new DefaultLocalizer();
            script.GenericKeys["Machines"]["de"] = "Maschinen";
            // This localizer holds only the generic key, so the next save of the editor's
            // localizer must keep "Maschinen" even though the editor never loaded it.
            DefaultLocalizationManager.SaveDirtyUserLocalizations(this.context, script);

            row.SetTextForCulture("de", "Anlage");
            DefaultLocalizationManager.SaveDirtyUserLocalizations(this.context, user);
            var stored = DefaultLocalizationManager.GetUserLocalizations(this.context);
            Assert.Equal(new[] { "Anlage", "Machine", "Maschinen" }, new[] { stored.Entities["USR_Machine"].FriendlyName["de"], stored.Entities["USR_Machine"].FriendlyName["en"], stored.GenericKeys["Machines"]["de"] });

            // After the saved removal, FriendlyName has no cultures left, while the generic key
            // from the other save remains.
            row.DeleteCultures();
            DefaultLocalizationManager.SaveDirtyUserLocalizations(this.context, user);
            stored = DefaultLocalizationManager.GetUserLocalizations(this.context);
            Assert.Empty(stored.Entities["USR_Machine"].FriendlyName.Cultures);
            Assert.Equal("Maschinen", stored.GenericKeys["Machines"]["de"]);
        }

        [Fact]
        public void TheScriptExportShowsTheUsersTranslationOverTheApplications()
        {
            var application = new DefaultLocalizer();
            application.Entities["APP_Customer"].FriendlyName["de"] = "Kunde";
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(this.context, application);
            var user = new DefaultLocalizer();
            user.Entities["APP_Customer"].FriendlyName["de"] = "Auftraggeber";
            DefaultLocalizationManager.SaveDirtyUserLocalizations(this.context, user);

            // As the object explorer merges them before it writes the localization lines.
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(this.context);
            // Both texts are stored for "de"; merging the user localizations onto the application
            // ones makes the user's text win.
            localizer.MergeFrom(DefaultLocalizationManager.GetUserLocalizations(this.context));
            Assert.Equal("Auftraggeber", localizer.Entities["APP_Customer"].FriendlyName["de"]);
        }
    }
}
