/*
 * Plain data holder for one report filter: header, name, untyped value and the type describing
 * that value.
 */
using System;

namespace DaldaVia.Windows.Controls.Reporting
{
    public class FilterValue
    {
        public FilterValue() { }

        public string Header { get; set; }
        public string Name { get; set; }
        public Object Value { get; set; }
        public Type DataType { get; set; }
    }
}
