/*
 * Attached properties that give grid columns in different Grids one shared width. An element with
 * IsSharedSizeScope set true is tracked by a weak reference and gets a Loaded handler. Each time
 * it loads, every Grid column below it that has a SharedSizeGroup value is widened to the largest
 * ActualWidth in its group. The property change callback registers and unregisters scopes and
 * prunes references whose elements have been collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class GridLayout
    {
        public static readonly DependencyProperty IsSharedSizeScopeProperty =
            DependencyProperty.RegisterAttached("IsSharedSizeScope", typeof(bool), typeof(GridLayout),
            new PropertyMetadata(new PropertyChangedCallback(OnIsSharedSizeScopeChanged)));

        public static readonly DependencyProperty SharedSizeGroupProperty =
            DependencyProperty.RegisterAttached("SharedSizeGroup", typeof(string), typeof(GridLayout), new PropertyMetadata(null));

        /// <summary>
        /// Weak references let a scope element be collected while it is still listed.
        /// CleanSharedSizeScopes removes the dead entries later.
        /// </summary>
        private static List<WeakReference> sharedSizeScopes = new List<WeakReference>();

        public static bool GetIsSharedSizeScope(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSharedSizeScopeProperty);
        }

        public static void SetIsSharedSizeScope(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSharedSizeScopeProperty, value);
        }

        public static string GetSharedSizeGroup(DependencyObject obj)
        {
            return (string)obj.GetValue(SharedSizeGroupProperty);
        }

        public static void SetSharedSizeGroup(DependencyObject obj, string value)
        {
            obj.SetValue(SharedSizeGroupProperty, value);
        }

        private static void OnIsSharedSizeScopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement frameworkElement = d as FrameworkElement;
            if (frameworkElement != null)
            {
                if ((bool)e.NewValue)
                {
                    // This check keeps an element from being listed twice or getting a second
                    // Loaded handler when the property is set true again.
                    if (!sharedSizeScopes.Any(wr => wr.Target == frameworkElement))
                    {
                        sharedSizeScopes.Add(new WeakReference(frameworkElement));
                        frameworkElement.Loaded += FrameworkElement_Loaded;
                    }
                }
                else
                {
                    // Only elements that were registered are unhooked. Setting false on an element
                    // that was never set true does nothing.
                    WeakReference scope = sharedSizeScopes.FirstOrDefault(w => w.Target == frameworkElement);

                    if (scope != null)
                    {
                        sharedSizeScopes.Remove(scope);
                        frameworkElement.Loaded -= FrameworkElement_Loaded;
                    }
                }
            }

            // Pruning runs on every change, even when the target is not a FrameworkElement.
            CleanSharedSizeScopes();
        }

        private static void FrameworkElement_Loaded(object sender, EventArgs e)
        {
            UpdateLayout((FrameworkElement)sender);
        }

        private static void CleanSharedSizeScopes()
        {
            // Replaces the list with a new list that holds only the live references.
            sharedSizeScopes = sharedSizeScopes.Where(s => s.IsAlive).ToList();
        }

        private static void UpdateLayout(FrameworkElement frameworkElement)
        {
            // Columns are grouped by SharedSizeGroup value across all Grids found below the scope.
            // Columns with no group are skipped.
            frameworkElement.ChildrenOfType<Grid>()
                            .SelectMany(g => g.ColumnDefinitions)
                            .Where(c => c.GetValue(GridLayout.SharedSizeGroupProperty) != null)
                            .GroupBy(c => c.GetValue(GridLayout.SharedSizeGroupProperty))
                            .ToList()
                            .ForEach(c =>
                            {
                                // Example: columns of 80 and 120 pixels in one group both become
                                // fixed 120-pixel columns. A maximum of zero, as when nothing has
                                // been measured yet, leaves the widths as they are.
                                var maxWidth = c.Max(col => col.ActualWidth);

                                if(maxWidth != 0)
                                c.ToList().ForEach(col =>
                                {
                                        col.Width = new GridLength(maxWidth, GridUnitType.Pixel);
                                });
                            });

        }
    }
    
}
