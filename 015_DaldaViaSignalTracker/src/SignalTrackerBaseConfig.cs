/*
 * Settings of a tracker: serialized with the data contract serializer into the SignalTracker row
 * and over the manager's WCF service. Editors bind to it; a changed property marks it dirty, and
 * Error runs the column checks with a null column name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker
{
    [DataContract]
    public abstract class SignalTrackerBaseConfig : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool autostart;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public bool Autostart
        {
            get { return autostart; }
            set
            {
                autostart = value;
                OnPropertyChanged("Autostart");
            }
        }

        /// <summary>
        /// The data context of the process that shows or edits the settings; not serialized.
        /// </summary>
        public DataContext DataContext { get; set; }

        public bool IsDirty { get; set; }

        public virtual string FriendlyName
        {
            get { return GetType().Name; }
        }

        public virtual string Description
        {
            get { return string.Empty; }
        }

        public virtual int SortOrder
        {
            get { return 0; }
        }

        public virtual string HelpUri
        {
            get { return null; }
        }

        public virtual BitmapImage Icon
        {
            get { return null; }
        }

        public virtual FrameworkElement ConfigurationUI
        {
            get { return null; }
        }

        public string Error
        {
            get { return this[null]; }
        }

        public virtual string this[string columnName]
        {
            get { return null; }
        }

        public static string Serialize(SignalTrackerBaseConfig config)
        {
            var serializer = new DataContractSerializer(config.GetType());
            using (var writer = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(writer))
                {
                    serializer.WriteObject(xmlWriter, config);
                }

                return writer.ToString();
            }
        }

        public static SignalTrackerBaseConfig Deserialize(Type type, string configuration, DataContext dataContext)
        {
            var serializer = new DataContractSerializer(type);
            using (var reader = XmlReader.Create(new StringReader(configuration)))
            {
                var config = (SignalTrackerBaseConfig)serializer.ReadObject(reader);
                config.DataContext = dataContext;
                return config;
            }
        }

        /// <summary>
        /// Loads an image embedded beside the derived settings class (namespace + file name).
        /// </summary>
        protected BitmapImage CreateImage(string fileName)
        {
            var stream = GetType().Assembly.GetManifestResourceStream(GetType().Namespace + "." + fileName);
            if (stream == null)
            {
                return null;
            }

            using (stream)
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            IsDirty = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
