using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Represents a property where the values are serialized as byte arrays.
    /// </summary>
    [DataType(typeof(byte[]))]
    [Column(typeof(byte[]), SizePropertyName = "MaxStorageSize")]
    [DefaultValue(new byte[] { })]
    [FriendlyTypeName("Binary")]
    [DataContract]
    [JsonObject(MemberSerialization.OptOut)]
    public class BinaryProperty : PersistedProperty
    {
        // Written into every header by Pack. Unpack rejects any other version, and headerless
        // content decodes as version 0, so changing this value makes both existing headed blobs
        // and headerless content unreadable.
        private const byte FormatVersion = 0;

        // int.MaxValue is the only allowed value outside 1 to 8000.
        private int maxStorageSize = int.MaxValue;
        private StorageType storageType;
        private ContentProcessing contentProcessing;

        private Guid originalParentElementGuid = Guid.Empty;
        private Guid originalElementGuid = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryProperty" /> class.
        /// </summary>
        public BinaryProperty()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryProperty" /> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public BinaryProperty(BinaryProperty element)
            : base(element)
        {
            // Goes through the setters, so the range checks run and change notifications fire. The
            // Original* getters resolve an unset source value to the source's parent or own guid,
            // so the copy keeps pointing at the source element rather than at itself. This needs
            // the source to have a Parent when its value is unset.
            MaxStorageSize = element.MaxStorageSize;
            StorageType = element.StorageType;
            ContentProcessing = element.ContentProcessing;
            OriginalParentElementGuid = element.OriginalParentElementGuid;
            OriginalElementGuid = element.OriginalElementGuid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryProperty"/> class.
        /// </summary>
        /// <param name="properties">An optional key-value pair list of initial property values to set</param>
        public BinaryProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {}

        /// <summary>
        /// Gets or sets the maximum allowed size of a single field content. The specified value has to be in the interval [1, 8000] or equal to <code>int.MaxValue</code>.
        /// </summary>
        /// <value>
        /// The maximum size of the storage.
        /// </value>
        /// <exception cref="System.ArgumentException">Value must be between 1 and 8000 or {0}.</exception>
        [SchemaDatabaseMapping(SchemaDatabaseColumn.PropertyLengthPrecision)]
        [DataMember]
        [JsonProperty]
        public int MaxStorageSize
        {
            get { return maxStorageSize; }
            set
            {
                if (value != int.MaxValue)
                {
                    // Zero, negative values and 8001 up to int.MaxValue - 1 are rejected.
                    if (value <= 0 || value > 8000)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Value must be between 1 and 8000 or {0}.", int.MaxValue));
                    }
                }

                maxStorageSize = value;

                OnPropertyChanged("MaxStorageSize");
            }
        }

        /// <summary>
        /// Gets or sets the storage type for the field, such as inline or out of line (FILESTREAM).
        /// </summary>
        /// <value>
        /// The type of the storage.
        /// </value>
        [DataMember]
        [JsonProperty]
        public StorageType StorageType
        {
            get
            {
                return storageType;
            }
            set
            {
                // Relies on InlineStorage and OutOfLineStorage being the lowest and highest
                // members, so values cast from other integers are rejected. A notification fires
                // only on a real change.
                if (((value < StorageType.InlineStorage) || (value > StorageType.OutOfLineStorage)))
                {
                    throw new ArgumentOutOfRangeException();
                }
                if (storageType != value)
                {
                    storageType = value;
                    OnPropertyChanged("StorageType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the content processing.
        /// </summary>
        /// <value>
        /// The content processing.
        /// </value>
        [DataMember]
        [JsonProperty]
        public ContentProcessing ContentProcessing
        {
            get
            {
                return contentProcessing;
            }
            set
            {
                // Relies on None and CompressAndEncrypt bounding the enum. The setting applies
                // only to content packed afterwards; stored content carries its own flags in its
                // header, and Unpack follows those.
                if ((value < ContentProcessing.None) || (value > ContentProcessing.CompressAndEncrypt))
                {
                    throw new ArgumentOutOfRangeException();
                }
                contentProcessing = value;
                OnPropertyChanged("ContentProcessing");
            }
        }

        /// <summary>
        /// Gets the data type of the property.
        /// </summary>
        /// <value>the data type.</value>
        public override Type DataType
        {
            get
            {
                return typeof(byte[]);
            }
        }

        /// <summary>
        /// Gets the CLR default value.
        /// </summary>
        /// <value>
        /// The CLR default value.
        /// </value>
        public override object ClrDefaultValue
        {
            // A fresh array on each read, so a caller writing into it cannot alter the default
            // seen by others.
            get { return new byte[0]; }
        }

        /// <summary>
        /// Gets or sets the original parent element unique identifier.
        /// </summary>
        /// <value>
        /// The original parent element unique identifier.
        /// </value>
        internal Guid OriginalParentElementGuid
        {
            get
            {
                // Guid.Empty means unset, and then the current parent stands in; Parent must be
                // set.
                if (originalParentElementGuid == Guid.Empty)
                {
                    return Parent.ElementGuid;
                }
                return originalParentElementGuid;
            }
            set { originalParentElementGuid = value; }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the original property.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        internal Guid OriginalElementGuid
        {
            get
            {
                // Guid.Empty means unset, and then this element's own guid stands in.
                if (originalElementGuid == Guid.Empty)
                {
                    return ElementGuid;
                }
                return originalElementGuid;
            }
            set { originalElementGuid = value; }
        }

        /// <summary>
        /// Converts the specified value to the data type of the property.
        /// </summary>
        /// <param name="value">The value to be converted.</param>
        /// <returns>The converted value. null is converted to System.DBNull.</returns>
        public override object Convert(object value)
        {
            // No type check here; ValidateValue does that.
            if (value == null)
            {
                return DBNull.Value;
            }
            return value;
        }

        /// <summary>
        /// Determines whether the value is valid for this property and sets the error message if necessary.
        /// </summary>
        /// <param name="value">The value to be validated.</param>
        /// <param name="errorMessage">The error message.</param>
        /// <returns>True if the value is valid; otherwise false</returns>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            // Null on a non-nullable property falls through and fails the type test below.
            if (value == null || value == DBNull.Value)
            {
                if (IsNullable)
                {
                    errorMessage = null;
                    return true;
                }
            }

            // A boxed Guid matches Guid? as well.
            if (value is byte[] || value is Guid?)
            {
                errorMessage = null;
                return true;
            }

            errorMessage = "value must be of type byte[].";
            return false;
        }

        /// <summary>
        /// Compresses the specified input bytes.
        /// </summary>
        /// <param name="source">The byte source array to compress.</param>
        /// <returns>
        /// The compressed byte array.
        /// </returns>
        internal static byte[] Compress(byte[] source)
        {
            using (MemoryStream memoryStream = new MemoryStream(source.Length))
            {
                // leaveOpen keeps memoryStream usable after the deflate stream closes. Close must
                // come before reading, since it writes the final deflate block.
                using (DeflateStream compressStream = new DeflateStream(memoryStream, CompressionMode.Compress, true))
                {
                    // input content into the stream
                    compressStream.Write(source, 0, source.Length);
                    compressStream.Flush();
                    compressStream.Close();

                    // write result into byte array
                    memoryStream.Flush();
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    byte[] compressedBytes = new byte[memoryStream.Length];
                    memoryStream.Read(compressedBytes, 0, compressedBytes.Length);
                    return compressedBytes;
                }
            }
        }

        /// <summary>
        /// Builds the content header.
        /// </summary>
        /// <param name="processingFlags">The processing flags.</param>
        /// <param name="formatVersion">The format version.</param>
        /// <returns></returns>
        internal static byte[] BuildHeader(ContentProcessing processingFlags, byte formatVersion)
        {
            StringBuilder headerString = new StringBuilder("TIC");
            // Keeps the first byte of the short, which is the low byte on little-endian machines.
            // One byte encodes to four Base64 characters ending in "==", and only the first two
            // are kept. Example: a flags value of 3 gives "Aw==" → "Aw" and version 0 gives "AA",
            // so the header is the 7 ASCII bytes "TICAwAA".
            headerString.Append(System.Convert.ToBase64String(BitConverter.GetBytes((short)processingFlags), 0, 1).Substring(0, 2));
            headerString.Append(System.Convert.ToBase64String(new byte[] { formatVersion }).Substring(0, 2));
            return Encoding.ASCII.GetBytes(headerString.ToString());
        }

        /// <summary>
        /// Decompresses a deflate byte stream and returns the uncompressed byte array.
        /// </summary>
        /// <param name="source">The compressed byte source to decompress.</param>
        /// <returns>
        /// The uncompressed byte array.
        /// </returns>
        internal static byte[] Decompress(byte[] source)
        {
            using (MemoryStream memoryStream = new MemoryStream(source, false))
            {
                using (DeflateStream decompressStream = new DeflateStream(memoryStream, CompressionMode.Decompress, false))
                {
                    // Twice the compressed length is only a starting capacity; the stream grows as
                    // needed.
                    MemoryStream outputStream = new MemoryStream((int)memoryStream.Length * 2);
                    try
                    {
                        int bytesRead;
                        byte[] localBuffer = new byte[4096];
                        while ((bytesRead = decompressStream.Read(localBuffer, 0, localBuffer.Length)) != 0)
                        {
                            outputStream.Write(localBuffer, 0, bytesRead);
                        }

                        outputStream.Flush();
                        outputStream.Seek(0, SeekOrigin.Begin);
                        byte[] decompressedBytes = new byte[outputStream.Length];
                        outputStream.Read(decompressedBytes, 0, decompressedBytes.Length);

                        return decompressedBytes;
                    }
                    finally
                    {
                        outputStream.Close();
                        outputStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the header.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="processingFlags">The processing flags.</param>
        /// <param name="formatVersion">The format version.</param>
        /// <returns></returns>
        internal static int DecodeHeader(byte[] header, out ContentProcessing processingFlags, out byte formatVersion)
        {
            int headerLength = 0;
            processingFlags = ContentProcessing.None;
            formatVersion = 0;

            // Content shorter than 7 bytes, without the "TIC" prefix, with invalid Base64, or with
            // a flags byte above CompressAndEncrypt gets header length 0, and the whole array
            // counts as payload.
            if (header.Length >= 7)
            {
                try
                {
                    string headerString = Encoding.ASCII.GetString(header, 0, 7);
                    // Format of the 7 byte header is as follows: 3 byte format code "TIC", following bytes are encoded in base 64 with trailing padding removed. At least for ASCII code, 
                    // there is no padding necessary for calculation, because the characters we are encoding (1 + 1) can be encoded in 3 byte - this is not applicable for UTF etc.

                    if (headerString.StartsWith("TIC", StringComparison.Ordinal))
                    {
                        // Appending "==" restores the padding dropped by BuildHeader, turning the
                        // two characters back into one byte.
                        byte processingFlagsField = System.Convert.FromBase64String(headerString.Substring(3, 2) + "==")[0];
                        if (processingFlagsField <= (byte)ContentProcessing.CompressAndEncrypt)
                        {
                            processingFlags = (ContentProcessing)processingFlagsField;
                            // The version is read only when the flags byte is in range; otherwise
                            // it stays 0.
                            formatVersion = System.Convert.FromBase64String(headerString.Substring(5, 2) + "==")[0];
                            headerLength = 7;
                        }
                    }
                }
                catch (DecoderFallbackException)
                {
                    // just don't use the header bytes and don't throw an error
                }
                catch (FormatException)
                {
                    // just don't use the header bytes and don't throw an error
                }
            }

            return headerLength;
        }

        /// <summary>
        /// Applies packing and encryption to the content
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="blobEncryptionKey">The key used for encryption.</param>
        protected internal virtual byte[] Pack(object content, byte[] blobEncryptionKey)
        {
            byte[] result = null;

            // Null and DBNull are stored as null, with no header.
            if (content == null || content == DBNull.Value)
            {
                return null;
            }

            // Only byte arrays are packed; any other type throws.
            if (!(content is byte[]))
            {
                throw new ArgumentException("content must be of type byte[]", "content");
            }

            byte[] binary = (byte[])content;
            // The header records the settings in force now. It is never compressed or encrypted,
            // so DecodeHeader can read it first.
            byte[] header = BuildHeader(ContentProcessing, FormatVersion);

            // Compression comes before encryption; Unpack undoes them in reverse order.
            if ((ContentProcessing & ContentProcessing.Compress) == ContentProcessing.Compress)
            {
                binary = Compress(binary);
            }

            if ((ContentProcessing & ContentProcessing.Encrypt) == ContentProcessing.Encrypt)
            {
                binary = EncryptionHelper.Encrypt(binary, blobEncryptionKey);
            }

            // The header is added even when no processing is set: 3 content bytes become 7 + 3 =
            // 10 stored bytes.
            result = new byte[header.Length + binary.Length];

            Array.ConstrainedCopy(header, 0, result, 0, header.Length);
            Array.ConstrainedCopy(binary, 0, result, header.Length, binary.Length);

            return result;
        }

        /// <summary>
        /// Reverses the processing and encryption the content is packed with if appropriate
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="blobEncryptionKey">The key used for decryption.</param>
        /// <returns></returns>
        /// <exception cref="BlobFormatException"></exception>
        protected internal virtual object Unpack(byte[] content, byte[] blobEncryptionKey)
        {
            if (content == null)
            {
                return null;
            }

            ContentProcessing processingFlags;
            byte formatVersion;

            // Processing follows the flags in the header, not the current ContentProcessing
            // setting.
            int headerLength = DecodeHeader(content, out processingFlags, out formatVersion);

            // Checked before any decryption or decompression. Headerless content reports version 0
            // and passes while FormatVersion is 0.
            if (formatVersion != FormatVersion)
            {
                throw new BlobFormatException(string.Format(CultureInfo.InvariantCulture, "This version does not support BLOB format version {0}", formatVersion));
            }

            byte[] unpackContent = new byte[content.Length - headerLength];
            Array.ConstrainedCopy(content, headerLength, unpackContent, 0, content.Length - headerLength);

            // Reverse of Pack: decrypt first, then decompress.
            if ((processingFlags & ContentProcessing.Encrypt) == ContentProcessing.Encrypt)
            {
                unpackContent = EncryptionHelper.Decrypt(unpackContent, blobEncryptionKey);
            }

            if ((processingFlags & ContentProcessing.Compress) == ContentProcessing.Compress)
            {
                unpackContent = Decompress(unpackContent);
            }

            return unpackContent;
        }

        /// <summary>
        /// Validates the specified messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="validateRecursively">if set to <c>true</c> [validate recursively].</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);
        }
    }
}
