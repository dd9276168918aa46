/*
 * Holds the settings of a date field; each setter stores its value and then raises PropertyChanged
 * with the property's name, so bound editors and owners see every change. The constructor sets
 * DataType to DateTime before any setting is made.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A date field: format, selection mode, default date and the list offering dates.
    /// </summary>
    [DataContract]
    public class DateCell : BoundCell
    {
        /// <summary>
        /// DateTimeCell inherits this constructor, so it starts with DataType DateTime as well.
        /// </summary>
        public DateCell() => DataType = typeof(System.DateTime);

        string dateTimeFormatPattern;
        [DefaultValue(null)]
        public string DateTimeFormatPattern
        {
            get { return dateTimeFormatPattern; }
            set
            {
                // PropertyChanged is raised even when the same value is assigned again.
                dateTimeFormatPattern = value;
                OnPropertyChanged(nameof(DateTimeFormatPattern));
            }
        }

        /// <summary>
        /// The field starts at the enum's first member, Date, so the unset state agrees with the
        /// DefaultValue attribute.
        /// </summary>
        DateSelectionMode dateSelectionMode;
        [DefaultValue(DateSelectionMode.Date)]
        public DateSelectionMode DateSelectionMode
        {
            get { return dateSelectionMode; }
            set
            {
                dateSelectionMode = value;
                OnPropertyChanged(nameof(DateSelectionMode));
            }
        }

        string defaultDate;
        [DefaultValue(null)]
        public string DefaultDate
        {
            get { return defaultDate; }
            set
            {
                defaultDate = value;
                OnPropertyChanged(nameof(DefaultDate));
            }
        }

        /// <summary>
        /// List and ListDateProperty hold names as plain strings; nothing here checks them against
        /// the model.
        /// </summary>
        string list;
        [DefaultValue(null)]
        public string List
        {
            get { return list; }
            set
            {
                list = value;
                OnPropertyChanged(nameof(List));
            }
        }

        string listDateProperty;
        [DefaultValue(null)]
        public string ListDateProperty
        {
            get { return listDateProperty; }
            set
            {
                listDateProperty = value;
                OnPropertyChanged(nameof(ListDateProperty));
            }
        }

        string condition;
        [DefaultValue(null)]
        public string Condition
        {
            get { return condition; }
            set
            {
                condition = value;
                OnPropertyChanged(nameof(Condition));
            }
        }
    }
}
