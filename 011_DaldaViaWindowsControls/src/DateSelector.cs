/*
 * A WPF control that wraps a Telerik RadDateTimePicker template part and keeps a nullable Date in
 * step with InternalDate, which holds null while Date equals DefaultDate. When a connection, list
 * name and date member are set, it queries a named list and fills HighlightDates from one date
 * member of each row, and it reads the calendar week rule from the connection's global settings.
 * Inside the picker, Up and Down step the day and short one-letter texts parse to fixed dates.
 * Validation visual states follow Validation.HasError and the picker's focus. ReloadItems does no
 * work until OnApplyTemplate has run, so the Loaded handler performs the first real load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using System.Globalization;
using System.Windows.Input;
using System.Threading;
using System.Windows;
using DaldaVia.UI.Common;
using DaldaVia.Data;
using DaldaVia.Windows.Controls.ModelEntityControls;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// OnApplyTemplate casts PART_DatePicker to RadDateTimePicker and uses it without a null check,
    /// so the template must supply a RadDateTimePicker under that name.
    /// </summary>
    [TemplatePart(Name = "PART_DatePicker", Type = typeof(DatePicker))]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    public class DateSelector : Control
    {
        /// <summary>
        /// Date is the outward value; each change rewrites HasValue and InternalDate.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(DateTime?), typeof(DateSelector), new PropertyMetadata(null, OnDateChanged));

        /// <summary>
        /// InternalDate mirrors Date but holds null while Date equals DefaultDate, and writing it
        /// writes Date back, with null turned into DefaultDate when one is set.
        /// </summary>
        public static readonly DependencyProperty InternalDateProperty =
            DependencyProperty.Register("InternalDate", typeof(DateTime?), typeof(DateSelector), new PropertyMetadata(null, OnInternalDateChanged));

        /// <summary>
        /// A single character is taken as a standard format specifier and expanded through the
        /// culture; a longer string is used as the short date pattern as written.
        /// </summary>
        public static readonly DependencyProperty DateTimeFormatPatternProperty =
            DependencyProperty.Register("DateTimeFormatPattern", typeof(string), typeof(DateSelector), new PropertyMetadata(null, OnDateTimeFormatPatternChanged));

        /// <summary>
        /// HasValue is kept true exactly while Date is non-null, by OnDateChanged.
        /// </summary>
        public static readonly DependencyProperty HasValueProperty =
            DependencyProperty.Register("HasValue", typeof(bool), typeof(DateSelector), new PropertyMetadata(false, OnHasValueChanged));

        public static readonly DependencyProperty DefaultDateProperty =
            DependencyProperty.Register("DefaultDate", typeof(DateTime?), typeof(DateSelector), new PropertyMetadata(null, OnDefaultDateChanged));

        public static readonly DependencyProperty ListNameProperty =
            DependencyProperty.Register("ListName", typeof(string), typeof(DateSelector), new PropertyMetadata(null, OnListNameChanged));

        /// <summary>
        /// ListDateProperty names the member read from each list row as a DateTime; it has no
        /// change callback, so changing it alone does not reload the list.
        /// </summary>
        public static readonly DependencyProperty ListDatePropertyProperty =
            DependencyProperty.Register("ListDateProperty", typeof(string), typeof(DateSelector), new PropertyMetadata(null));

        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register("Condition", typeof(string), typeof(DateSelector), new PropertyMetadata(null, OnConditionChanged));

        /// <summary>
        /// Defaults to Date, the only mode in which the arrow keys and the text shortcuts are
        /// handled.
        /// </summary>
        public static readonly DependencyProperty DateSelectionModeProperty =
            DependencyProperty.Register("DateSelectionMode", typeof(Data.DataModel.View.DateSelectionMode), typeof(DateSelector), new PropertyMetadata(Data.DataModel.View.DateSelectionMode.Date, OnDateSelectionModeChanged));

        /// <summary>
        /// Written by OnDateSelectionModeChanged from DateSelectionMode.
        /// </summary>
        public static readonly DependencyProperty TelerikDateSelectionModeProperty =
            DependencyProperty.Register("TelerikDateSelectionMode", typeof(Telerik.Windows.Controls.Calendar.DateSelectionMode), typeof(DateSelector), new PropertyMetadata(Telerik.Windows.Controls.Calendar.DateSelectionMode.Day));

        public static readonly DependencyProperty DataContextConnectionProperty =
            DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(DateSelector), new PropertyMetadata(null, OnDataContextConnectionChanged));

        /// <summary>
        /// Overwritten by OnDataContextConnectionChanged whenever the connection changes, falling
        /// back to FirstFourDayWeek.
        /// </summary>
        public static readonly DependencyProperty CalendarWeekRuleProperty =
            DependencyProperty.Register("CalendarWeekRule", typeof(CalendarWeekRule), typeof(DateSelector), new PropertyMetadata(CalendarWeekRule.FirstFourDayWeek));

        /// <summary>
        /// Null until OnApplyTemplate runs; the format pattern callback checks this before touching
        /// the picker.
        /// </summary>
        RadDateTimePicker datePicker;

        /// <summary>
        /// Set by the picker's focus events and read by UpdateStates to choose between the two
        /// invalid states.
        /// </summary>
        bool isFocused;

        public DateSelector()
        {
            DataLoaded = false;
            HighlightDates = new List<DateTime>();

            // Focus is forwarded only when it lands on the selector itself; the exact type
            // comparison means an instance of a derived class does not forward.
            this.GotFocus += (sender, e) =>
            {
                if (e.OriginalSource.GetType() == typeof(DateSelector))
                {
                    var child = this.ChildrenOfType<Control>().FirstOrDefault(c => c.Visibility == Visibility.Visible);
                    if (child != null)
                        child.Focus();
                }
            };

            // Loaded can fire more than once, for example when the control is re-added to the
            // visual tree; DataLoaded limits this handler to a single load.
            this.Loaded += (sender, e) =>
            {
                if (!this.DataLoaded)
                {
                    ReloadItems();
                    this.DataLoaded = true;
                }
            };
        }

        public DateTime? Date
        {
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        public DateTime? InternalDate
        {
            get { return (DateTime?)GetValue(InternalDateProperty); }
            set { SetValue(InternalDateProperty, value); }
        }

        public string DateTimeFormatPattern
        {
            get { return (string)GetValue(DateTimeFormatPatternProperty); }
            set { SetValue(DateTimeFormatPatternProperty, value); }
        }

        public bool HasValue
        {
            get { return (bool)GetValue(HasValueProperty); }
            set { SetValue(HasValueProperty, value); }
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

        public Data.DataModel.View.DateSelectionMode DateSelectionMode
        {
            get { return (Data.DataModel.View.DateSelectionMode)GetValue(DateSelectionModeProperty); }
            set { SetValue(DateSelectionModeProperty, value); }
        }

        public Telerik.Windows.Controls.Calendar.DateSelectionMode TelerikDateSelectionMode
        {
            get { return (Telerik.Windows.Controls.Calendar.DateSelectionMode)GetValue(TelerikDateSelectionModeProperty); }
            set { SetValue(TelerikDateSelectionModeProperty, value); }
        }

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        /// <summary>
        /// The same list instance is kept for the control's lifetime and is cleared and refilled on
        /// each ItemsChanged.
        /// </summary>
        public List<DateTime> HighlightDates { get; private set; }

        public CalendarWeekRule CalendarWeekRule
        {
            get { return (CalendarWeekRule)GetValue(CalendarWeekRuleProperty); }
            set { SetValue(CalendarWeekRuleProperty, value); }
        }

        internal bool DataLoaded { get; private set; }

        /// <summary>
        /// Only enables the "c" shortcut that parses to the current date and time.
        /// </summary>
        internal bool AllowTime { get; set; }

        /// <summary>
        /// Points the default style lookup at this type so its theme style and template are
        /// applied.
        /// </summary>
        static DateSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateSelector), new FrameworkPropertyMetadata(typeof(DateSelector)));
        }

        /// <summary>
        /// Set in OnApplyTemplate; ReloadItems returns without work until then, so property changes
        /// made during initialization don't query the list.
        /// </summary>
        bool initialized;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.initialized = true;
            this.datePicker = this.GetTemplateChild("PART_DatePicker") as RadDateTimePicker;
            // The picker takes the thread's current UI culture, replacing any culture set on it in
            // the template.
            this.datePicker.Culture = Thread.CurrentThread.CurrentUICulture;
            this.datePicker.DisplayFormat = DateTimePickerFormat.Short;

            if (!string.IsNullOrEmpty(DateTimeFormatPattern))
            {
                // Cloning gives a writable copy, since the thread's culture can be read-only;
                // setting Culture to the clone applies the pattern.
                var clonedCulture = this.datePicker.Culture.Clone() as CultureInfo;
                clonedCulture.DateTimeFormat.ShortDatePattern = ExpandDateTimePattern(clonedCulture, DateTimeFormatPattern);
                datePicker.Culture = clonedCulture;
            }

            this.datePicker.ParseDateTimeValue += DatePicker_ParseDateTimeValue;

            this.datePicker.PreviewKeyDown += DatePicker_PreviewKeyDown;

            // Sets the initial validation state before the focus handlers exist.
            UpdateStates(true);

            this.datePicker.GotFocus += (sender, e) =>
            {
                this.isFocused = true;
                this.UpdateStates(true);
            };

            this.datePicker.LostFocus += (sender, e) =>
            {
                this.isFocused = false;
                this.UpdateStates(true);
            };
        }

        static void OnHasValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            _ = (DateSelector)d;
        }

        /// <summary>
        /// OnDateChanged and OnInternalDateChanged set each other, and the loop ends because
        /// setting a dependency property to its current value raises no change. With DefaultDate D,
        /// setting Date to D clears InternalDate, which writes D back to Date unchanged and stops.
        /// </summary>
        static void OnDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = (DateSelector)d;
            dateSelector.HasValue = e.NewValue != null;

            if (dateSelector.DefaultDate.HasValue && dateSelector.Date == dateSelector.DefaultDate)
                dateSelector.InternalDate = null;
            else
                dateSelector.InternalDate = dateSelector.Date;
        }

        /// <summary>
        /// An empty InternalDate becomes DefaultDate in Date when a default exists, so clearing the
        /// picker restores the default rather than leaving Date null.
        /// </summary>
        static void OnInternalDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = (DateSelector)d;
            if (dateSelector.DefaultDate.HasValue && !dateSelector.InternalDate.HasValue)
                dateSelector.Date = dateSelector.DefaultDate;
            else
                dateSelector.Date = dateSelector.InternalDate;
        }

        /// <summary>
        /// A new DefaultDate re-applies the same rule as OnDateChanged, so a Date that now equals
        /// the default shows as empty.
        /// </summary>
        static void OnDefaultDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = (DateSelector)d;
            if (dateSelector.DefaultDate.HasValue && dateSelector.Date == dateSelector.DefaultDate)
                dateSelector.InternalDate = null;
            else
                dateSelector.InternalDate = dateSelector.Date;
        }

        /// <summary>
        /// ReloadItems checks all its own preconditions, so an early change is harmless.
        /// </summary>
        static void OnListNameChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = dependencyObject as DateSelector;

            dateSelector?.ReloadItems();
        }

        static void OnConditionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = dependencyObject as DateSelector;

            dateSelector?.ReloadItems();
        }

        static void OnDateSelectionModeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = dependencyObject as DateSelector;

            if (dateSelector != null)
            {
                // Date maps to Day. Other values are matched by enum name, ignoring case, so each
                // other name in the data model enum needs a Telerik enum member of the same name.
                // Enum.Parse throws if no member matches.
                dateSelector.TelerikDateSelectionMode =
                    (Data.DataModel.View.DateSelectionMode)e.NewValue == Data.DataModel.View.DateSelectionMode.Date
                        ? Telerik.Windows.Controls.Calendar.DateSelectionMode.Day
                        : (Telerik.Windows.Controls.Calendar.DateSelectionMode)
                            Enum.Parse(typeof(Telerik.Windows.Controls.Calendar.DateSelectionMode),
                                e.NewValue.ToString(), true);
            }
        }

        /// <summary>
        /// The list is reloaded first, then the week rule is recomputed. It stays FirstFourDayWeek
        /// when the connection or global settings are null, the setting is not an EntityObject, or
        /// its code does not parse.
        /// </summary>
        static void OnDataContextConnectionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = dependencyObject as DateSelector;
            if (dateSelector != null)
            {
                dateSelector.ReloadItems();

                var calendarWeekRule = CalendarWeekRule.FirstFourDayWeek;
                if (dateSelector.DataContextConnection != null)
                    if (dateSelector.DataContextConnection.DataContext.Environment.GlobalSettings != null)
                    {
                        var appCalendarWeekRule = dateSelector.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_CalendarWeekRule") as EntityObject;
                        // Enum.TryParse without the ignore-case flag matches names
                        // case-sensitively, so a code of "FirstFullWeek" gives that rule and
                        // "firstfullweek" falls back to the default. A numeric string also parses.
                        if (appCalendarWeekRule != null && Enum.TryParse(((DynamicObject)appCalendarWeekRule).GetMember("CalendarWeekRuleCode").ToString(), out CalendarWeekRule parsedRule))
                            calendarWeekRule = parsedRule;
                    }

                dateSelector.CalendarWeekRule = calendarWeekRule;
            }
        }

        static void OnDateTimeFormatPatternChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dateSelector = dependencyObject as DateSelector;
            // An empty or null pattern is ignored here and leaves the picker's current culture as
            // it is.
            if (dateSelector != null && !string.IsNullOrEmpty(dateSelector.DateTimeFormatPattern))
            {
                if (dateSelector.datePicker != null)
                {
                    // This sets the pattern on a clone of the picker's culture and applies only after
                    // a template has been applied. Before that, OnApplyTemplate applies the pattern itself.
                    var clonedCulture = dateSelector.datePicker.Culture.Clone() as CultureInfo;
                    clonedCulture.DateTimeFormat.ShortDatePattern = ExpandDateTimePattern(
                        clonedCulture, dateSelector.DateTimeFormatPattern);
                    dateSelector.datePicker.Culture = clonedCulture;
                }
            }
        }

        /// <summary>
        /// Given a one-character standard specifier, returns the culture's first pattern for it;
        /// for example "d" under en-US returns "M/d/yyyy". Longer strings come back unchanged. An
        /// empty string makes this return it as is, and a character that is not a standard
        /// specifier makes GetAllDateTimePatterns throw.
        /// </summary>
        static string ExpandDateTimePattern(CultureInfo culture, string dateTimeFormatPattern)
        {
            string ret = dateTimeFormatPattern;
            if (dateTimeFormatPattern.Length == 1)
            {
                string[] allPatterns = culture.DateTimeFormat.GetAllDateTimePatterns(dateTimeFormatPattern[0]);
                if (allPatterns.Any())
                    ret = allPatterns[0];
            }

            return ret;
        }

        /// <summary>
        /// In Date mode, Up adds a day and Down subtracts one from the selected date, then the
        /// picker's text is selected. Marking the key handled keeps the picker from applying its
        /// own arrow handling. In other modes the keys pass through untouched.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (DateSelectionMode == Data.DataModel.View.DateSelectionMode.Date)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    // With no selected value the date is left empty, but the text is still
                    // selected and the key is still consumed.
                    if (datePicker.SelectedValue != null)
                    {
                        if (e.Key == Key.Up)
                            datePicker.SelectedValue = datePicker.SelectedDate.Value.AddDays(1);
                        else if (e.Key == Key.Down)
                            datePicker.SelectedValue = datePicker.SelectedDate.Value.AddDays(-1);
                    }

                    // If the picker's template has no PART_TextBox of this type, text selection is
                    // skipped.
                    var datepickerTextbox = datePicker.Template.FindName("PART_TextBox", datePicker) as DatePickerTextBox;
                    if (datepickerTextbox != null)
                    {
                        datepickerTextbox.SelectAll();
                    }           

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Builds a named-list query with no row limit from the connection, list name and
        /// condition, and refreshes HighlightDates from the ListDateProperty member of each row
        /// whenever the query's items change. A query error is turned into an exception and handled
        /// below.
        /// </summary>
        private void ReloadItems()
        {
            try
            {
                // All four of initialized, a connection, a list name and a date member are
                // required; if any is missing the method does nothing and HighlightDates keeps its
                // previous contents.
                if (this.initialized && DataContextConnection != null && !string.IsNullOrEmpty(ListName))
                {
                    if (!string.IsNullOrEmpty(ListDateProperty))
                    {
                        var query = new NamedList()
                        {
                            MaximumNumberOfRows = null,
                            DataContextConnection = this.DataContextConnection,
                            ListName = this.ListName,
                            Condition = this.Condition,
                        };
                        query.ReloadData(true);
                        if (!string.IsNullOrEmpty(query.ExecutionError))
                            throw new Exception(query.ExecutionError);
                        query.ItemsChanged += (sender, e) =>
                        {
                            if (query.Items != null)
                            {
                                HighlightDates.Clear();
                                // Each row's member must hold a DateTime, since the unboxing cast
                                // accepts nothing else.
                                query.Items.ToList().ForEach(i => { HighlightDates.Add((DateTime)i.GetMember(ListDateProperty)); });
                            }
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and shown in a dialog but not rethrown, so the property
                // change or Loaded event that started the reload completes normally.
                Common.Logger.Write(Common.LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Refreshes the visual state when the validation error flag changes.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == Validation.HasErrorProperty)
                UpdateStates(true);
        }

        void UpdateStates(bool useTransitions)
        {
            // Without a validation error the state is Valid whatever the focus; with an error,
            // focus on the picker selects InvalidFocused.
            if (!Validation.GetHasError(this))
                VisualStateManager.GoToState(this, "Valid", useTransitions);
            else if (this.isFocused)
                VisualStateManager.GoToState(this, "InvalidFocused", useTransitions);
            else
                VisualStateManager.GoToState(this, "InvalidUnfocused", useTransitions);

        }

        /// <summary>
        /// In Date mode these exact, case-sensitive texts are parsed here: "t" today, "c" now (only
        /// when AllowTime), "p" last day of the previous month, "n" last day of the current month,
        /// "u" the end of the year 3000. Any other text leaves Handled false, so the picker's own
        /// parsing applies.
        /// </summary>
        private void DatePicker_ParseDateTimeValue(object sender, ParseDateTimeEventArgs e)
        {
            if (DateSelectionMode == Data.DataModel.View.DateSelectionMode.Date)
            {
                if (e.TextToParse == "t")
                {
                    e.Result = DateTime.Today;
                    e.IsParsingSuccessful = true;
                    e.Handled = true;
                }
                else if (e.TextToParse == "c" && this.AllowTime)
                {
                    e.Result = DateTime.Now;
                    e.IsParsingSuccessful = true;
                    e.Handled = true;
                }
                else if(e.TextToParse=="p")
                {
                    // The first of this month minus one day is the last day of the previous month;
                    // any day in March of a leap year gives 29 February.
                    e.Result = new DateTime(DateTime.Today.Year,DateTime.Today.Month,1).AddDays(-1);
                    e.IsParsingSuccessful = true;
                    e.Handled = true;
                }
                else if(e.TextToParse=="n")
                {
                    // Going to the first of the next month and back one day handles every month
                    // length; any day in April gives 30 April.
                    e.Result = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).AddDays(-1);
                    e.IsParsingSuccessful = true;
                    e.Handled = true;
                }
                else if (e.TextToParse == "u")
                {
                    // A fixed far-future date is returned for "u".
                    e.Result = new DateTime(3000, 12, 31);
                    e.IsParsingSuccessful = true;
                    e.Handled = true;
                }
            }
        }
    }
}
