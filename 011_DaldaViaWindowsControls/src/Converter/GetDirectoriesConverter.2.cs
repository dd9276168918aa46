/*
 * A one-way binding converter that turns a directory tree item into tree items for its
 * subdirectories. It stores these as the item's Children, subscribes each new item's
 * PropertyChanged to the parent tree's handler, and returns the same list. If access is denied, it
 * returns null. ConvertBack is unsupported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace DaldaVia.Windows.Controls.Converter
{
    public class GetDirectoriesConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or one of any other type ends in the ArgumentException below.
            DirectoryInfoTreeItem directoryInfo = value as DirectoryInfoTreeItem;

            if (directoryInfo == null)
            {
                throw new ArgumentException(
                    "The provided value is null or not of type DirectoryInfo.",
                    "value");
            }

            try
            {
                // Each child gets the current item as parent and shares its ParentTree. ToList
                // materializes the items once, so the subscribed, stored and returned objects are
                // the same instances. A lazy query would build new items on every enumeration.
                var items = directoryInfo.DirectoryInfo.GetDirectories()
                    .Select(d => new DirectoryInfoTreeItem(directoryInfo, d, directoryInfo.ParentTree))
                    .ToList();

                foreach(DirectoryInfoTreeItem item in items)
                {
                    item.PropertyChanged += new PropertyChangedEventHandler(directoryInfo.ParentTree.DirectoryInfoTreeItem_PropertyChanged);
                }

                directoryInfo.Children = items;

                return items;
            }
            catch (UnauthorizedAccessException)
            {
                // just return null so we won't get an expander
                return null;
            }
            catch
            {
                // Any other exception is rethrown with its original stack trace.
                throw;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
