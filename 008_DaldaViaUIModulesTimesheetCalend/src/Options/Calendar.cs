using System.ComponentModel;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    /// <summary>
    /// An Outlook calendar of the navigation pane that can be loaded in addition to the default calendar.
    /// </summary>
    public class Calendar : INotifyPropertyChanged
    {
        private bool isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public string Group { get; set; }

        public string EntryID { get; set; }

        /// <summary>
        /// Gets the form the setting stores: signal processing opens the additional calendars by their entry id.
        /// </summary>
        public string StorageName
        {
            get { return this.EntryID; }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
    }
}
