/*
 * Maps a file name to an icon for binding: the extension is taken from the string and passed to
 * MimeTypeIcon.GetForExtension, and its return value becomes the converted value while the icon
 * path it outputs is discarded.
 */
namespace DaldaVia.Windows.Controls.Converter
{
  using System;
  using System.Globalization;
  using System.IO;
  using System.Windows;
  using System.Windows.Data;
  using Mime;

  /// <summary>
  /// Convert file extensions to icons. The value must be a string.
  /// </summary>
  public class ExtensionIconConverter : IValueConverter
  {
    #region public methods
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      string filename = value as string;
      string extension = string.Empty;
      if (filename != null)
      {
        extension = Path.GetExtension(filename);
      }
      else
      {
        // Null or non-string values use the fixed extension ".unknown_extension" instead of
        // throwing.
        extension = ".unknown_extension";
      }

      string iconPath = string.Empty;

      return MimeTypeIcon.GetForExtension(extension, false, out iconPath);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
