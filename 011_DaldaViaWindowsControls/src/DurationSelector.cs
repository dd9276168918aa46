/*
 * Edits a start and end DateTime and keeps a derived Duration value in step with them. Duration is
 * a DateTime whose date is the begin date and whose time of day is the span from begin to end,
 * which lets a time picker show the span. Changing begin or end recomputes Duration and
 * DateIsEqual, and DateIsEqual together with ShowBothDateFields decides HideEndDateDate. When
 * EditDuration is on, a Duration change flows back into BeginDateTime or EndDateTime, with the
 * updateDuration flag stopping the begin and end callbacks from overwriting Duration during that
 * write-back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    public class DurationSelector : Control
    {
        /// <summary>
        /// The DateTime.Now defaults are evaluated once when the type initializes, so every
        /// instance starts from that same moment unless it is set.
        /// </summary>
        public static readonly DependencyProperty BeginDateTimeProperty = DependencyProperty.Register(nameof(BeginDateTime), typeof(DateTime), typeof(DurationSelector), new PropertyMetadata(DateTime.Now, OnBeginDateTimeChanged));
        public static readonly DependencyProperty EndDateTimeProperty = DependencyProperty.Register(nameof(EndDateTime), typeof(DateTime), typeof(DurationSelector), new PropertyMetadata(DateTime.Now, OnEndDateTimeChanged));
        public static readonly DependencyProperty DateIsEqualProperty = DependencyProperty.Register(nameof(DateIsEqual), typeof(bool), typeof(DurationSelector), new PropertyMetadata(true, OnDateIsEqualChanged));
        public static readonly DependencyProperty ShowBothDateFieldsProperty = DependencyProperty.Register(nameof(ShowBothDateFields), typeof(bool), typeof(DurationSelector), new PropertyMetadata(false, OnShowBothDateFieldsChanged));
        public static readonly DependencyProperty ShowDurationProperty = DependencyProperty.Register(nameof(ShowDuration), typeof(bool), typeof(DurationSelector), new PropertyMetadata(true));
        public static readonly DependencyProperty HideEndDateDateProperty = DependencyProperty.Register(nameof(HideEndDateDate), typeof(bool), typeof(DurationSelector), new PropertyMetadata(true));
        public static readonly DependencyProperty EditDurationProperty = DependencyProperty.Register(nameof(EditDuration), typeof(bool), typeof(DurationSelector), new PropertyMetadata(false));
        /// <summary>
        /// Not a TimeSpan: date part equals BeginDateTime.Date and time of day holds the span, so
        /// begin 09:00 and end 17:30 on one day give Duration at 08:30 on that date.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register(nameof(Duration), typeof(DateTime), typeof(DurationSelector), new PropertyMetadata(DateTime.Today, OnDurationChanged));
        public static readonly DependencyProperty AdjustEndDateProperty = DependencyProperty.Register(nameof(AdjustEndDate), typeof(bool), typeof(DurationSelector), new PropertyMetadata(true));
        public static readonly DependencyProperty DataContextConnectionProperty = DependencyProperty.Register(nameof(DataContextConnection), typeof(DataContextConnection), typeof(DurationSelector), new PropertyMetadata(null));

        /// <summary>
        /// Cleared inside OnDurationChanged while it writes BeginDateTime or EndDateTime back,
        /// so those callbacks leave Duration alone meanwhile, and while those callbacks set
        /// Duration, so OnDurationChanged writes nothing back.
        /// </summary>
        private bool updateDuration = true;

        static DurationSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DurationSelector), new FrameworkPropertyMetadata(typeof(DurationSelector)));
        }

        public DateTime BeginDateTime
        {
            get { return (DateTime)GetValue(BeginDateTimeProperty); }
            set { SetValue(BeginDateTimeProperty, value); }
        }

        public DateTime EndDateTime
        {
            get { return (DateTime)GetValue(EndDateTimeProperty); }
            set { SetValue(EndDateTimeProperty, value); }
        }

        public bool DateIsEqual
        {
            get { return (bool)GetValue(DateIsEqualProperty); }
            set { SetValue(DateIsEqualProperty, value); }
        }

        public bool ShowBothDateFields
        {
            get { return (bool)GetValue(ShowBothDateFieldsProperty); }
            set { SetValue(ShowBothDateFieldsProperty, value); }
        }

        public bool ShowDuration
        {
            get { return (bool)GetValue(ShowDurationProperty); }
            set { SetValue(ShowDurationProperty, value); }
        }

        public bool HideEndDateDate
        {
            get { return (bool)GetValue(HideEndDateDateProperty); }
            set { SetValue(HideEndDateDateProperty, value); }
        }

        public bool EditDuration
        {
            get { return (bool)GetValue(EditDurationProperty); }
            set { SetValue(EditDurationProperty, value); }
        }

        public DateTime Duration
        {
            get { return (DateTime)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public bool AdjustEndDate
        {
            get { return (bool)GetValue(AdjustEndDateProperty); }
            set { SetValue(AdjustEndDateProperty, value); }
        }

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        /// <summary>
        /// Runs only when the value actually changes; it may move the end date, then refreshes
        /// DateIsEqual and Duration.
        /// </summary>
        private static void OnBeginDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;

            // Only a change of calendar date moves the end, and only once the control is loaded
            // and AdjustEndDate is set, so values applied before loading do not shift EndDateTime.
            if (((DateTime)e.OldValue).Date != ((DateTime)e.NewValue).Date && durationSelector.IsLoaded && durationSelector.AdjustEndDate)
            {
                // The end keeps its time and moves by the same whole number of days; moving the
                // begin date two days forward adds two days to EndDateTime, and a backward move
                // gives a negative count.
                double days = ((DateTime)e.NewValue).Date.Subtract(((DateTime)e.OldValue).Date).TotalDays;
                durationSelector.EndDateTime = durationSelector.EndDateTime.AddDays(days);
            }

            // Setting DateIsEqual triggers OnDateIsEqualChanged only when the value flips, which
            // then recomputes HideEndDateDate.
            durationSelector.DateIsEqual = durationSelector.BeginDateTime.Date == durationSelector.EndDateTime.Date;

            if (durationSelector.updateDuration)
            {
                // Begin date plus the begin-to-end span; a span past 24 hours carries into the
                // next day, so 26 hours shows as 02:00 on the following date.
                durationSelector.updateDuration = false;
                durationSelector.Duration = durationSelector.BeginDateTime.Date.Add(durationSelector.EndDateTime.Subtract(durationSelector.BeginDateTime));
                durationSelector.updateDuration = true;
            }
        }

        private static void OnEndDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;

            // End changes never move the begin; they only refresh the same-day flag and the
            // derived Duration.
            durationSelector.DateIsEqual = durationSelector.BeginDateTime.Date == durationSelector.EndDateTime.Date;

            if (durationSelector.updateDuration)
            {
                durationSelector.updateDuration = false;
                durationSelector.Duration = durationSelector.BeginDateTime.Date.Add(durationSelector.EndDateTime.Subtract(durationSelector.BeginDateTime));
                durationSelector.updateDuration = true;
            }
        }

        /// <summary>
        /// Both this callback and the next compute the same value, so HideEndDateDate tracks
        /// whichever of its two inputs changed last.
        /// </summary>
        private static void OnDateIsEqualChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;
            durationSelector.HideEndDateDate = durationSelector.DateIsEqual && !durationSelector.ShowBothDateFields;
        }

        private static void OnShowBothDateFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;
            durationSelector.HideEndDateDate = durationSelector.DateIsEqual && !durationSelector.ShowBothDateFields;
        }

        /// <summary>
        /// Without EditDuration a Duration change is only shown, never written back to the begin or
        /// end.
        /// </summary>
        private static void OnDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;
            if (durationSelector.EditDuration && durationSelector.updateDuration)
            {
                durationSelector.updateDuration = false;
                // A Duration whose date differs from the begin date is read as a day move:
                // BeginDateTime shifts by that many days with its time kept, and
                // OnBeginDateTimeChanged may move EndDateTime along.
                if (durationSelector.BeginDateTime.Date != durationSelector.Duration.Date)
                {
                    double days = durationSelector.Duration.Date.Subtract(durationSelector.BeginDateTime.Date).TotalDays;
                    durationSelector.BeginDateTime = durationSelector.BeginDateTime.AddDays(days);
                }
                else
                {
                    // Same date: the time of day is taken as the new span, so begin 09:00 and a
                    // Duration of 02:15 set the end to 11:15.
                    durationSelector.EndDateTime = durationSelector.BeginDateTime.Add(durationSelector.Duration.TimeOfDay);
                }
                // Restored after the write-back so later edits to begin or end recompute Duration
                // again.
                durationSelector.updateDuration = true;
            }
        }
    }
}
