/*
 * Holds the settings and field descriptions a report is built from: font, main colour, title, page
 * size and orientation, wrap mode and filter visibility, plus plain descriptions of filter values,
 * grouping levels and columns. Each ReportConfiguration setter stores its value and then raises
 * PropertyChanged for that property, Error and IsValid, so bound views re-read the validation
 * state after every edit. All checks live in Validate, which checks one named property or, for a
 * null or empty name, every checked property. The other three classes only carry data.
 */
using System;
using System.ComponentModel;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.Reporting
{
    /// <summary>
    /// Pairs a display Header and a Name with a filter Value and its DataType; nothing here checks
    /// that Value actually has that type.
    /// </summary>
    public class FilterValue
    {
        public FilterValue()
        {
        }

        public string Header { get; set; }

        public string Name { get; set; }

        public object Value { get; set; }

        public Type DataType { get; set; }
    }

    public class ReportConfiguration : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Has no initializer, so it starts at the enum's default value, unlike the other settings
        /// below.
        /// </summary>
        PageOrientation pageOrientation;
        public string FontFamily
        {
            get
            {
                return fontFamily;
            }
            set
            {
                fontFamily = value;
                OnPropertyChanged("FontFamily");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        string fontFamily = "Segoe UI";

        public int FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                OnPropertyChanged("FontSize");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        int fontSize = 9;

        public string MainColor
        {
            get
            {
                return mainColor;
            }
            set
            {
                mainColor = value;
                OnPropertyChanged("MainColor");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        string mainColor = "#25a0da";

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged("Title");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        string title = String.Empty;

        public decimal PageWidth
        {
            get { return pageWidth; }
            set
            {
                pageWidth = value;
                OnPropertyChanged("PageWidth");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        /// <summary>
        /// With the height default the page starts taller than it is wide; changing PageOrientation
        /// does not swap or alter these values.
        /// </summary>
        decimal pageWidth = 21.0M;

        public decimal PageHeight
        {
            get { return pageHeight; }
            set
            {
                pageHeight = value;
                OnPropertyChanged("PageHeight");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        decimal pageHeight = 29.7M;

        public PageOrientation PageOrientation
        {
            get { return pageOrientation; }
            set
            {
                pageOrientation = value;
                OnPropertyChanged("PageOrientation");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }

        public WrapMode WrapMode
        {
            get { return wrapMode; }
            set
            {
                wrapMode = value;
                OnPropertyChanged("WrapMode");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        WrapMode wrapMode = WrapMode.AutoFit;

        public bool ShowFilter
        {
            get { return showFilter; }
            set
            {
                showFilter = value;
                OnPropertyChanged("ShowFilter");
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
            }
        }
        bool showFilter = true;

        /// <summary>
        /// Runs every check by passing null to Validate; an empty string means no rule failed.
        /// </summary>
        public string Error
        {
            get { return Validate(null); }
        }

        public bool IsValid
        {
            get { return String.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Reading this indexer also raises change events for Error and IsValid, so a binding that
        /// asks about one property keeps the summary bindings in step; a handler that reads the
        /// indexer again would trigger further events.
        /// </summary>
        string IDataErrorInfo.this[string property]
        {
            get
            {
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");

                return Validate(property);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only FontFamily and FontSize are checked; any other name, such as "Title", gets an empty
        /// result. Each failing check overwrites result, so in a full check with an empty font
        /// family and a size of 2 only the size message is returned.
        /// </summary>
        protected virtual string Validate(string property)
        {
            string result = String.Empty;

            if (property == "FontFamily" || String.IsNullOrEmpty(property))
            {
                if (String.IsNullOrEmpty(this.FontFamily))
                    result = Properties.Resources.ReportConfiguration_FontFamilyRequired;
            }

            if (property == "FontSize" || String.IsNullOrEmpty(property))
            {
                // The allowed range is 3 through 194 inclusive: 2 is too small, 194 passes and 195
                // is too large.
                if (this.FontSize < 3)
                    result = Properties.Resources.ReportConfiguration_FontSizeTooSmall;
                else if (this.FontSize > 194)
                    result = Properties.Resources.ReportConfiguration_FontSizeTooLarge;
            }

            return result;
        }
    }

    public class ReportGroup
    {
        public ReportGroup()
        {
        }

        public String Header { get; set; }

        public String Name { get; set; }

        public Type DataType { get; set; }

        public bool ShowInResult { get; set; }

        /// <summary>
        /// Nullable, so a group can leave its sort direction unset.
        /// </summary>
        public SortDirection? SortDirection { get; set; }

        public int Level { get; set; }

    }

    public class ReportColumn
    {
        public ReportColumn()
        {
            // Every new column starts with a Width of 3 unless a caller sets another value.
            this.Width = 3;
        }

        public String Header { get; set; }

        public String Name { get; set; }

        public decimal Width { get; set; }

        public Type DataType { get; set; }

        public bool ShowInResult { get; set; }

        public SortDirection? SortDirection { get; set; }

        public string AggregateFunction { get; set; }
    }
}
