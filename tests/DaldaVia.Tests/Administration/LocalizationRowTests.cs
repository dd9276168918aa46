using System.Collections.ObjectModel;
using System.Linq;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
using Xunit;

namespace DaldaVia.Tests.Administration
{
    public class LocalizationRowTests
    {
        [Fact]
        public void UserTextOverridesTheApplicationTextUntilItEqualsItOrIsCleared()
        {
            var app = new StringLocalizer("Name");
            app["en"] = "Name";
            var user = new StringLocalizer("Name");
            var row = new RowViewModel("Name", RowType.Entity, app, user);
            row.ClearDirty();

            row.SetTextForCulture("en", "Title");
            Assert.Equal("Title", row.GetTextForCulture("en"));
            Assert.True(row.IsUserDefined("en"));
            Assert.True(row.Dirty);

            row.SetTextForCulture("en", "Name");
            Assert.False(row.IsUserDefined("en"));
            Assert.Equal("Name", row.GetTextForCulture("en"));

            var child = new RowViewModel("Properties", RowType.CollectionMarker, new StringLocalizer("P"), new StringLocalizer("P"));
            row.Items.Add(child);
            row.SetTextForCulture("de", "Titel");
            child.SetTextForCulture("de", "Eigenschaften");
            row.DeleteCultures();
            Assert.Null(row.GetTextForCulture("de"));
            Assert.Null(child.GetTextForCulture("de"));
            Assert.Equal("Name", row.GetTextForCulture("en"));
        }

        [Fact]
        public void RowsAreInsertedInKeyOrder()
        {
            var rows = new ObservableCollection<RowViewModel>();
            foreach (var key in new[] { "b", "d", "a", "c", "b" })
            {
                rows.AddSortedByKey(new RowViewModel(key, RowType.GenericKey, null, null));
            }

            Assert.Equal(new[] { "a", "b", "b", "c", "d" }, rows.Select(r => r.Key));
        }
    }
}
