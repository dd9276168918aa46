/*
 * Holds the settings of a file field; every setter stores its value and raises PropertyChanged
 * with the property's name. CellUtils.PrepareFileCell fills FileName, FileMimeType and FileSize
 * with member paths such as "=Current.FileName", and copies the allowed extensions, MIME types and
 * size limit from the FileProperty. It does so only while those values are still null or empty
 * here, so anything set on the cell itself wins.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A file field: the binary content and the member paths of its name, MIME type and size.
    /// </summary>
    [DataContract]
    public class FileCell : BoundCell
    {
        /// <summary>
        /// With DataType byte[], DerivePropertyOrRelationFromCell turns a filter parameter FileCell
        /// into a BinaryProperty.
        /// </summary>
        public FileCell() => DataType = typeof(byte[]);

        /// <summary>
        /// The three name, type and size paths count as unset when null or empty; only then does
        /// PrepareFileCell write them.
        /// </summary>
        string fileName;
        [DefaultValue(null)]
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        string fileMimeType;
        [DefaultValue(null)]
        public string FileMimeType
        {
            get { return fileMimeType; }
            set
            {
                fileMimeType = value;
                OnPropertyChanged(nameof(FileMimeType));
            }
        }

        string fileSize;
        [DefaultValue(null)]
        public string FileSize
        {
            get { return fileSize; }
            set
            {
                fileSize = value;
                OnPropertyChanged(nameof(FileSize));
            }
        }

        string showFileName;
        [DefaultValue(null)]
        public string ShowFileName
        {
            get { return showFileName; }
            set
            {
                showFileName = value;
                OnPropertyChanged(nameof(ShowFileName));
            }
        }

        string showFileSize;
        [DefaultValue(null)]
        public string ShowFileSize
        {
            get { return showFileSize; }
            set
            {
                showFileSize = value;
                OnPropertyChanged(nameof(ShowFileSize));
            }
        }

        string showIcon;
        [DefaultValue(null)]
        public string ShowIcon
        {
            get { return showIcon; }
            set
            {
                showIcon = value;
                OnPropertyChanged(nameof(ShowIcon));
            }
        }

        /// <summary>
        /// PrepareFileCell assigns a new array copied from the property's, so the cell and the
        /// property never share one. An empty array counts as set and blocks the copy.
        /// </summary>
        string[] allowedExtensions;
        [DefaultValue(null)]
        public string[] AllowedExtensions
        {
            get { return allowedExtensions; }
            set
            {
                allowedExtensions = value;
                OnPropertyChanged(nameof(AllowedExtensions));
            }
        }

        string[] allowedMimeTypes;
        [DefaultValue(null)]
        public string[] AllowedMimeTypes
        {
            get { return allowedMimeTypes; }
            set
            {
                allowedMimeTypes = value;
                OnPropertyChanged(nameof(AllowedMimeTypes));
            }
        }

        /// <summary>
        /// Null means unset. PrepareFileCell copies the property's limit only then, and only when
        /// it is above 0: 2048 becomes 2048, while 0 leaves the cell null.
        /// </summary>
        int? maxFileSizeInKB;
        [DefaultValue(null)]
        public int? MaxFileSizeInKB
        {
            get { return maxFileSizeInKB; }
            set
            {
                maxFileSizeInKB = value;
                OnPropertyChanged(nameof(MaxFileSizeInKB));
            }
        }
    }
}
