/*
 * Walks the WPF visual tree in both directions. FindAncestor climbs parents from an element until
 * a type test matches, and ChildrenOfType collects matching descendants depth-first while skipping
 * excluded branches. SetDialogResult ends a dialog either by closing its Telerik RadWindow or by
 * hiding the docking pane that holds it.
 */
namespace DaldaVia.UI.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.Docking;

    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Accepts only the exact type or an implemented interface; subclasses do not match.
        /// </summary>
        public static DependencyObject FindAncestor(this DependencyObject rootObject, Type ancestorType)
        {
            return FindAncestor(rootObject, ancestorType, false);
        }

        /// <summary>
        /// The search starts at rootObject itself, so it is returned when it already matches;
        /// climbing past the top of the tree yields null.
        /// </summary>
        public static DependencyObject FindAncestor(this DependencyObject rootObject, Type ancestorType, bool includeSubclasses)
        {
            DependencyObject searchObject = rootObject;

            while (searchObject != null && searchObject.GetType() != ancestorType && !(includeSubclasses && searchObject.GetType().IsSubclassOf(ancestorType)))
            {
                // Interface matching applies even when includeSubclasses is false.
                if (ancestorType.IsInterface && searchObject.GetType().GetInterfaces().Contains(ancestorType))
                {
                    break;
                }

                searchObject = VisualTreeHelper.GetParent(searchObject);
            }

            return searchObject;
        }

        /// <summary>
        /// Results come in depth-first pre-order, and rootObject itself is never included. A null
        /// root gives an empty list, but excludeTypes must not be null.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this UIElement rootObject, IEnumerable<Type> excludeTypes) where T : UIElement
        {
            List<T> controls = new List<T>();

            if (rootObject != null)
            {
                ChildrenOfType(rootObject, ref controls, excludeTypes);
            }

            return controls;
        }

        private static IList<T> ChildrenOfType<T>(this UIElement element, ref List<T> list, IEnumerable<Type> excludeTypes) where T : UIElement
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject childObject = VisualTreeHelper.GetChild(element, i);
                // Exclusion compares exact runtime types and prunes the whole subtree, so buttons
                // inside an excluded panel type are never reached.
                if (!excludeTypes.Contains(childObject.GetType()))
                {
                    if (childObject is T)
                    {
                        list.Add((T)childObject);
                    }

                    UIElement childElement = childObject as UIElement;
                    // Because T derives from UIElement, children that are not UIElements are
                    // neither collected nor descended into.
                    if (childElement != null)
                    {
                        ChildrenOfType(childElement, ref list, excludeTypes);
                    }
                }
            }

            return list;
        }

        public static void SetDialogResult(this System.Windows.Controls.Control control, bool result)
        {
            RadWindow parentRadWindow = RadWindow.GetParentRadWindow(control);
            if (parentRadWindow != null)
            {
                parentRadWindow.DialogResult = result;
                parentRadWindow.Close();
            }
            else
            {
                // Outside a RadWindow, result is ignored: the enclosing pane is hidden only inside
                // a RadDocking, and otherwise nothing happens.
                var parentDocking = control.ParentOfType<RadDocking>();
                if (parentDocking != null)
                {
                    // Hides the pane holding this control.
                    var parentPane = control.ParentOfType<RadPane>();
                    if (parentPane != null)
                    {
                        parentPane.IsHidden = true;
                    }
                }
            }
        }
    }
}
