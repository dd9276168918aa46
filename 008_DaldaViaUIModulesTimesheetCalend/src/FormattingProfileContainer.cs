/*
 * Bindable holder for a named formatting profile entity and its configuration, with a selection
 * flag and an error message; every setter stores the value and then raises PropertyChanged for
 * that property, without checking whether the value actually changed.
 */
using System.ComponentModel;
using DaldaVia.Data;
using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public class FormattingProfileContainer : INotifyPropertyChanged
    {
        string name;
        bool isSelected;
        EntityObject formattingProfile;
        FormattingProfileConfiguration formattingProfileConfiguration;
        string error;

        public event PropertyChangedEventHandler PropertyChanged;
        
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Derived from Error: true for any non-null, non-empty message, so an empty string counts
        /// as no error.
        /// </summary>
        public bool HasError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                // HasError has no setter of its own, so it is announced here as well; without
                // this, bindings to HasError would not refresh when the message changes.
                OnPropertyChanged("Error");
                OnPropertyChanged("HasError");
            }
        }

        public EntityObject FormattingProfile
        {
            get { return formattingProfile; }
            set
            {
                formattingProfile = value;
                OnPropertyChanged("FormattingProfile");
            }
        }

        public FormattingProfileConfiguration FormattingProfileConfiguration
        {
            get { return formattingProfileConfiguration; }
            set
            {
                formattingProfileConfiguration = value;
                OnPropertyChanged("FormattingProfileConfiguration");
            }
        }

        /// <summary>
        /// Virtual so subclasses can add behaviour; when nothing is subscribed the event is null
        /// and the method does nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
