/*
 * Chooses a style for each localization grid item from its RowType. The two candidate styles are
 * supplied through properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    public class RowStyleSelector : StyleSelector
    {
        public Style CollectionMarkerStyle { get; set; }

        public Style LocalizedStringStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var rvm = item as RowViewModel;

            if (rvm != null)
            {
                // Collection markers, the five permission row kinds, list and form rows, and
                // validation rule rows all share CollectionMarkerStyle. Every other row type gets
                // LocalizedStringStyle.
                if (rvm.RowType == RowType.CollectionMarker
                    || rvm.RowType == RowType.ActionPermission
                    || rvm.RowType == RowType.EntityPermission
                    || rvm.RowType == RowType.EntityPropertyPermission
                    || rvm.RowType == RowType.EntityRelationPermission
                    || rvm.RowType == RowType.ListPermission
                    || rvm.RowType == RowType.FormPermission
                    || rvm.RowType == RowType.List
                    || rvm.RowType == RowType.Form 
                    || rvm.RowType == RowType.EntityValidationRule)
                {
                    return this.CollectionMarkerStyle;
                }

                return this.LocalizedStringStyle;
            }

            // Items that are not RowViewModel instances get whatever the base StyleSelector
            // returns.
            return base.SelectStyle(item, container);
        }
    }
}
