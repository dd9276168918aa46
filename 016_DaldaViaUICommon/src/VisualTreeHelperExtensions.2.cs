using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Threading;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Common
{
    public static class VisualTreeHelperExtensions
    {
        private static List<DependencyObject> hitTestResults = new List<DependencyObject>();
        private static object hitTestLock = new object();

        /// <summary>
        /// Find the first input control contained within the specified container.
        /// </summary>
        /// <typeparam name="T">The type of root container item.</typeparam>
        /// <param name="root">The root container item in which to search.</param>
        /// <returns>The first input control within the container.</returns>
        public static UIElement GetFirstInputControl<T>(this T root) where T : UIElement
        {
            // Children are walked depth-first in visual tree order, so "first" means first in that
            // order.
            var firstInput = GetChildren<UIElement>(root, null).FirstOrDefault(c => IsInputControl(c));
            // A TextBoxView is counted as an input in IsInputControl, but focus has to go to the
            // TextBox that owns it.
            if (firstInput != null && firstInput.GetType().Name == "TextBoxView")
            {
                firstInput = firstInput.ParentOfType<TextBox>();
            }

            return firstInput;
        }

        /// <summary>
        /// Gets the elements at a particular point, filtered by a specified type.
        /// </summary>
        /// <typeparam name="T">The type of item to filter.</typeparam>
        /// <param name="root">The root element to filter.</param>
        /// <param name="point">The point from which to run the hit test algorithm.</param>
        /// <returns></returns>
        public static IEnumerable<T> GetElementsAtPointOfType<T>(this UIElement root, Point point)
        {
            // The result list is static and shared, so the lock keeps concurrent hit tests from
            // mixing their results.
            lock (hitTestLock)
            {
                hitTestResults.Clear();
                VisualTreeHelper.HitTest(
                    root,
                    null,
                    new HitTestResultCallback(HitTestResult),
                    new PointHitTestParameters(point));

                // ToList copies the results while the lock is held; otherwise the caller would
                // enumerate a list the next call clears.
                return hitTestResults.Where(r => r is T).Cast<T>().ToList();
            }
        }

        /// <summary>
        /// A hit test result has been found
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static HitTestResultBehavior HitTestResult(HitTestResult result)
        {
            hitTestResults.Add(result.VisualHit);

            // Continue keeps gathering every visual under the point, not only the topmost one.
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// Retrieves the children based off the specified criteria.
        /// </summary>
        /// <typeparam name="T">The root element of the container in which to search.</typeparam>
        /// <param name="root">The root.</param>
        /// <param name="criteria">The criteria.</param>
        /// <returns></returns>
        public static IEnumerable<T> GetChildren<T>(T root, Predicate<T> criteria)
            where T : DependencyObject
        {
            return GetChildren<T>(root, criteria, 0);
        }

        public static bool IsInputControl(UIElement element)
        {
            return IsInputControl(element, false);
        }

        public static bool IsInputControl(UIElement element, bool ignoreDisabled)
        {
            return element != null &&
                (element.GetType().Name == "TextBoxView" ||
                (((element.IsEnabled || ignoreDisabled) && element is Control && ((Control)element).IsTabStop && element.Focusable &&
                !(element is TabControl) && !(element is TabItem) && !(element is ContentControl) && !(element is RadMenuItem))));
        }

        /// <summary>
        /// Sets focus to the specified control after a short delay.
        /// </summary>
        /// <param name="control">The control on which to set focus.</param>
        public static void SetFocusToControl(UIElement control)
        {
            // We need to set focus to the control AFTER ControlGrid layout has been completed, because
            // otherwise Telerik will put the RichTextBox in edit mode, and the user can not
            // navigate away from it using Tab / mouse. This combination of Task+Sleep+Dispatch has been
            // found through trial, observation and error. But it seems to work :)
            System.Threading.Tasks.Task.Factory.StartNew(
                () =>
                {
                    // Runs on a thread-pool thread, so the sleep does not block the UI thread; the
                    // focus call is sent back to the control's dispatcher.
                    System.Threading.Thread.Sleep(100);
                    control.Dispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            control.Focus();
                        }));
                });
        }

        /// <summary>
        /// Retrieves the children based off the specified criteria.
        /// </summary>
        /// <typeparam name="T">The root element of the container in which to search.</typeparam>
        /// <param name="root">The root.</param>
        /// <param name="criteria">The criteria.</param>
        /// <param name="level">The level.</param>
        /// <returns></returns>
        private static IEnumerable<T> GetChildren<T>(T root, Predicate<T> criteria, int level)
            where T : DependencyObject
        {
            if (root != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                {
                    var child = VisualTreeHelper.GetChild(root, i) as T;
                    // A child that fails the criteria, or is not of type T, is skipped together
                    // with everything below it.
                    if (child != null && (criteria == null || criteria(child)))
                    {
                        yield return child;

                        // Each element is returned before its descendants, giving a pre-order
                        // walk.
                        foreach (var item in GetChildren(child, criteria, level + 1))
                        {
                            yield return item;
                        }
                    }
                }
            }
        }
    }
}
