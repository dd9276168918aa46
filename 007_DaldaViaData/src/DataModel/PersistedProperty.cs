using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DaldaVia.Data.JsonConverters;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    ///     Abstract base class for all properties that are serialized into the database.
    /// </summary>
    [DataContract]
    public abstract class PersistedProperty :
        ModelProperty
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="PersistedProperty" /> class.
        /// </summary>
        protected PersistedProperty()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="PersistedProperty" /> class.
        /// </summary>
        /// <param name="element">The property.</param>
        protected PersistedProperty(PersistedProperty element)
            : base(element)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="PersistedProperty" /> class.
        /// </summary>
        /// <param name="properties">The properties.</param>
        protected PersistedProperty(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        /// <summary>
        ///     Gets or sets the validation script.
        /// </summary>
        /// <value>The validation script.</value>
        [DataMember]
		[Obsolete]
		public string ValidationScript
		{
			// The member stays in the data contract, but reads always return null and assigned
			// values are discarded.
			get { return null; }
			set { }
		}

		/// <summary>
		///     Gets the storage column.
		/// </summary>
		/// <value>The storage column.</value>
		[JsonIgnore]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
            MessageId = "System.String.Format(System.String,System.Object,System.Object,System.Object)",
            Justification = "It is not related to any UI")]
        public StorageColumn StorageColumn
        {
            get
            {
                // Only a BinaryProperty can live in the blob store. Its column then holds a Guid,
                // and size, precision and scale are not applied.
                var isOnBlob = false;

                var p = this as BinaryProperty;
                if (p != null)
                {
                    isOnBlob = p.StorageType == StorageType.BlobStore;
                }

                // The first ColumnAttribute is used, including inherited ones. A property type
                // without any ColumnAttribute makes First() throw InvalidOperationException.
                var attrib =
                    GetType().GetCustomAttributes(typeof (ColumnAttribute), true).Cast<ColumnAttribute>().First();

                var localizedText = this as TextProperty;
                var isLocalized = localizedText != null && localizedText.IsLocalized;

                // The column is created without an owning entity and is mapped to this property's
                // name only.
                var column = new StorageColumn(Name, isOnBlob ? typeof(Guid) : attrib.DataType, Ownership, null, isLocalized);
                column.EntityObjectProperties.Add(Name);
                // Size, precision and scale are read by reflection from the property named in the
                // attribute, which must exist on the concrete type. Precision or scale values
                // above 255 make Convert.ToByte throw OverflowException.
                if (!string.IsNullOrEmpty(attrib.SizePropertyName) && !isOnBlob)
                {
                    column.Size =
                        System.Convert.ToInt32(GetType().GetProperty(attrib.SizePropertyName).GetValue(this, null), CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(attrib.PrecisionPropertyName) && !isOnBlob)
                {
                    column.Precision =
                        System.Convert.ToByte(GetType().GetProperty(attrib.PrecisionPropertyName).GetValue(this, null), CultureInfo.InvariantCulture);
                }
                if (!string.IsNullOrEmpty(attrib.ScalePropertyName) && !isOnBlob)
                {
                    column.Scale =
                        System.Convert.ToByte(GetType().GetProperty(attrib.ScalePropertyName).GetValue(this, null), CultureInfo.InvariantCulture);
                }
                column.IsStoredOnBlobStorage = isOnBlob;
                return column;
            }
        }
    }
}
