/*
 * Searches the WPF visual tree for focusable input controls and for elements under a point, and
 * moves keyboard focus after a delay. GetFirstInputControl walks the tree through GetChildren and
 * filters with IsInputControl. Hit testing collects into a shared static list guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Common
{
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Shared buffer filled by the HitTestResult callback; it is touched only while hitTestLock
        /// is held.
        /// </summary>
        private static List<DependencyObject> hitTestResults = new List<DependencyObject>();
        private static object hitTestLock = new object();

        /// <summary>
        /// Returns the first input control in depth-first, pre-order tree order, or null. An
        /// element whose type is named TextBoxView is swapped for its enclosing TextBox, so callers
        /// get the control that owns the text.
        /// </summary>
        public static UIElement GetFirstInputControl<T>(this T root) where T : UIElement
        {
            UIElement result = GetChildren((UIElement)root, null).FirstOrDefault(c => IsInputControl(c));

            if (result != null && result.GetType().Name == "TextBoxView")
            {
                result = result.ParentOfType<TextBox>();
            }
            
            return result;
        }

        public static IEnumerable<T> GetElementsAtPointOfType<T>(this UIElement root, Point point)
        {
            lock (hitTestLock)
            {
                hitTestResults.Clear();
                VisualTreeHelper.HitTest(root, null, HitTestResult, new PointHitTestParameters(point));
                // ToList copies the matches before the lock is released. A lazy query would read
                // the shared list after another call had cleared it.
                return hitTestResults.Where(r => r is T).Cast<T>().ToList();
            }
        }

        /// <summary>
        /// Yields descendants depth-first. A child that is not a T or fails criteria is skipped
        /// together with its whole subtree, so criteria prunes the walk rather than just filtering
        /// results.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this T root, Predicate<T> criteria) where T : DependencyObject
        {
            return GetChildren(root, criteria, 0);
        }

        private static IEnumerable<T> GetChildren<T>(T root, Predicate<T> criteria, int level) where T : DependencyObject
        {
            if(root != null) // Recursion Anchor
            {
                var count = VisualTreeHelper.GetChildrenCount(root);
	            for(int i = 0; i < count; i++)
	            {
		            var child = VisualTreeHelper.GetChild(root, i) as T;
                    if (child != null)
                    {
                        if (criteria == null || criteria(child))
                        {
                            yield return child;
                            foreach (var grandChild in GetChildren(child, criteria, level + 1))
                            {
                                yield return grandChild;
                            }
                        }
                    }
                }
            }
            
        }

        public static bool IsInputControl(this UIElement element)
        {
            return IsInputControl(element, false);
        }

        /// <summary>
        /// Accepts TextBoxView elements whether or not they are enabled. Any other element must be
        /// a tab-stop, focusable Control that is enabled (unless ignoreDisabled is set) and is not
        /// a TabControl, TabItem, ContentControl or RadMenuItem. Excluding ContentControl also
        /// excludes Button and CheckBox, which derive from it.
        /// </summary>
        public static bool IsInputControl(this UIElement element, bool ignoreDisabled)
        {
            return element != null && (element.GetType().Name == "TextBoxView" || (((element.IsEnabled || ignoreDisabled) && element is System.Windows.Controls.Control && ((System.Windows.Controls.Control)element).IsTabStop && element.Focusable && !(element is System.Windows.Controls.TabControl) && !(element is System.Windows.Controls.TabItem) && !(element is System.Windows.Controls.ContentControl) && !(element is Telerik.Windows.Controls.RadMenuItem))));
        }

        /// <summary>
        /// Returns at once. Focus runs later on the control's dispatcher thread, because a UI
        /// element can only be focused from its owning thread.
        /// </summary>
        public static void SetFocusToControl(this UIElement control)
        {
            Task.Factory.StartNew(() =>
            {
                // HACK: Delay necessary for xaml generated ui to be populated.
                Thread.Sleep(100);
                // HACK: Delay focusing to give UI control thread some time to complete layout changes that would otherwise
                // overwrite the current focus.
                control.Dispatcher.BeginInvoke(new Action(() =>
                {
                    control.Focus();
                }));
            });
        }

        

        private static HitTestResultBehavior HitTestResult(HitTestResult result)
        {
            hitTestResults.Add(result.VisualHit);
            // Continue keeps collecting every element under the point, not just the topmost one.
            return HitTestResultBehavior.Continue;
        }
    }
}
