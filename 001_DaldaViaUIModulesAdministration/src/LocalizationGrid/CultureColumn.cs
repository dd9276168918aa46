using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    /// <summary>
    /// Grid column of one culture: each row shows and edits that culture's text of the row.
    /// </summary>
    public class CultureColumn : GridViewDataColumn
    {
        public CultureColumn(string culture, string friendlyName)
        {
            this.Culture = culture;
            this.Header = friendlyName;
            this.SortMemberPath = "Key";

            var textBox = new FrameworkElementFactory(typeof(TextBox));
            textBox.SetBinding(FrameworkElement.DataContextProperty, new Binding { Converter = new RowToCellConverter(), ConverterParameter = culture });
            textBox.SetBinding(TextBox.TextProperty, new Binding("Text"));
            this.CellTemplate = new DataTemplate { VisualTree = textBox };
        }

        public string Culture { get; private set; }

        /// <summary>
        /// Hands the cell of the row (the bound item) for the culture given as parameter.
        /// </summary>
        private class RowToCellConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var row = value as RowViewModel;
                return row == null ? null : row.GetViewModelForCulture((string)parameter);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
