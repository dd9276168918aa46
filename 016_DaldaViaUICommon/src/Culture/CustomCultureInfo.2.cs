/*
 * Holds AM and PM designator strings as plain settable properties, with no logic of its own.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DaldaVia.Data;
using DaldaVia.Data.EntityState;
using DaldaVia.Data.TypeMapping;

namespace DaldaVia.UI.Common.Culture
{
    public class CustomCultureInfo
    {
        public string AMDesignator { get; set; }
        public string PMDesignator { get; set; }
    }
}
