/*
 * Checks that sorting by the item itself brings together equal items that had another item between
 * them.
 */
using DaldaVia.UI.Common.Collections;
using Xunit;

namespace DaldaVia.Tests.UICommon
{
    public class SortableObservableCollectionTests
    {
        [Fact]
        public void EqualItemsWithAnotherBetweenThemAreSorted()
        {
            // The two 1s have the 3 between them. Sorting gives 1, 1, 2, 3.
            var items = new SortableObservableCollection<int>(new[] { 2, 1, 3, 1 });
            items.Sort(i => i);
            Assert.Equal(new[] { 1, 1, 2, 3 }, items);
        }
    }
}
