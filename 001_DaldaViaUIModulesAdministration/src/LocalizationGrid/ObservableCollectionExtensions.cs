/*
 * Helpers for filling observable collections: a sorted insert of grid rows by key and an
 * item-by-item range add.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    public static class ObservableCollectionExtensions
    {
        //This method is not exact, but it will find an appropriate place for the item.
        public static void AddSortedByKey(this ObservableCollection<RowViewModel> target, RowViewModel rvm)
        {
            // This is a binary search for the first slot whose key is not less than the new key.
            // For keys A, C, E and new key D: middle 1 (C) moves begin to 2, then middle 2 (E)
            // moves end to 2, so D is inserted at index 2.
            var begin = 0;
            var end = target.Count;
            while (begin != end)
            {
                var middle = (end + begin) / 2;

                var compareResult = target[middle].Key.CompareTo(rvm.Key);
                if (compareResult < 0)
                {
                    begin = middle + 1;
                }
                else
                {
                    end = middle;
                }
            }

            target.Insert(begin, rvm);
        }

        public static void AddRange<T>(this ObservableCollection<T> target, IEnumerable<T> items)
        {
            // Each item goes through Add, so one change notification is raised per item.
            foreach (var item in items)
            {
                target.Add(item);
            }
        }
    }
}
