namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    using DaldaVia.Common;

    /// <summary>
    /// Represents a property that holds text values.
    /// </summary>
    [DefaultValue("")]
    [DataType(typeof(string))]
    [Column(typeof(string), SizePropertyName = "MaxStorageSize")]
    [DataContract]
    [FriendlyTypeName("Text")]
    [JsonObject(MemberSerialization.OptIn)]
    public class TextProperty : PersistedProperty
    {
        [DataMember]
        [JsonIgnore]
        private bool isLocalized = false;

        /// <summary>
        /// Int32.MaxValue means no size limit; any other value must lie between 1 and 4000, as
        /// Validate checks.
        /// </summary>
        private int maxStorageSize = Int32.MaxValue;

        /// <summary>
        /// Creates a new <see cref="TextProperty"/>
        /// </summary>
        public TextProperty()
            : base()
        {
        }

        /// <summary>
        /// Creates a new <see cref="TextProperty"/>
        /// </summary>
        public TextProperty(TextProperty element)
            : base(element)
        {
            this.MaxStorageSize = element.MaxStorageSize;
            this.IsLocalized = element.IsLocalized;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TextProperty" /> class.
        /// </summary>
        public TextProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }
        
        /// <summary>
        /// Gets or sets the maximum storage in the database that SHOULD be reserved for the property value.
        /// </summary>
        [SchemaDatabaseMapping(SchemaDatabaseColumn.PropertyLengthPrecision)]
        [DataMember]
        [JsonProperty]
        public int MaxStorageSize
        {
            get
            {
                return this.maxStorageSize;
            }
            set
            {
                this.maxStorageSize = value;
                this.OnPropertyChanged("MaxStorageSize");
            }
        }

        /// <summary>
        /// Returns the <see cref="Type"/> of the property.
        /// </summary>
        public override Type DataType => typeof(string);

        /// <summary>
        /// Returns the clr default value of the property.
        /// </summary>
        public override object ClrDefaultValue => null;

        /// <summary>
        /// Localization support
        /// </summary>
        public bool IsLocalized
        {
            get { return isLocalized; }
            set
            {
                isLocalized = value;
                this.OnPropertyChanged("IsLocalized");
            }
        }

        /// <summary>
        /// Converts a value into a string.
        /// </summary>
        public override object Convert(object value)
        {
            // Null and DBNull both map to null; every other value is turned into text with
            // ToString.
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            return value.ToString();
        }

        /// <summary>
        /// Checks whether a value is a string that fits into the maximum storage size.
        /// </summary>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            // Check if null is allowed.
            if (value == null)
            {
                errorMessage = null;
                // Null passes here even when IsNullable is false; nullability is not checked by
                // this method.
                return true; // always true because all types support null.
            }

            // Make sure the type matches.
            string stringValue = value as string;

            if (stringValue != null)
            {
                // Check if size of value matches MaxStorageSize.
                if (stringValue.Length > this.MaxStorageSize)
                {
                    errorMessage = string.Format("String value for {0} is larger than the max storage size of this text property.", GetHumanReadableMemberPath());
                    return false;
                }

                errorMessage = null;
                return true;
            }

            // Non-string values are rejected, not converted; call Convert first to turn them into
            // text.
            errorMessage = string.Format("Value for {0} must be of type string or null.", GetHumanReadableMemberPath());
            return false;
        }

        /// <summary>
        /// Performs validation of the property.
        /// </summary>
        /// <param name="messages">A list of validation messages for the property.</param>
        /// <param name="validateRecursively">True if the called object should recursively validate all its subobjects, else false.</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            // The unlimited marker skips the range check; for example 4000 passes and 4001 or 0 is
            // reported.
            if (this.MaxStorageSize != Int32.MaxValue)
            {
                if (this.MaxStorageSize <= 0 || this.MaxStorageSize > 4000)
                {
                    messages.Add(new PropertyValidationMessage()
                    {
                        TypeName = GetType().Name,
                        PropertyName = "MaxStorageSize",
                        ErrorMessage = String.Format(CultureInfo.CurrentCulture, "Value must be between 1 and 4000 or {0}.", Int32.MaxValue)
                    });
                }
            }

            // Localized text properties must be nullable
            if (IsLocalized && !IsNullable)
            {
                messages.Add(new PropertyValidationMessage()
                {
                    TypeName = GetType().Name,
                    PropertyName = "IsNullable",
                    ErrorMessage = String.Format(CultureInfo.CurrentCulture, "Localized text properties must be nullable.")
                });
            }
        }
    }
}
