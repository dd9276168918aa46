/*
 * Shows or collapses an element depending on whether the current user has the admin role on the
 * default data context connection. The bound value is only checked to be an IDataContext; the role
 * check ignores it. With no parameter admins see Visible and others Collapsed, a "True" parameter
 * reverses this, and any other value, null included, gives Visible.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using DaldaVia.Data;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Common.Converters
{
    public class DataContextIsAdminToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members
        static DataContextIsAdminToVisibilityConverter instance = new DataContextIsAdminToVisibilityConverter();
        public static DataContextIsAdminToVisibilityConverter Instance
        {
            get { return DataContextIsAdminToVisibilityConverter.instance; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool invert = false;
            if (parameter != null)
                bool.TryParse(parameter.ToString(), out invert);

            if (value is DaldaVia.Data.IDataContext)
            {
                bool isAdmin = DataContextConnections.Default.DataContext.UserHasAdminRole(null);
                if (invert == isAdmin)
                    return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }        
        #endregion
    }
}
