/*
 * Turns a word ranking into the subset the control shows. Changing WordRankingData, DetailLevel or
 * SortOrder recomputes ActualWordRankingData from WordRankingData, so callers never set the
 * derived property. The highest-ranked words are kept, trimmed by detail level, and then reordered
 * by word or by ranking. As a SignalDetail, it shares the base's SignalType and selection event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Settings;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    [TemplatePart(Name = "PART_HistogramListBox", Type = typeof(ListBox))]
    public class Histogram : SignalDetail
    {
        public static readonly DependencyProperty WordRankingDataProperty;
        public static readonly DependencyProperty ActualWordRankingDataProperty;
        public static readonly DependencyProperty DetailLevelProperty;
        public static readonly DependencyProperty SortOrderProperty;
        private ListBox histogramListBox;

        static Histogram()
        {
            // Only the three inputs have change callbacks. ActualWordRankingData has none because
            // LoadActualData writes it and nothing watches it.
            WordRankingDataProperty = DependencyProperty.Register("WordRankingData", typeof(IEnumerable<RankedWord>), typeof(Histogram), new PropertyMetadata(null, OnWordRankingDataChanged));
            ActualWordRankingDataProperty = DependencyProperty.Register("ActualWordRankingData", typeof(IEnumerable<RankedWord>), typeof(Histogram), new PropertyMetadata(null));
            // The defaults Low and Value make a fresh control show the top five words by ranking.
            // Callbacks fire only on real changes, so assigning the defaults causes no reload.
            DetailLevelProperty = DependencyProperty.Register("DetailLevel", typeof(DetailLevel), typeof(Histogram), new PropertyMetadata(DetailLevel.Low, OnDetailLevelChanged));
            SortOrderProperty = DependencyProperty.Register("SortOrder", typeof(SortOrder), typeof(Histogram), new PropertyMetadata(SortOrder.Value, OnSortOrderChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Histogram), new FrameworkPropertyMetadata(typeof(Histogram)));
        }

        /// <summary>
        /// This is resolved from the composition catalog during construction, so the catalog must
        /// be ready before any Histogram is created.
        /// </summary>
        private SignalDetailsViewModel signalDetailsViewModel = CompositionCatalog.Current.GetExportedValue<SignalDetailsViewModel>();

        public Histogram()
        {
        }

        public IEnumerable<RankedWord> WordRankingData
        {
            get { return (IEnumerable<RankedWord>)GetValue(WordRankingDataProperty); }
            set { SetValue(WordRankingDataProperty, value); }
        }

        public IEnumerable<RankedWord> ActualWordRankingData
        {
            get { return (IEnumerable<RankedWord>)GetValue(ActualWordRankingDataProperty); }
            set { SetValue(ActualWordRankingDataProperty, value); }
        }

        public DetailLevel DetailLevel
        {
            get { return (DetailLevel)GetValue(DetailLevelProperty); }
            set { SetValue(DetailLevelProperty, value); }
        }

        public SortOrder SortOrder
        {
            get { return (SortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast yields null if the template has no ListBox under this name.
            histogramListBox = GetTemplateChild("PART_HistogramListBox") as ListBox;
        }

        private static void OnWordRankingDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Histogram)d).LoadActualData();
        }

        private static void OnDetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Histogram)d).LoadActualData();
        }

        private static void OnSortOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Histogram)d).LoadActualData();
        }

        private void LoadActualData()
        {
            if (WordRankingData != null)
            {
                IEnumerable<RankedWord> result = null;
                // Sorting by descending ranking before Take makes the trimmed subset the
                // highest-ranked words, whatever the final display order.
                result = WordRankingData.OrderByDescending(w => w.Ranking);
                // With 12 words, Low keeps the top 5, Medium keeps the top 10, and any other level
                // keeps all 12.
                if (DetailLevel == DetailLevel.Low)
                {
                    result = result.Take(5);

                }
                else if (DetailLevel == DetailLevel.Medium)
                {
                    result = result.Take(10);
                }

                // This only reorders the already trimmed set. Text sorts by word ascending, and
                // every other value sorts by ranking descending.
                if (SortOrder == SortOrder.Text)
                {
                    result = result.OrderBy(w => w.Word);

                }
                else
                {
                    result = result.OrderByDescending(w => w.Ranking);
                }

                // The query is deferred, so it runs each time a consumer enumerates it, against
                // the WordRankingData collection at that moment.
                ActualWordRankingData = result;
            }
            else
            {

                ActualWordRankingData = null;
            }
        }
    }
}
