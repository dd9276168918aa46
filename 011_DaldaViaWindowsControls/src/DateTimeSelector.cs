/*
 * Edits one nullable date-and-time value through three linked dependency properties: DateTime
 * holds the combined value, while Date and Time hold its day and time-of-day parts. Each of the
 * three change callbacks rewrites the others, so setting any one of them ripples through the rest.
 * The ripple ends because each callback compares against the current value, and because WPF skips
 * callbacks when a value does not change. Focus handlers track whether focus is inside the
 * control. Together with the WPF validation error flag, that choice picks the Valid,
 * InvalidFocused or InvalidUnfocused visual state. The remaining properties carry settings with no
 * logic in this class.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents the time and date control. 
    /// </summary>
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    public class DateTimeSelector : Control
    {
        /// <summary>
        /// Identifies the DateTime dependency property.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.Register(
            "DateTime",
            typeof(DateTime?),
            typeof(DateTimeSelector),
            new PropertyMetadata(null, new PropertyChangedCallback(OnDateTimeChanged)));

        /// <summary>
        /// Identifies the Date dependency property.
        /// </summary>
        public static readonly DependencyProperty DateProperty = DependencyProperty.Register(
            "Date",
            typeof(DateTime?),
            typeof(DateTimeSelector),
            new PropertyMetadata(null, new PropertyChangedCallback(OnDateChanged)));

        /// <summary>
        /// Identifies the Time dependency property.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time",
            typeof(TimeSpan?),
            typeof(DateTimeSelector),
            new PropertyMetadata(null, new PropertyChangedCallback(OnTimeChanged)));

        /// <summary>
        /// Identifies the IsDuration dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDurationProperty = DependencyProperty.Register(
            "IsDuration",
            typeof(bool),
            typeof(DateTimeSelector),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the HideDate dependency property.
        /// </summary>
        public static readonly DependencyProperty HideDateProperty = DependencyProperty.Register(
            "HideDate",
            typeof(bool),
            typeof(DateTimeSelector),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the ShowTime dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTimeProperty = DependencyProperty.Register(
            "ShowTime",
            typeof(bool),
            typeof(DateTimeSelector),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the DateIsNull dependency property.
        /// </summary>
        public static readonly DependencyProperty DateIsNullProperty = DependencyProperty.Register(
            "DateIsNull",
            typeof(bool),
            typeof(DateTimeSelector),
            new PropertyMetadata(false));
        
        /// <summary>
        /// Identifies the AllowNullValue dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowNullValueProperty = DependencyProperty.Register(
            "AllowNullValue",
            typeof(bool),
            typeof(DateTimeSelector),
            new PropertyMetadata(true));

        /// <summary>
        /// Identifies the DefaultDate dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultDateProperty = DependencyProperty.Register(
            "DefaultDate",
            typeof(DateTime?),
            typeof(DateTimeSelector),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ListName dependency property.
        /// </summary>
        public static readonly DependencyProperty ListNameProperty = DependencyProperty.Register(
            "ListName",
            typeof(string),
            typeof(DateTimeSelector),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ListDateProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ListDatePropertyProperty = DependencyProperty.Register(
            "ListDateProperty",
            typeof(string),
            typeof(DateTimeSelector),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ConditionProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register(
            "Condition",
            typeof(string),
            typeof(DateTimeSelector),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the DateSelectionModeProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty DateSelectionModeProperty = DependencyProperty.Register(
            "DateSelectionMode",
            typeof(DateSelectionMode),
            typeof(DateTimeSelector),
            new PropertyMetadata(DaldaVia.Data.DataModel.View.DateSelectionMode.Date));

        /// <summary>
        /// Identifies the DataContextConnection  dependency property.
        /// </summary>
        public static readonly DependencyProperty DataContextConnectionProperty = DependencyProperty.Register(
            "DataContextConnection",
            typeof(DataContextConnection),
            typeof(DateTimeSelector),
            new PropertyMetadata(null));

        /// <summary>
        /// True while focus is anywhere inside the control; written only by the focus handlers
        /// attached in OnApplyTemplate and read by UpdateStates to choose between the two invalid
        /// states.
        /// </summary>
        bool isFocused;
        
        /// <summary>
        /// Initializes the <see cref="DateTimeSelector"/> class.
        /// </summary>
        static DateTimeSelector()
        {
            // Makes WPF look up the default style and template under this type's key instead of
            // the base Control's, so the control's visual parts come from that theme style.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DateTimeSelector),
                new FrameworkPropertyMetadata(typeof(DateTimeSelector)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeSelector"/> class.
        /// </summary>
        public DateTimeSelector()
        {
            // When focus lands on the outer control itself, it is passed on to an inner editor, so
            // that input reaches an editing part rather than the container.
            this.GotFocus += (sender, e) =>
            {
                // The exact type test ignores focus events bubbling up from child elements, which
                // would otherwise pull focus away from the part that just received it; an instance
                // of a subclass of DateTimeSelector does not match this test.
                if (e.OriginalSource.GetType() == typeof(DateTimeSelector))
                {
                    // Takes the first Control descendant whose own Visibility is Visible, so
                    // collapsed or hidden parts are skipped; when none is found, focus stays on
                    // the selector.
                    var fe = this.ChildrenOfType<Control>()
                        .FirstOrDefault(c => c.Visibility == Visibility.Visible);
                    if (fe != null)
                        fe.Focus();
                }
            };
        }

        /// <summary>
        /// Gets or sets the shown DateTime.
        /// </summary>
        /// <value>The DateTime.</value>
        public DateTime? DateTime
        {
            get { return (DateTime?)this.GetValue(DateTimeProperty); }
            set { this.SetValue(DateTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the shown Date.
        /// </summary>
        /// <value>The Date.</value>
        public DateTime? Date
        {
            get { return (DateTime?)this.GetValue(DateProperty); }
            set { this.SetValue(DateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the shown Time.
        /// </summary>
        /// <value>The Time.</value>
        public TimeSpan? Time
        {
            get { return (TimeSpan?)this.GetValue(TimeProperty); }
            set { this.SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether or not this is a duration control.
        /// </summary>
        public bool IsDuration
        {
            get { return (bool)this.GetValue(IsDurationProperty); }
            set { this.SetValue(IsDurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether or not the date input part is hidden.
        /// </summary>
        public bool HideDate
        {
            get { return (bool)this.GetValue(HideDateProperty); }
            set { this.SetValue(HideDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether or not time should be displayed.
        /// </summary>
        public bool ShowTime
        {
            get { return (bool)this.GetValue(ShowTimeProperty); }
            set { this.SetValue(ShowTimeProperty, value); }
        }

        /// <summary>
        /// Gets if the date has a null value.
        /// </summary>
        public bool DateIsNull
        {
            get { return (bool)this.GetValue(DateIsNullProperty); }
            private set { this.SetValue(DateIsNullProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the control is allowed to have a null value.
        /// </summary>
        public bool AllowNullValue
        {
            get { return (bool)this.GetValue(AllowNullValueProperty); }
            set { this.SetValue(AllowNullValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets default date value
        /// </summary>
        public DateTime? DefaultDate
        {
            get { return (DateTime?)this.GetValue(DefaultDateProperty); }
            set { this.SetValue(DefaultDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the list name for the suggest datetime list.
        /// </summary>
        public string ListName
        {
            get { return (string)this.GetValue(ListNameProperty); }
            set { this.SetValue(ListNameProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the date property of the suggest datetime list.
        /// </summary>
        public string ListDateProperty
        {
            get { return (string)this.GetValue(ListDatePropertyProperty); }
            set { this.SetValue(ListDatePropertyProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Condition property
        /// </summary>
        public string Condition
        {
            get { return (string)this.GetValue(ConditionProperty); }
            set { this.SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// Selection mode for date 
        /// </summary>
        public DateSelectionMode DateSelectionMode
        {
            get { return (DateSelectionMode)this.GetValue(DateSelectionModeProperty); }
            set { this.SetValue(DateSelectionModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataContext Connection
        /// </summary>
        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)this.GetValue(DataContextConnectionProperty); }
            set { this.SetValue(DataContextConnectionProperty, value); }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Sets the initial visual state now that the template and its state groups exist.
            UpdateStates(true);

            // GotFocus and LostFocus are bubbling routed events, so these handlers also run when
            // an inner part gains or loses focus; moving between two inner parts raises LostFocus
            // and then GotFocus, leaving isFocused true.
            GotFocus += (sender, e) =>
            {
                isFocused = true;
                UpdateStates(true);
            };
            LostFocus += (sender, e) =>
            {
                isFocused = false;
                UpdateStates(true);
            };

            // Copies ShowTime into the first DateSelector in the applied template; the copy
            // happens only here, so it reflects ShowTime as it stands when the template is
            // applied.
            var dateSelector = this.ChildrenOfType<DateSelector>().FirstOrDefault();
            if (dateSelector != null)
                dateSelector.AllowTime = ShowTime;
        }

        /// <summary>
        /// Called when [date time changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeSelector dts = (DateTimeSelector)d;
            if (e.NewValue == null)
            {
                // A null combined value clears both parts only when nulls are allowed. Otherwise
                // the previous value is written back, which runs this callback again with that old
                // value and splits it into Date and Time once more, so clearing the date brings
                // the last value back.
                if (dts.AllowNullValue)
                {
                    dts.Date = null;
                    dts.Time = null;
                }
                else
                    dts.DateTime = (e.OldValue as DateTime?);
            }
            else 
            {
                // Time must be set before Date: OnDateChanged combines the new date with the
                // current Time, so with the old time still in place it would write the date plus
                // the old time back to DateTime. Example: DateTime becomes day D at 09:30; Time
                // becomes 09:30, and its callback sees DateTime already at 09:30 and does nothing.
                // Then Date becomes D at midnight, and its callback rebuilds D 09:30, which equals
                // the current value, so no further callback fires.
                dts.Time = ((DateTime)e.NewValue).TimeOfDay;
                dts.Date = ((DateTime)e.NewValue).Date;
            }
        }

        /// <summary>
        /// Called when [date changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeSelector dts = (DateTimeSelector)d;
            // Clearing the date clears the combined value, which then passes through
            // OnDateTimeChanged and its AllowNullValue rule.
            if (e.NewValue == null)
            {
                dts.DateTime = null;
            }
            else 
            {
                DateTime value = (DateTime)e.NewValue;
                // A date at exactly midnight is taken as a pure day and gets the current Time
                // added; a value that already carries a time of day is kept as it is. Example:
                // Date set to day D at 00:00 while Time is 14:15 gives D 14:15, while Date set to
                // D at 10:00 stays D 10:00.
                if (dts.Time != null && value.Date == value)
                    value = value.Date.Add(dts.Time.Value);
                // The comparison uses the incoming date, not the combined value, so with a nonzero
                // Time it differs from DateTime. The assignment then often writes the value
                // DateTime already holds, which WPF treats as no change and does not call back
                // for.
                if(dts.DateTime == null || ((DateTime)e.NewValue != dts.DateTime.Value))
                    dts.DateTime = value;
            }
        }


        /// <summary>
        /// Called when [time changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        static void OnTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeSelector dts = (DateTimeSelector)d;
            // With Time cleared, the combined value falls back to the bare date, or to null when
            // there is no date. The split in OnDateTimeChanged then writes that date's time of day
            // back into Time, which is zero for a pure date, so Time ends at zero rather than null
            // whenever a date is set.
            if (e.NewValue == null)
            {
                if (dts.Date == null)
                    dts.DateTime = null;
                else
                    dts.DateTime = dts.Date.Value;
            }
            else
            {
                // Without a date, a time alone is placed on today's date, so entering only a time
                // also fills Date with today through OnDateTimeChanged. Add does not wrap: a Time
                // of 25:00 on day D yields D+1 at 01:00, which the split then turns into Time
                // 01:00 and Date D+1.
                var value = System.DateTime.Today.Add((TimeSpan)e.NewValue);
                if (dts.Date != null)
                    value = dts.Date.Value.Add((TimeSpan)e.NewValue);
                // Reassigns only when the time of day actually differs, so the echo from
                // OnDateTimeChanged, which sets Time to the value's own time of day, stops here.
                if (dts.DateTime == null || ((TimeSpan)e.NewValue != dts.DateTime.Value.TimeOfDay))
                    dts.DateTime = value;
            }
        }

        /// <summary>
        /// Refreshes the visual state when the validation error flag changes.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == Validation.HasErrorProperty)
                UpdateStates(true);
        }

        /// <summary>
        /// Updates the states.
        /// </summary>
        /// <param name="useTransitions">if set to <c>true</c> [use transitions].</param>
        void UpdateStates(bool useTransitions)
        {
            // Picks one state of the ValidationStates group from the attached Validation.HasError
            // flag and the tracked focus; the state names must match those declared on the class
            // and defined in the template.
            if (!Validation.GetHasError(this))
            {
                VisualStateManager.GoToState(this, "Valid", useTransitions);
            }
            else
            {
                // The invalid case is split by focus so the template can present the two
                // situations separately.
                if (isFocused)
                {
                    VisualStateManager.GoToState(this, "InvalidFocused", useTransitions);
                }
                else
                {
                    VisualStateManager.GoToState(this, "InvalidUnfocused", useTransitions);
                }
            }
        }
    }
}
