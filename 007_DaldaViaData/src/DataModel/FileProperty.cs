using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Defines a model property that models a Binary Snapshot value.
    /// </summary>
    [ColumnAttribute(typeof(byte[]), SizePropertyName = "MaxStorageSize")]
    [DefaultValue(new byte[] { })]
    [FriendlyTypeName("Binary")]
    [DataContract]
    [DataType(typeof(byte[]))]
    public class FileProperty : BinaryProperty
    {
        /// <summary>The column name for the file name.</summary>
        private string fileNameColumn;

        /// <summary>The column name for the MIME type.</summary>
        private string fileMimeTypeColumn;

        /// <summary>The column name for the file size.</summary>
        private string fileSizeColumn;

        /// <summary>The maximum file size in KB.</summary>
        private long maxFileSizeInKB;

        /// <summary>The allowed MIME types.</summary>
        private IEnumerable<string> allowedMimeTypes;

        /// <summary>The allowed file extensions.</summary>
        private IEnumerable<string> allowedExtensions;

        /// <summary>
        /// Create an instance of the FileProperty class.
        /// </summary>
        public FileProperty()
        {
        }

        /// <summary>
        /// Create a copied instance of the FileProperty class from the provided element.
        /// </summary>
        public FileProperty(FileProperty element)
            : base(element)
        {
          FileNameColumn = element.FileNameColumn;
          FileMimeTypeColumn = element.FileMimeTypeColumn;
          FileSizeColumn = element.FileSizeColumn;
          this.MaxFileSizeInKB= element.MaxFileSizeInKB;
          // The copy holds the same AllowedMimeTypes and AllowedExtensions sequence objects as the
          // source. A mutable collection changed through one element is seen by the other.
          this.AllowedMimeTypes = element.AllowedMimeTypes;
          this.AllowedExtensions = element.AllowedExtensions;
        }

        /// <summary>Initializes a new instance of the <see cref="T:DaldaVia.Data.DataModel.FileProperty"></see> class
        /// from a user factory.</summary>
        /// <param name="properties">The properties for the file property.</param>
        public FileProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #region Public properties

        /// <summary>The column name for the Filename.</summary>
        [DataMember]
        [JsonProperty]
        public string FileNameColumn
        {
            get { return this.fileNameColumn; }
            set
            {
                // Only the name is stored here. Whether the entity has such a property, and of
                // which type, is checked in Validate.
                this.fileNameColumn = value;
                this.OnPropertyChanged("FileNameColumn");
            }
        }

        /// <summary>The column name for the Mimetype.</summary>
        [DataMember]
        [JsonProperty]
        public string FileMimeTypeColumn
        {
            get { return this.fileMimeTypeColumn; }
            set
            {
                this.fileMimeTypeColumn = value;
                this.OnPropertyChanged("FileMimeTypeColumn");
            }
        }


        /// <summary>The column name for the Filesize.</summary>
        [DataMember]
        [JsonProperty]
        public string FileSizeColumn
        {
            get { return this.fileSizeColumn; }
            set
            {
                this.fileSizeColumn = value;
                this.OnPropertyChanged("FileSizeColumn");
            }
        }

        /// <summary>The maximum file size in KB</summary>
        [DataMember]
        [JsonProperty]
        public long MaxFileSizeInKB
        {
            get { return this.maxFileSizeInKB; }
            set
            {
                // No range check is made here. A negative limit is reported only by Validate, and
                // only when FileSizeColumn is set.
                this.maxFileSizeInKB = value;
                this.OnPropertyChanged("MaxFileSizeInKB");
            }
        }

        /// <summary>The MIME types that are allowed for this property.</summary>
        [DataMember]
        [JsonProperty]
        public IEnumerable<string> AllowedMimeTypes
        {
           get { return this.allowedMimeTypes; }
            set
            {
                this.allowedMimeTypes = value;
                this.OnPropertyChanged("AllowedMimeTypes");
            }
        }

        /// <summary>The file extensions that are allowed for this property.</summary>
        [DataMember]
        [JsonProperty]
        public IEnumerable<string> AllowedExtensions
        {
            get { return this.allowedExtensions; }
            set
            {
                this.allowedExtensions = value;
                this.OnPropertyChanged("AllowedExtensions");
            }
        }

        /// <summary>
        /// Gets the <see cref="T:System.Type"></see> that represents the data type for the property.
        /// </summary>
        /// <returns>The <see cref="T:System.Type"></see> of the data type for the property.</returns>
        public override Type DataType
        {
            get
            {
                // Unlike NumericProperty, the type does not depend on nullability, because byte[]
                // is already a reference type.
                return typeof(byte[]);
            }
        }

        /// <summary>
        /// Gets the default value to display in the UI upon creating a new entity object.
        /// </summary>
        /// <returns>The expected default value of the property.</returns>
        public override object ClrDefaultValue
        {
            // A new zero-length array is returned on each call, matching the empty byte[] in the
            // DefaultValue attribute.
            get { return new byte[0]; }
        }
        #endregion

        /// <summary>Validates the internal state of the current instance.</summary>
        /// <param name="messages">A list of validation messages that will be populated to. If the validation succeeds, this list will be <c>null</c>.</param>
        /// <param name="validateRecursively">Value indicating whether to validate complex properties recursively.</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            bool messagesWereNull = messages == null;
            if (messagesWereNull)
            {
                messages = new List<PropertyValidationMessage>();
            }

            // Once any column name is set, the parent must be a ModelEntity. Otherwise the cast
            // yields null and parent is dereferenced below without a check.
            var parent = this.Parent as ModelEntity;

            if (!string.IsNullOrEmpty(this.FileNameColumn))
            {
                // Each column produces at most one message: it is either missing from the parent
                // entity, or present with the wrong property type. Both tests use Contains, so
                // they are mutually exclusive.
                if (!parent.Properties.Contains(this.FileNameColumn))
                {
                    messages.Add(
                    new PropertyValidationMessage()
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "FileNameColumn",
                        ErrorMessage = string.Format(
                      CultureInfo.InvariantCulture,
                            string.Format(
                          "The model entity '{0}' does not contain a property with name '{1}' although the FileNameColumn property is set.",
                          parent.Name,
                          this.FileNameColumn), new object[0]),
                    });
                }

                // The file name column must reference a TextProperty on the same entity. The
                // lookup is by property name.
                if (parent.Properties.Contains(this.FileNameColumn) && !(parent.Properties[this.FileNameColumn] is TextProperty))
                {
                    messages.Add(
                                        new PropertyValidationMessage()
                                        {
                                            TypeName = this.GetType().Name,
                                            PropertyName = "FileNameColumn",
                                            ErrorMessage = string.Format(
                              CultureInfo.InvariantCulture,
                            string.Format(
                                "The property '{0}' must be of type TextProperty.", this.FileNameColumn),
                            new object[0])
                                        });
                }
            }

            if (!string.IsNullOrEmpty(this.FileMimeTypeColumn))
            {
                if (!parent.Properties.Contains(this.FileMimeTypeColumn))
                {
                    messages.Add(
                    new PropertyValidationMessage()
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "FileMimeTypeColumn",
                        ErrorMessage = string.Format(
                      CultureInfo.InvariantCulture,
                            string.Format(
                          "The model entity '{0}' does not contain a property with name '{1}' although the FileMimeTypeColumn property is set.",
                          parent.Name,
                          this.FileMimeTypeColumn), new object[0]),
                    });
                }

                // The MIME type column follows the same rule as the file name column and must be a
                // TextProperty.
                if (parent.Properties.Contains(this.FileMimeTypeColumn) && !(parent.Properties[this.FileMimeTypeColumn] is TextProperty))
                {
                    messages.Add(
                                        new PropertyValidationMessage()
                                        {
                                            TypeName = this.GetType().Name,
                                            PropertyName = "FileMimeTypeColumn",
                                            ErrorMessage = string.Format(
                              CultureInfo.InvariantCulture,
                            string.Format(
                                "The property '{0}' must be of type TextProperty.", this.FileMimeTypeColumn),
                            new object[0])
                                        });
                }
            }
          
            if (!string.IsNullOrEmpty(this.FileSizeColumn))
            {
                if (!parent.Properties.Contains(this.FileSizeColumn))
                {
                    messages.Add(
                    new PropertyValidationMessage()
                    {
                        TypeName = this.GetType().Name,
                        PropertyName = "FileSizeColumn",
                        ErrorMessage = string.Format(
                      CultureInfo.InvariantCulture,
                            string.Format(
                          "The model entity '{0}' does not contain a property with name '{1}' although the FileSizeColumn property is set.",
                          parent.Name,
                          this.FileSizeColumn), new object[0]),
                    });
                }

                // The size column must reference a NumericProperty rather than a TextProperty.
                if (!string.IsNullOrEmpty(this.FileSizeColumn) && (parent.Properties.Contains(this.FileSizeColumn) && !(parent.Properties[this.FileSizeColumn] is NumericProperty)))
                {
                    messages.Add(
                                        new PropertyValidationMessage()
                                        {
                                            TypeName = this.GetType().Name,
                                            PropertyName = "FileSizeColumn",
                                            ErrorMessage = string.Format(
                              CultureInfo.InvariantCulture,
                            string.Format(
                                "The property '{0}' must be of type NumericProperty.", this.FileSizeColumn),
                            new object[0])
                                        });
                }

                // The size limit is checked only when FileSizeColumn is set. Zero is accepted, and
                // negative values are reported under MaxFileSizeInKB.
                if (this.MaxFileSizeInKB < 0)
                {
                    messages.Add(
                        new PropertyValidationMessage()
                        {
                            TypeName = this.GetType().Name,
                            PropertyName = "MaxFileSizeInKB",
                            ErrorMessage = string.Format(
                        CultureInfo.InvariantCulture,
                            "The MaxFileSizeInKB property must be greater or equal to 0.",
                        new object[0])
                        });
                }
            }

            if (messagesWereNull && messages.Count == 0)
            {
                messages = null;
            }


        }
    }
}
