// Stand-in for Telerik's date/time picker and calendar: WPF's DatePicker with Telerik's culture, format and parse hooks.
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadDateTimePicker : DatePicker
    {
        public RadDateTimePicker()
        {
            // Text WPF cannot parse is offered to ParseDateTimeValue first.
            DateValidationError += (s, e) =>
            {
                var args = new ParseDateTimeEventArgs { TextToParse = e.Text };
                ParseDateTimeValue?.Invoke(this, args);
                if (args.IsParsingSuccessful)
                {
                    e.ThrowException = false;
                    SelectedDate = args.Result;
                }
            };
        }

        public event EventHandler<ParseDateTimeEventArgs> ParseDateTimeValue;

        public CultureInfo Culture
        {
            get { return Language.GetSpecificCulture(); }
            set { Language = System.Windows.Markup.XmlLanguage.GetLanguage(value.IetfLanguageTag); }
        }

        public DateTimePickerFormat DisplayFormat
        {
            get { return SelectedDateFormat == DatePickerFormat.Short ? DateTimePickerFormat.Short : DateTimePickerFormat.Long; }
            set { SelectedDateFormat = value == DateTimePickerFormat.Short ? DatePickerFormat.Short : DatePickerFormat.Long; }
        }

        public DateTime? SelectedValue
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }
    }

    public enum DateTimePickerFormat
    {
        Long,
        Short,
    }

    public class ParseDateTimeEventArgs : EventArgs
    {
        public string TextToParse { get; set; }

        public DateTime? Result { get; set; }

        public bool IsParsingSuccessful { get; set; }

        public bool Handled { get; set; }
    }

    public class RadCalendar : System.Windows.Controls.Calendar { }
}

namespace Telerik.Windows.Controls.Calendar
{
    public enum DateSelectionMode
    {
        Day,
        Month,
        Year,
        Decade,
    }

    public enum CalendarButtonType
    {
        Date,
        TodayDate,
        Month,
        Year,
        Decade,
    }

    public class CalendarButtonContent
    {
        public DateTime Date { get; set; }

        public CalendarButtonType ButtonType { get; set; }
    }
}
