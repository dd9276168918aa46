/*
 * Keeps a nullable DateTime in step with a separate date part and a time-of-day part, so a
 * template can edit Date and Time while consumers bind to DateTime. A change to any of the three
 * runs a static callback that recomputes the others. Each callback writes only when the result
 * would differ, and WPF calls a property's callback only on an actual change, so the mutual
 * updates stop after one round. AllowNullValue decides whether a null is accepted. Focus that
 * lands on the control itself is passed to a visible child control. Focus and validation errors
 * pick one of the three ValidationStates visual states.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// These are the states UpdateStates switches between, so a template can style an invalid value
    /// differently depending on whether the control has focus.
    /// </summary>
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    public class DateTimeSelector : Control
    {
        
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(DateTimeSelector),
            new PropertyMetadata(null, OnDateTimeChanged));

        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(DateTime?), typeof(DateTimeSelector),
            new PropertyMetadata(null, OnDateChanged));

        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register("Time", typeof(TimeSpan?), typeof(DateTimeSelector),
            new PropertyMetadata(null, OnTimeChanged));

        public static readonly DependencyProperty IsDurationProperty =
            DependencyProperty.Register("IsDuration", typeof(bool), typeof(DateTimeSelector),
            new PropertyMetadata(false));

        public static readonly DependencyProperty HideDateProperty =
            DependencyProperty.Register("HideDate", typeof(bool), typeof(DateTimeSelector),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ShowTimeProperty =
            DependencyProperty.Register("ShowTime", typeof(bool), typeof(DateTimeSelector),
            new PropertyMetadata(false));

        public static readonly DependencyProperty DateIsNullProperty =
            DependencyProperty.Register("DateIsNull", typeof(bool), typeof(DateTimeSelector),
            new PropertyMetadata(false));

        /// <summary>
        /// Defaults to true; when false, OnDateTimeChanged puts the previous DateTime back whenever
        /// null is assigned.
        /// </summary>
        public static readonly DependencyProperty AllowNullValueProperty =
            DependencyProperty.Register("AllowNullValue", typeof(bool), typeof(DateTimeSelector),
            new PropertyMetadata(true));

        public static readonly DependencyProperty DefaultDateProperty =
            DependencyProperty.Register("DefaultDate", typeof(Nullable<DateTime>), typeof(DateTimeSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty ListNameProperty =
            DependencyProperty.Register("ListName", typeof(String), typeof(DateTimeSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty ListDatePropertyProperty =
           DependencyProperty.Register("ListDateProperty", typeof(String), typeof(DateTimeSelector), new PropertyMetadata(null));
            
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register("Condition", typeof(String), typeof(DateTimeSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty DateSelectionModeProperty =
           DependencyProperty.Register("DateSelectionMode", typeof(DateSelectionMode), typeof(DateTimeSelector), new PropertyMetadata(DateSelectionMode.SingleDate));

        public static readonly DependencyProperty DataContextConnectionProperty =
            DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(DateTimeSelector), new PropertyMetadata(null));


        static DateTimeSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeSelector), new FrameworkPropertyMetadata(typeof(DateTimeSelector)));
        }

        public DateTimeSelector()
        {
            // Uses an event to make sure that the DateTimeSelector and not one of it's childelements has focus
            GotFocus += (sender, e) =>
            {
                // GotFocus bubbles, so focus given to a child arrives here with that child as
                // OriginalSource and is left alone; only focus on the control itself is forwarded.
                if (e.OriginalSource.GetType() == typeof(DateTimeSelector))
                {
                    // Hidden children are skipped; if none is visible, focus stays on the control.
                    var firstChild = this.ChildrenOfType<Control>().FirstOrDefault(c => c.Visibility == Visibility.Visible);
                    if (firstChild != null)
                    {
                        firstChild.Focus();
                    }
                }
            };
        }


        public DateTime? DateTime
        {
            get { return (DateTime?)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public TimeSpan? Time
        {
            get { return (TimeSpan?)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public bool IsDuration
        {
            get { return (bool)GetValue(IsDurationProperty); }
            set { SetValue(IsDurationProperty, value); }
        }

        public bool HideDate
        {
            get { return (bool)GetValue(HideDateProperty); }
            set { SetValue(HideDateProperty, value); }
        }

        public bool ShowTime
        {
            get { return (bool)GetValue(ShowTimeProperty); }
            set { SetValue(ShowTimeProperty, value); }
        }

        public bool DateIsNull
        {
            get { return (bool)GetValue(DateIsNullProperty); }
            private set { SetValue(DateIsNullProperty, value); }
        }

        public bool AllowNullValue
        {
            get { return (bool)GetValue(AllowNullValueProperty); }
            set { SetValue(AllowNullValueProperty, value); }
        }

        public DateTime? DefaultDate
        {
            get { return (DateTime?)GetValue(DefaultDateProperty); }
            set { SetValue(DefaultDateProperty, value); }
        }

        public string ListName
        {
            get { return (string)GetValue(ListNameProperty); }
            set { SetValue(ListNameProperty, value); }
        }

        public string ListDateProperty
        {
            get { return (string)GetValue(ListDatePropertyProperty); }
            set { SetValue(ListDatePropertyProperty, value); }
        }

        public string Condition
        {
            get { return (string)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        public DateSelectionMode DateSelectionMode
        {
            get { return (DateSelectionMode)GetValue(DateSelectionModeProperty); }
            set { SetValue(DateSelectionModeProperty, value); }
        }

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Sets the initial validation state as soon as the template is applied, before any
            // focus change.
            UpdateStates(true);

            GotFocus += (sender, e) => { isFocused = true; UpdateStates(true); };
            LostFocus += (sender, e) => { isFocused = false; UpdateStates(true); };

            // ShowTime has no change callback, so its value reaches the first DateSelector in the
            // template only here; without a DateSelector nothing is set.
            var dateSelector = this.ChildrenOfType<DateSelector>().FirstOrDefault();
            if (dateSelector != null)
            {
                dateSelector.AllowTime = this.ShowTime;
            }
        }


        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dtSelector = (DateTimeSelector)d;
            if (e.NewValue == null)
            {
                if (dtSelector.AllowNullValue)
                {
                    // Clearing Date writes null to DateTime, which already holds null, so no
                    // further callback runs; clearing Time ends the same way.
                    dtSelector.Date = null;
                    dtSelector.Time = null;
                }
                else
                {
                    // Restoring the old value re-enters this method with a non-null value, which
                    // rebuilds Date and Time from it; OldValue cannot be null here because the
                    // callback runs only on a real change.
                    dtSelector.DateTime = e.OldValue as DateTime?;
                }
            }
            else
            {
                // Time is set before Date. OnTimeChanged then finds DateTime already at this time
                // of day and writes nothing, and OnDateChanged merges the midnight date with the
                // new Time. For a value at 14:30, Time becomes 14:30, Date becomes that day at
                // 00:00, and the merge yields the same 14:30 value, so DateTime does not change
                // again.
                dtSelector.Time = ((DateTime)e.NewValue).TimeOfDay;
                dtSelector.Date = ((DateTime)e.NewValue).Date;
            }
        }

        private static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dtSelector = (DateTimeSelector)d;

            if (e.NewValue == null)
            {
                // With AllowNullValue false, OnDateTimeChanged rejects this null and restores the
                // previous combined value.
                dtSelector.DateTime = null;
            }
            else
            {
                DateTime newDate = (DateTime)e.NewValue;

                if (dtSelector.Time != null)
                {
                    // Only a date with no time part is merged with Time; a date that already has a
                    // time of day is used as given. With Time at 08:00, an incoming midnight value
                    // becomes that day at 08:00.
                    if (newDate.Date == newDate)
                        newDate = newDate.Date.Add(dtSelector.Time.Value);
                }

                // The test compares the incoming value, not the merged one. An assignment equal to
                // the current DateTime raises no callback either way.
                if (dtSelector.DateTime == null || (DateTime)e.NewValue != dtSelector.DateTime.Value)
                    dtSelector.DateTime = newDate;
            }
        }

        private static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dtSelector = (DateTimeSelector)d;

            if (e.NewValue == null)
            {    
                if (dtSelector.Date != null)
                {
                    // Dropping the time leaves DateTime at midnight of the current date.
                    dtSelector.DateTime = dtSelector.Date.Value;
                }
                else
                {
                    dtSelector.DateTime = null;
                }
            }
            else
            {
                // Without a date, a time is anchored to today: 09:15 becomes today at 09:15, and
                // OnDateTimeChanged then fills Date with today.
                DateTime newDate = System.DateTime.Today.Add((TimeSpan)e.NewValue);

                if (dtSelector.Date != null)
                {
                    newDate = dtSelector.Date.Value.Add((TimeSpan)e.NewValue);
                }

                // Writing only when DateTime is null or its time of day differs is what ends the
                // round trip that OnDateTimeChanged starts.
                if (dtSelector.DateTime == null || (TimeSpan)e.NewValue != dtSelector.DateTime.Value.TimeOfDay)
                    dtSelector.DateTime = newDate;
            }
        }
        


        /// <summary>
        /// Set by the focus handlers attached in OnApplyTemplate and read by UpdateStates.
        /// </summary>
        private bool isFocused;

        private void UpdateStates(bool useTransitions)
        {
            // A validation error outranks focus: without an error the state is Valid whether or
            // not the control is focused.
            if (!Validation.GetHasError(this))
                VisualStateManager.GoToState(this, "Valid", useTransitions);
            else if (isFocused == true)
                VisualStateManager.GoToState(this, "InvalidFocused", useTransitions);
            else
                VisualStateManager.GoToState(this, "InvalidUnfocused", useTransitions);
        }
    }
}
