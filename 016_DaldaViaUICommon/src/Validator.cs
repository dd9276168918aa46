/*
 * Finds the first WPF validation error in an element tree, searching depth-first and returning as
 * soon as one is found.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Common
{
    public static class Validator
    {
        public static ValidationError Error(DependencyObject root)
        {
            return Error(root, new List<System.Type>());
        }

        /// <summary>
        /// Checks root itself first. It then collects root's visual children, followed by any
        /// logical children not already collected, skipping types in excludeItems by exact type
        /// match, not subclasses. It recurses into them in that order. A root that is not a Visual
        /// reports only its own errors and otherwise returns null. The first error of the first
        /// erroring element wins; null means none was found.
        /// </summary>
        public static ValidationError Error(DependencyObject root, List<System.Type> excludeItems)
        {
            if (Validation.GetHasError(root))
            {
                return Validation.GetErrors(root)[0];
            }

            var visuals = new List<System.Windows.Media.Visual>();

            if (root is System.Windows.Media.Visual)
            {
                var visual = root as System.Windows.Media.Visual;
                for (int i = 0, count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(visual); i != count; ++i)
                {
                    var child = System.Windows.Media.VisualTreeHelper.GetChild(visual, i) as System.Windows.Media.Visual;
                    if (child != null && !excludeItems.Contains(child.GetType()))
                    {
                        visuals.Add(child);
                    }
                }

                foreach (var item in LogicalTreeHelper.GetChildren(visual))
                {
                    var child = item as System.Windows.Media.Visual;
                    if (child != null && !excludeItems.Contains(child.GetType()) && !visuals.Contains(child))
                    {
                        visuals.Add(child);
                    }
                }
            }
            else
            {
                return null;
            }

            foreach (var visual in visuals)
            {
                var result = Error(visual, excludeItems);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
