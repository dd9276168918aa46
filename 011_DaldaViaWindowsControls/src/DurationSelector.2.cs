/*
 * Edits a time span as two linked DateTime values plus a Duration whose date part is the begin day
 * and whose time of day is the elapsed time. Changing BeginDateTime or EndDateTime recomputes
 * DateIsEqual and Duration. Changing DateIsEqual or ShowBothDateFields recomputes HideEndDateDate.
 * When EditDuration is on, changing Duration moves BeginDateTime or EndDateTime. The private
 * updateDuration flag is cleared around these cross-writes so that the handler being re-entered
 * does not write back, which keeps the values from chasing each other.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    public class DurationSelector : System.Windows.Controls.Control
    {
        #region Properties

        /// <summary>
        /// The DateTime.Now default here and on EndDateTime is evaluated once, when the type is
        /// initialised, so every instance that is never assigned starts at that same moment.
        /// </summary>
        public static readonly DependencyProperty BeginDateTimeProperty =
            DependencyProperty.Register(
            "BeginDateTime",
            typeof(DateTime),
            typeof(DurationSelector),
            new PropertyMetadata(
                DateTime.Now,
                new PropertyChangedCallback(OnBeginDateTimeChanged)));

        public DateTime BeginDateTime
        {
            get { return (DateTime)GetValue(BeginDateTimeProperty); }
            set { SetValue(BeginDateTimeProperty, value); }
        }

        public static readonly DependencyProperty EndDateTimeProperty =
            DependencyProperty.Register(
            "EndDateTime",
            typeof(DateTime),
            typeof(DurationSelector),
            new PropertyMetadata(
                DateTime.Now,
                new PropertyChangedCallback(OnEndDateTimeChanged)));

        public DateTime EndDateTime
        {
            get { return (DateTime)GetValue(EndDateTimeProperty); }
            set { SetValue(EndDateTimeProperty, value); }
        }

        public static readonly DependencyProperty DateIsEqualProperty =
            DependencyProperty.Register(
            "DateIsEqual",
            typeof(bool),
            typeof(DurationSelector),
            new PropertyMetadata(
                true,
                new PropertyChangedCallback(OnDateIsEqualChanged)));

        public bool DateIsEqual
        {
            get { return (bool)GetValue(DateIsEqualProperty); }
            set { SetValue(DateIsEqualProperty, value); }
        }

        public static readonly DependencyProperty ShowBothDateFieldsProperty =
            DependencyProperty.Register(
            "ShowBothDateFields",
            typeof(bool),
            typeof(DurationSelector),
            new PropertyMetadata(
                false,
                new PropertyChangedCallback(OnShowBothDateFieldsChanged)));

        public bool ShowBothDateFields
        {
            get { return (bool)GetValue(ShowBothDateFieldsProperty); }
            set { SetValue(ShowBothDateFieldsProperty, value); }
        }

        public static readonly DependencyProperty ShowDurationProperty =
            DependencyProperty.Register(
            "ShowDuration",
            typeof(bool),
            typeof(DurationSelector),
            new PropertyMetadata(true));

        public bool ShowDuration
        {
            get { return (bool)GetValue(ShowDurationProperty); }
            set { SetValue(ShowDurationProperty, value); }
        }

        public static readonly DependencyProperty HideEndDateDateProperty =
            DependencyProperty.Register(
            "HideEndDateDate",
            typeof(bool),
            typeof(DurationSelector),
            new PropertyMetadata(
                true));

        public bool HideEndDateDate
        {
            get { return (bool)GetValue(HideEndDateDateProperty); }
            set { SetValue(HideEndDateDateProperty, value); }
        }

        public static readonly DependencyProperty EditDurationProperty =
            DependencyProperty.Register(
            "EditDuration",
            typeof(bool),
            typeof(DurationSelector),
            new PropertyMetadata(
                false));

        public bool EditDuration
        {
            get { return (bool)GetValue(EditDurationProperty); }
            set { SetValue(EditDurationProperty, value); }
        }

        /// <summary>
        /// Holds BeginDateTime.Date plus (EndDateTime - BeginDateTime). Begin 09:00 and end 11:30
        /// on the same day give that day at 02:30. An end 25 hours after the begin gives the next
        /// day at 01:00, and an end one hour before a 09:00 begin gives the previous day at 23:00.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(
            "Duration",
            typeof(DateTime),
            typeof(DurationSelector),
            new PropertyMetadata(
                DateTime.Today,
                new PropertyChangedCallback(OnDurationChanged)));

        public DateTime Duration
        {
            get { return (DateTime)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public static readonly DependencyProperty AdjustEndDateProperty =
            DependencyProperty.Register(
            "AdjustEndDate",
            typeof(bool),
            typeof(DurationSelector),
            new PropertyMetadata(
                true));

        public bool AdjustEndDate
        {
            get { return (bool)GetValue(AdjustEndDateProperty); }
            set { SetValue(AdjustEndDateProperty, value); }
        }

        public static readonly DependencyProperty DataContextConnectionProperty =
            DependencyProperty.Register(
            "DataContextConnection",
            typeof(DataContextConnection),
            typeof(DurationSelector),
            new PropertyMetadata(
                null));

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        #endregion Properties

        #region Construction

        static DurationSelector()
        {
            // Override the metadata of the DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DurationSelector), new FrameworkPropertyMetadata(typeof(DurationSelector)));
        }

        public DurationSelector()
        {
        }

        #endregion Construction

        #region Events

        private static void OnBeginDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;

            // Only a change of calendar day is carried over to the end; moving the time within the
            // same day leaves EndDateTime alone.
            if (((DateTime)e.OldValue).Date != ((DateTime)e.NewValue).Date)
            {
                // Before the control is loaded, begin and end values are taken as given rather
                // than shifted against each other.
                if (durationSelector.IsLoaded)
                {
                    if (durationSelector.AdjustEndDate)
                    {
                        // Both operands are midnights, so this is a whole number of days. Moving
                        // the begin from day D to D+2 gives 2, and the end is pushed two days
                        // later, which keeps the span. Writing EndDateTime runs its own handler,
                        // which recomputes Duration against the new begin.
                        double days = ((DateTime)e.NewValue).Date.Subtract(((DateTime)e.OldValue).Date).TotalDays;

                        durationSelector.EndDateTime = durationSelector.EndDateTime.AddDays(days);
                    }
                }
            }

            // Computed after the end has been shifted, so it compares the final pair.
            durationSelector.DateIsEqual = durationSelector.BeginDateTime.Date == durationSelector.EndDateTime.Date;

            // Skipped while OnDurationChanged is writing BeginDateTime, so the duration just
            // entered is not overwritten.
            if (durationSelector.updateDuration)
            {
                durationSelector.updateDuration = false;
                durationSelector.Duration = durationSelector.BeginDateTime.Date.Add(durationSelector.EndDateTime.Subtract(durationSelector.BeginDateTime));
                durationSelector.updateDuration = true;
            }
        }

        private static void OnEndDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;
            // The same recomputation as in OnBeginDateTimeChanged, except that an end change never
            // moves the begin.
            durationSelector.DateIsEqual = durationSelector.BeginDateTime.Date == durationSelector.EndDateTime.Date;

            if (durationSelector.updateDuration)
            {
                durationSelector.updateDuration = false;
                durationSelector.Duration = durationSelector.BeginDateTime.Date.Add(durationSelector.EndDateTime.Subtract(durationSelector.BeginDateTime));
                durationSelector.updateDuration = true;
            }
        }

        private static void OnDateIsEqualChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;

            // The end's date part is hidden only when both values fall on one day and showing both
            // fields is off. For example, DateIsEqual true with ShowBothDateFields false gives
            // true, which matches the registered defaults.
            durationSelector.HideEndDateDate = durationSelector.DateIsEqual && !durationSelector.ShowBothDateFields;
        }

        private static void OnShowBothDateFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;

            durationSelector.HideEndDateDate = durationSelector.DateIsEqual && !durationSelector.ShowBothDateFields;
        }

        private static void OnDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DurationSelector durationSelector = (DurationSelector)d;
            
            // Acts only when duration editing is enabled and the change did not come from the
            // begin or end handlers, which clear updateDuration before they write Duration.
            if (durationSelector.EditDuration && durationSelector.updateDuration)
            {
                durationSelector.updateDuration = false;
                // A Duration on a different day from the begin is read as a move of the whole
                // span. The begin shifts by that many days and keeps its time of day.
                // OnBeginDateTimeChanged then moves the end by the same number of days if the
                // control is loaded and AdjustEndDate is set. The time of day in Duration is not
                // applied in this branch.
                if (durationSelector.BeginDateTime.Date != durationSelector.Duration.Date)
                {
                    double days = durationSelector.Duration.Date.Subtract(durationSelector.BeginDateTime.Date).TotalDays;
                    durationSelector.BeginDateTime = durationSelector.BeginDateTime.AddDays(days);
                }
                else
                {
                    // On the same day, the end becomes begin plus Duration's time of day. For
                    // example, begin 09:00 with Duration 02:30 gives an end of 11:30 on the begin
                    // day.
                    durationSelector.EndDateTime = durationSelector.BeginDateTime.Add(durationSelector.Duration.TimeOfDay);
                }
                durationSelector.updateDuration = true;
            }
        }

        /// <summary>
        /// True outside the handlers. It is set false for the length of a cross-write and then
        /// restored. It is per instance, so separate controls never block each other.
        /// </summary>
        private bool updateDuration = true;

        #endregion Events
    }
}
