/*
 * Finds the first WPF validation error in an element tree by depth-first search, returning null if
 * there is none. An element's own first error wins; otherwise its visual children, then any
 * logical children not already gathered, are searched in order, skipping each child whose exact
 * runtime type is in the exclusion list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaVia.UI.Common
{
    public static class Validator
    {
        public static ValidationError Error(DependencyObject root)
        {
            return Error(root, new List<Type>());
        }

        public static ValidationError Error(DependencyObject root, List<Type> excludeItems)
        {
            if (Validation.GetHasError(root))
            {
                return Validation.GetErrors(root)[0];
            }

            // Errors are checked before this test, so a non-Visual root still reports its own
            // error but is never descended into.
            var visual = root as Visual;
            if (visual == null)
            {
                return null;
            }

            var visuals = new List<Visual>();
            var count = VisualTreeHelper.GetChildrenCount(root);
            for (var i = 0; i != count; ++i)
            {
                var child = VisualTreeHelper.GetChild(root, i) as Visual;
                if (child != null && !excludeItems.Contains(child.GetType()))
                {
                    visuals.Add(child);
                }
            }

            // Logical children already gathered from the visual tree are skipped, so no child of
            // this parent is searched twice.
            foreach (var item in LogicalTreeHelper.GetChildren(root))
            {
                var child = item as Visual;
                if ((child != null) && !excludeItems.Contains(child.GetType()) && !visuals.Contains(child))
                {
                    visuals.Add(child);
                }
            }

            foreach (var child in visuals)
            {
                var error = Error(child, excludeItems);
                if (error != null)
                {
                    return error;
                }
            }

            return null;
        }
    }
}
