/*
 * Groups Telerik grid rows of DynamicObject by the text of one member. The group key is the
 * formatted string, while groups are ordered by the raw value of their first item. So dates
 * grouped by formatted text still sort chronologically instead of alphabetically.
 */
using System;
using System.Linq;
using Telerik.Windows.Data;
using System.Linq.Expressions;
using DaldaVia.Data;
using System.ComponentModel;
using Telerik.Windows.Controls.GridView;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class NamedListGroupDescriptor : GroupDescriptor<DynamicObject, string, object>
    {
        public NamedListGroupDescriptor(string propertyPath, string formatPattern, string header, ListSortDirection? sortDirection, bool autoExpand)
        {
            this.PropertyPath = propertyPath;
            this.FormatPattern = formatPattern;

            // Example: with the pattern "yyyy-MM", two dates in the same month get the same key
            // and fall into one group.
            this.GroupingExpression = eo => ToStringOrEmpty(eo.GetMember(propertyPath), formatPattern);
            // An empty group sorts with a null key.
            this.GroupSortingExpression = group => group.Any() ? group.First().GetMember(propertyPath) : null;

            this.DisplayContent = header;
            this.SortDirection = sortDirection;
            this.AutoExpand = autoExpand;
        }

        public string PropertyPath { get; private set; }
        public string FormatPattern { get; private set; }
        public bool AutoExpand { get; private set; }

        /// <summary>
        /// A boxed DateTime or decimal matches the nullable type checks and is formatted with the
        /// pattern under the current culture. Any other type ignores the pattern. Null becomes an
        /// empty string, so rows with no value share one group.
        /// </summary>
        public static string ToStringOrEmpty(object v, string formatPattern)
        {
            if (v == null)
            {
                return string.Empty;
            }
            else if (v is DateTime?)
            {
                return ((DateTime?)v).Value.ToString(formatPattern);
            }
            else if (v is decimal?)
            {
                return ((decimal?)v).Value.ToString(formatPattern);
            }
            else
            {
                return v.ToString();
            }

        }
    }
}
