/*
 * Holds the user settings for the phone CSV signal tracker: a folder path, whether times are
 * local, and whether imported files are deleted. Each setter stores the value and raises a change
 * notification, so the editor returned by ConfigurationUI stays in sync with it. Only members
 * marked DataMember are part of the data contract. The other members describe the tracker to the
 * host: name, description, sort key, help link, icon and validation.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DaldaVia.SignalTracker.PhoneCsv
{
    [DataContract]
    [Export(typeof(SignalTrackerBaseConfig))]
    public class PhoneCsvSignalTrackerConfig : TimedSignalTrackerConfig
    {
        private string path;
        private bool isLocalTime;
        private bool deleteImportedFiles;

        /// <summary>
        /// New configs start with autostart off, a five-minute run interval, an empty path and both
        /// flags false.
        /// </summary>
        public PhoneCsvSignalTrackerConfig()
        {
            Autostart = false;
            // The arguments are hours, minutes and seconds, so the interval is 0 h 5 min 0 s,
            // which is five minutes.
            Interval = new TimeSpan(00,05,00);
            // Goes through the property, so the field changes from null to empty and "Path" is
            // notified; the two flags are set on their fields directly, so nothing is raised for
            // them.
            Path = string.Empty;
            isLocalTime = false;
            deleteImportedFiles = false;
        }

        [DataMember]
        public string Path
        {
            get { return path; }
            set
            {
                // Notifies only on a real change, so setting the same value again does not refresh
                // bindings; the string passed must match the property name.
                if (path != value)
                {
                    path = value;
                    OnPropertyChanged("Path");
                }
            }
        }

        [DataMember]
        public bool IsLocalTime
        {
            get { return isLocalTime; }
            set
            {
                if (isLocalTime != value)
                {
                    isLocalTime = value;
                    OnPropertyChanged("IsLocalTime");
                }
            }
        }

        [DataMember]
        public bool DeleteImportedFiles
        {
            get { return deleteImportedFiles; }
            set
            {
                if (deleteImportedFiles != value)
                {
                    deleteImportedFiles = value;
                    OnPropertyChanged("DeleteImportedFiles");
                }
            }
        }

        #region SignalTrackerBaseConfig implementation

        public override string FriendlyName
        {
            get { return Properties.Resources.PhoneCsv_FriendlyName; }
        }

        public override string Description
        {
            get { return Properties.Resources.PhoneCsv_Description; }
        }

        public override int SortOrder
        {
            get { return 8000; }
        }

        public override string HelpUri
        {
            get
            {
                return "https://docs.example/doc/signal-tracker/phone-calls.html";
            }
        }

        public override BitmapImage Icon
        {
            get
            {
                // The image is looked up by file name through the base class helper.
                return CreateImage("PhoneCsvSignalTracker.png");
            }
        }

        public override FrameworkElement ConfigurationUI
        {
            get
            {
                // A new editor is built on each read, with this instance as its DataContext, so
                // bindings in it read and write this object's properties.
                return new PhoneCsvSignalTrackerConfigUI() { DataContext = this };
            }
        }

        /// <summary>
        /// Validation lookup by property name: no column is checked here, and every name is passed
        /// on to the base class.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string result = null;
                return result ?? base[columnName];
            }
        }

        #endregion
    }
}
