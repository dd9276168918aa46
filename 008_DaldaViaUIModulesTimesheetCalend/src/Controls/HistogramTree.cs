/*
 * Shows a RankingTree in a tree view. When the user selects a node, it raises SignalDetailSelected
 * with that node's key in New selection mode. Unlike Histogram, it turns off sort-order changes
 * and filters nothing. RankingTree and DetailLevel are plain properties without change callbacks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common.Settings;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{

    [TemplatePart(Name = "PART_HistogramTreeView", Type = typeof(TreeView))]
    public class HistogramTree : SignalDetail
    {
        public static readonly DependencyProperty RankingTreeProperty;
        public static readonly DependencyProperty DetailLevelProperty;
        private TreeView histogramTreeView;

        static HistogramTree()
        {
            RankingTreeProperty = DependencyProperty.Register("RankingTree", typeof(RankingTree), typeof(HistogramTree), new PropertyMetadata(null));
            DetailLevelProperty = DependencyProperty.Register("DetailLevel", typeof(DetailLevel), typeof(HistogramTree), new PropertyMetadata(DetailLevel.Low));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HistogramTree), new FrameworkPropertyMetadata(typeof(HistogramTree)));
        }

        public HistogramTree()
        {
            // This overrides the base default of true for this control.
            SortOrderChangeable = false;
        }

        public RankingTree RankingTree
        {
            get { return (RankingTree)GetValue(RankingTreeProperty); }
            set { SetValue(RankingTreeProperty, value); }
        }

        public DetailLevel DetailLevel
        {
            get { return (DetailLevel)GetValue(DetailLevelProperty); }
            set { SetValue(DetailLevelProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a TreeView named PART_HistogramTreeView. Otherwise the as
            // cast yields null and attaching the handler throws. Each time the template is
            // applied, another subscription is added.
            histogramTreeView = GetTemplateChild("PART_HistogramTreeView") as TreeView;
            histogramTreeView.SelectedItemChanged += HistogramTreeView_SelectedItemChanged;
        }

        private void HistogramTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared selection, or a selected item that is not a RankingTree node, raises
            // nothing.
            if (histogramTreeView != null && histogramTreeView.SelectedItem != null)
            {
                RankingTree selectedTree = histogramTreeView.SelectedItem as RankingTree;
                if (selectedTree != null)
                {
                    OnSignalDetailSelected(selectedTree.Key, SignalDetailsSelectionMode.New);
                }
            };
        }

        /// <summary>
        /// Walks the visual tree depth-first from rootObject and clears IsSelected on every
        /// TreeViewItem it finds. It recurses into every child, including the items themselves, so
        /// nested nodes are reached too.
        /// </summary>
        private void UnselectAll(DependencyObject rootObject)
        {
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(rootObject); ++index)
            {
                DependencyObject child = VisualTreeHelper.GetChild(rootObject, index);
                if (child is TreeViewItem)
                {
                    (child as TreeViewItem).IsSelected = false;
                }
                UnselectAll(child);
            }
        }
    }
}
