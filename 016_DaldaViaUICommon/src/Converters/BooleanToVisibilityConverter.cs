using System;
using System.Windows;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
   /// <summary>
   /// This converter converts boolean values to Visible or Collapsed (never Hidden!).
   /// </summary>
   public class BooleanToVisibilityConverter : IValueConverter
   {
      /// <summary>
      /// A single shared instance can be used from code so that callers need not create their own.
      /// </summary>
      private static BooleanToVisibilityConverter instance = new BooleanToVisibilityConverter();
      public static BooleanToVisibilityConverter Instance
      {
         get { return instance; }
      }

      /// <summary>
      /// Converts a bool into either Visible or Collapsed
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
         // The parameter sets which bool value hides the element; without a parameter, or with one
         // that cannot be parsed, false hides it.
         bool val = false;
         bool baseVal = false;
         if (parameter != null)
         {
            Boolean.TryParse(parameter.ToString(), out baseVal);
         }

         // value must not be null, because value.ToString() would throw. A value that is not a
         // bool always shows the element. Example: parameter "True" with value true gives
         // Collapsed.
         if (Boolean.TryParse(value.ToString(), out val) && baseVal == val)
         {
            return Visibility.Collapsed;
         }
         return Visibility.Visible;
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
