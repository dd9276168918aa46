/*
 * Converts between an array of List items and one string for WPF binding, writing each item as its
 * ListName and Header joined by a comma, with items joined by semicolons. For example, the items
 * (Sales, Q1) and (Open, null) become "Sales,Q1;Open,", and ConvertBack turns that string back
 * into two new List items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DaldaVia.UI.Modules.ListDashboard.Converters
{
    public class ListArrayToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lists = value as List[];
            if (lists != null)
            {
                return string.Join(";", lists.Select(item => (item.ListName ?? string.Empty) + "," + (item.Header ?? string.Empty)));
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (!string.IsNullOrEmpty(text))
            {
                string[] entries = text.Split(';');
                var result = new List<List>();
                foreach (string entry in entries)
                {
                    var list = new List();
                    string[] fields = entry.Split(',');
                    list.ListName = fields[0];
                    // Text after a second comma in an entry is dropped, and an entry with no comma
                    // leaves Header unset.
                    if (fields.Length > 1)
                    {
                        list.Header = fields[1];
                    }

                    result.Add(list);
                }

                return result.ToArray();
            }

            return null;
        }
    }
}
