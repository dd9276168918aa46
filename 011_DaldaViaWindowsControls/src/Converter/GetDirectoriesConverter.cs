/*
 * Produces the child folders of a directory tree node when a binding asks for them. Each
 * subdirectory becomes a new DirectoryInfoTreeItem that has the node as its parent and shares the
 * node's ParentTree. The tree's DirectoryInfoTreeItem_PropertyChanged handler is hooked to every
 * child, and the list is both stored in the node's Children and returned to the binding.
 */
namespace DaldaVia.Windows.Controls.Converter
{
  using System;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;
  using System.IO;

  /// <summary>
  /// Loads the child directories of the value. 
  /// </summary>
  public class GetDirectoriesConverter : IValueConverter
  {
    #region public methods
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      DirectoryInfoTreeItem directoryInfo = value as DirectoryInfoTreeItem;
      if (directoryInfo == null)
      {
        // Anything other than a DirectoryInfoTreeItem, null included, is rejected rather than
        // turned into an empty list.
        throw new ArgumentException("The provided value is null or not of type DirectoryInfo.", "value");
      }

      try
      {
        var children = directoryInfo.DirectoryInfo.GetDirectories().Select(d => new DirectoryInfoTreeItem(directoryInfo, d, directoryInfo.ParentTree)).ToList();

        foreach (DirectoryInfoTreeItem d in children)
        {
          d.PropertyChanged += new PropertyChangedEventHandler(directoryInfo.ParentTree.DirectoryInfoTreeItem_PropertyChanged);
        }

        // Every conversion builds fresh child items, so Children is replaced, not merged, each
        // time.
        directoryInfo.Children = children;
        return children;
      }
      catch (UnauthorizedAccessException)
      {
        // We are lacking permission to move in
        return null;
      }
      catch
      {
        throw;
      }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
