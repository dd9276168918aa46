/*
 * Provides an attached "Expandable" property with string-typed accessors. Setting it true on a
 * TreeViewItem expands or collapses that item. The item expands when its RankingTree Value reaches
 * a threshold chosen by the application's DetailLevel setting, and the item is added to a static
 * list. The static constructor listens for DetailLevel changes and re-applies the rule to every
 * listed item. Setting the property back to false removes the item from the list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Settings;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public class TreeViewItemExpander : DependencyObject
    {
        #region Dependency property
        public static readonly DependencyProperty ExpandableProperty =
            DependencyProperty.RegisterAttached(
                "Expandable",
                typeof(bool),
                typeof(TreeViewItemExpander),
                new PropertyMetadata(OnExpandableChanged));

        /// <summary>
        /// Holds strong references to tracked items; an item leaves this list only when its
        /// Expandable value changes from true to false.
        /// </summary>
        private static List<TreeViewItem> treeViewItems = new List<TreeViewItem>();

        static TreeViewItemExpander()
        {
            // Runs once, on first use of the type, so one handler serves all items for the life of
            // the application.
            DaldaViaApplication.Current.ApplicationSettings.FileTreeDetailsSettings.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "DetailLevel")
                {
                    treeViewItems.ForEach(t =>
                    {
                        Update(t);
                    });
                }
            };
        }

        public static void SetExpandable(
            DependencyObject obj, string scrollGroup)
        {
            // bool.Parse accepts "true" or "false" in any letter case; any other string throws
            // FormatException.
            obj.SetValue(ExpandableProperty, bool.Parse(scrollGroup));
        }

        public static string GetExpandable(DependencyObject obj)
        {
            // Returns "True" or "False".
            return ((bool)obj.GetValue(ExpandableProperty)).ToString();
        }

        private static void OnExpandableChanged(DependencyObject d,
          DependencyPropertyChangedEventArgs e)
        {
            var treeViewItem = d as TreeViewItem;

            if (treeViewItem != null)
            {
                // Guarded by Contains so only a tracked item is removed.
                if ((bool)e.OldValue && treeViewItems.Contains(treeViewItem))
                {
                    treeViewItems.Remove(treeViewItem);
                }

                if ((bool)e.NewValue)
                {
                    // Applied once immediately, because the settings handler only fires on later
                    // DetailLevel changes.
                    Update(treeViewItem);
                    treeViewItems.Add(treeViewItem);
                }
            }
        }

        /// <summary>
        /// Thresholds are Low 0.75, Medium 0.5 and any other level 0.25; an item expands when its
        /// data Value is at least the threshold. For example, Value 0.6 expands at Medium but
        /// collapses at Low.
        /// </summary>
        private static void Update(TreeViewItem t)
        {
            var data = t.DataContext as RankingTree;
            double detailLevelValue = 0.75;

            var detailLevel = DaldaViaApplication.Current.ApplicationSettings.FileTreeDetailsSettings.DetailLevel;

            if (detailLevel == DetailLevel.Low)
            {
                detailLevelValue = 0.75;
            }
            else if (detailLevel == DetailLevel.Medium)
            {
                detailLevelValue = 0.5;
            }
            else
            {
                detailLevelValue = 0.25;
            }

            if (data.Value >= detailLevelValue)
            {
                t.IsExpanded = true;
            }
            else
            {
                t.IsExpanded = false;
            }
        }
        #endregion Dependency property
    }
}
