/*
 * Shows a ranked subset of words as a tag cloud. Changing WordRankingData, DetailLevel or
 * SortOrder runs UpdateWordRanking. That method takes the Zoom highest-ranked words, rescales
 * their rankings and sorts them. It stores the result in ActualWordRankingData. Ctrl plus the
 * mouse wheel changes Zoom and recomputes the list. Selections in the templated list box are
 * forwarded word by word to OnSignalDetailSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common.Settings;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    [TemplatePart(Name = "PART_TagCloudListBox", Type = typeof(ListBox))]
    public class TagCloud : SignalDetail
    {
        /// <summary>
        /// Word Ranking dependency property
        /// </summary>
        public static readonly DependencyProperty WordRankingDataProperty =
            DependencyProperty.Register("WordRankingData", typeof(IEnumerable<RankedWord>), typeof(TagCloud), new PropertyMetadata(null, OnWordRankingDataChanged));

        /// <summary>
        /// Computed output that only UpdateWordRanking assigns; it holds the trimmed, rescaled and
        /// sorted words.
        /// </summary>
        public static readonly DependencyProperty ActualWordRankingDataProperty =
            DependencyProperty.Register("ActualWordRankingData", typeof(IEnumerable<RankedWord>), typeof(TagCloud), new PropertyMetadata(null));

        public static readonly DependencyProperty DetailLevelProperty =
            DependencyProperty.Register("DetailLevel", typeof(DetailLevel), typeof(TagCloud), new PropertyMetadata(DetailLevel.Low, OnDetailLevelChanged));

        public static readonly DependencyProperty SortOrderProperty =
            DependencyProperty.Register("SortOrder", typeof(SortOrder), typeof(TagCloud), new PropertyMetadata(SortOrder.Text, OnSortOrderChanged));

        /// <summary>
        /// Maximum number of words kept, 50 by default. It has no change callback, so code that
        /// sets it must call UpdateWordRanking itself.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty =
            DependencyProperty.Register("Zoom", typeof(int), typeof(TagCloud), new PropertyMetadata(50));

        private ListBox tagCloudListBox;

        static TagCloud()
        {
            // Makes the control look up its default style under the TagCloud type key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TagCloud), new FrameworkPropertyMetadata(typeof(TagCloud)));
        }

        public TagCloud()
        {
            this.MouseWheel += TagCloud_MouseWheel;
        }

        public IEnumerable<RankedWord> WordRankingData
        {
            get { return (IEnumerable<RankedWord>)GetValue(WordRankingDataProperty); }
            set { SetValue(WordRankingDataProperty, value); }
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

        public int Zoom
        {
            get { return (int)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        public IEnumerable<RankedWord> ActualWordRankingData
        {
            get { return (IEnumerable<RankedWord>)GetValue(ActualWordRankingDataProperty); }
            set { SetValue(ActualWordRankingDataProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The SelectionChanged subscription below turns list-box selections into signal-detail
            // selection events.
            tagCloudListBox = GetTemplateChild("PART_TagCloudListBox") as ListBox;

            tagCloudListBox.SelectionChanged += TagCloudListBox_SelectionChanged;
        }

        /// <summary>
        /// Change handler that recalculates the displayed word ranking.
        /// </summary>
        /// <param name="d">dependency object</param>
        /// <param name="e">dependency property event args</param>
        private static void OnWordRankingDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TagCloud tagCloud = (TagCloud)d;

            tagCloud.UpdateWordRanking();
        }

        private static void OnDetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TagCloud tagCloud = (TagCloud)d;
            // DetailLevel maps to a word count: Low gives 25, High gives 75, and any other value
            // gives 50. For example, switching to High sets Zoom to 75, and the call below then
            // rebuilds the list from the top 75 words.
            if (tagCloud.DetailLevel == DetailLevel.Low)
            {
                tagCloud.Zoom = 25;
            }
            else if (tagCloud.DetailLevel == DetailLevel.High)
            {
                tagCloud.Zoom = 75;
            }
            else
            {
                tagCloud.Zoom = 50;
            }

            // This call is needed because setting Zoom above does not recompute the list on its
            // own.
            tagCloud.UpdateWordRanking();
        }

        private static void OnSortOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TagCloud tagCloud = (TagCloud)d;

            tagCloud.UpdateWordRanking();
        }

        private void UpdateWordRanking()
        {
            // Count() walks the whole sequence. A null or empty input gives an empty result.
            if (WordRankingData != null && WordRankingData.Count() > 0)
            {
                // Deferred query. Take receives the current Zoom value here, but Min, Max and
                // Select each enumerate the source again.
                var rwListTemp = WordRankingData.OrderByDescending(wr => wr.Ranking).Take(Zoom);
                var desiredMin = 0.5;

                var min = rwListTemp.Min(wr => wr.Ranking);
                var max = rwListTemp.Max(wr => wr.Ranking);
                Func<double, double> corrector = v => v;

                // When rankings differ, they are mapped linearly so the lowest becomes 10 and the
                // highest 20. For example, with rankings 2, 4 and 6, scale is 0.5/4 = 0.125. That
                // gives 2 → (0+0.5)*20 = 10, 4 → (0.25+0.5)*20 = 15, and 6 → (0.5+0.5)*20 = 20. If
                // every ranking is equal, the identity corrector leaves the raw values unscaled.
                if (min != max)
                {
                    double scale = (1 - desiredMin) / (max - min);
                    corrector = v => ((v - min) * scale + desiredMin) * 20;
                }

                // Builds new RankedWord objects, so the source items keep their rankings. The
                // query stays deferred and runs again each time the result is enumerated.
                var rwList = rwListTemp.Select(wr => new RankedWord() { Word = wr.Word, Ranking = corrector(wr.Ranking), Time = wr.Time });

                // Text order sorts alphabetically by Word; any other order sorts by rescaled
                // ranking, highest first.
                if (SortOrder == SortOrder.Text)
                    ActualWordRankingData = rwList.OrderBy(wr => wr.Word);
                else
                    ActualWordRankingData = rwList.OrderByDescending(wr => wr.Ranking);
            }
            else
            {
                // An empty list rather than null, so consumers always receive a sequence.
                ActualWordRankingData = new List<RankedWord>();
            }
        }

        private void TagCloud_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Requires exactly Control; Ctrl+Shift or other combinations leave the wheel event to
            // its default handling.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                int actualWordRankingDataCount = ActualWordRankingData?.Count() ?? 0;
                int wordRankingDataCount = WordRankingData?.Count() ?? 0;

                // The step is 30% of the words currently shown, but at least 1. With 50 shown the
                // step is 15; with 2 shown, 0.6 truncates to 0 and is raised to 1.
                int step = Math.Max((int)(actualWordRankingDataCount * 0.3), 1);

                if (e.Delta < 0)
                {
                    Zoom -= step;
                }
                else if (e.Delta > 0)
                {
                    Zoom += step;
                }

                // Clamps Zoom to between 1 and the total word count. If there are no source words
                // and Zoom is still positive, Zoom becomes 0 and the update yields an empty list.
                if (Zoom <= 0)
                {
                    Zoom = 1;
                }
                else if (Zoom >= wordRankingDataCount)
                {
                    Zoom = wordRankingDataCount;
                }

                // Zoom has no change callback, so the list must be recomputed explicitly.
                UpdateWordRanking();

                // Marks the routed event handled, so ancestors such as a scroll viewer do not also
                // scroll.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each added or removed item is cast to RankedWord, and its Word is reported with Add or
        /// Remove mode.
        /// </summary>
        private void TagCloudListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.tagCloudListBox != null)
            {
                foreach (var item in e.AddedItems)
                {
                    OnSignalDetailSelected(((RankedWord)item).Word, SignalDetailsSelectionMode.Add);
                }

                foreach (var item in e.RemovedItems)
                {
                    OnSignalDetailSelected(((RankedWord)item).Word, SignalDetailsSelectionMode.Remove);
                }
            }
        }
    }
}
