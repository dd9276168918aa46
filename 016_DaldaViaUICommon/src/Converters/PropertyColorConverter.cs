using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace DaldaVia.UI.Common.Converters
{
   /// <summary>
   /// This converter converts colum names into brushes.
   /// </summary>
   public class PropertyColorConverter : IValueConverter
   {
      /// <summary>
      /// The cache is static, so one column name gets the same brush in every converter instance
      /// for the lifetime of the application.
      /// </summary>
      private static Dictionary<string, Brush> brushes = new Dictionary<string, Brush>();

      /// <summary>
      /// Converts a column name into a brush.
      /// </summary>
      /// <param name="value">The value produced by the binding source.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">The convertion parameter.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         string stringValue = value as string;
         if (stringValue == null)
         {
            stringValue = string.Empty;
         }

         if (!brushes.ContainsKey(stringValue))
         {
            // Colours are taken in turn by how many names are already cached: the first name gets
            // Color2, the 31st gets Color32, the 32nd gets Color1, and after that the sequence
            // repeats. A missing resource throws from FindResource.
            Brush brush = (Brush)System.Windows.Application.Current.FindResource("Color" + ((brushes.Count + 1) % 32 + 1).ToString());
            brushes.Add(stringValue, brush);
         }

         return brushes[stringValue];
      }

      /// <summary>
      /// Converts a value that is produced by the binding target back to the binding source.
      /// </summary>
      /// <param name="value">The value that is produced by the binding target.</param>
      /// <param name="targetType">The type to convert to.</param>
      /// <param name="parameter">The parameter is not used.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
