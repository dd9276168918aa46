using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.DataModel
{
    [DataContract,
        JsonObject(MemberSerialization = MemberSerialization.OptIn),
        FriendlyTypeName("DateTime"),
        DefaultValue(typeof(DateTime)),
        DataType(typeof(DateTime)),
        Column(typeof(DateTime), PrecisionPropertyName = "FractionalSecondsPrecision")]
    public class DateTimeProperty : DateProperty
    {
        private int fractionalSecondsPrecision;
        private bool showTime;

        public DateTimeProperty()
        {
        }

        /// <summary>
        /// Copies the precision, format pattern and time flag on top of what the base copy
        /// constructor carries over, so the clone validates and renders like the source.
        /// </summary>
        public DateTimeProperty(DateTimeProperty element)
            : base(element)
        {
            this.FractionalSecondsPrecision = element.FractionalSecondsPrecision;
            this.FormatPattern = element.FormatPattern;
            this.ShowTime = element.ShowTime;
        }

        public DateTimeProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        /// <summary>
        /// Gets or sets the amount fractions of seconds to be saved in the database.
        /// </summary>
        /// <remarks>
        /// Used for CLR type DateTime
        /// </remarks>
        [SchemaDatabaseMapping((SchemaDatabaseColumn.PropertyLengthPrecision)),
            DataMember,
            JsonProperty]
        public int FractionalSecondsPrecision
        {
            get { return fractionalSecondsPrecision; }
            set
            {
                // No range check here; values outside 0 to 7 are accepted and only reported later
                // by Validate.
                fractionalSecondsPrecision = value;
                OnPropertyChanged("FractionalSecondsPrecision");
            }
        }

        /// <summary>
        /// Gets or sets whether a date is shown with or without time.
        /// </summary>
        /// <remarks>
        /// Default value: false
        /// </remarks>
        [DataMember,
            JsonProperty]
        public bool ShowTime
        {
            get { return showTime; }
            set
            {
                showTime = value;
                OnPropertyChanged("ShowTime");
            }
        }

        /// <summary>
        /// The CLR-type of the type
        /// </summary>
        /// <remarks>
        /// Used for CLR type <see cref="Nullable"/> <see cref="DateTime"/>
        /// </remarks>
        public override Type DataType
        {
            get
            {
                // A nullable property maps to Nullable<DateTime> so a missing value can be stored
                // as null rather than a default date.
                if (this.IsNullable)
                {
                    return typeof(Nullable<DateTime>);
                }
                return typeof(DateTime);
            }
        }

        /// <summary>
        /// Default value (.NET object)for a <see cref="ModelProperty"/> object
        /// of this type
        /// </summary>
        /// <remarks>
        /// Used for CLR type <see cref="Nullable"/> <see cref="DateTime"/>
        /// </remarks>
        public override object ClrDefaultValue
        {
            get
            {
                // Today at midnight with an unspecified kind, so the default carries no local or
                // UTC meaning when it is persisted or compared.
                return DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            }
        }

        /// <summary>
        /// Converts an object to the corresponding CLR-type <see cref="Nullable"/> <see cref="DateTime"/>
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <returns>The object converted to the correct type</returns>
        public override object Convert(object value)
        {
            // A boxed DateTime is returned unchanged, even when the property is not nullable.
            if (value is DateTime)
            {
                return value;
            }

            // A database null always converts to null, whether or not the property is nullable.
            if (value == DBNull.Value)
            {
                return null;
            }

            if (value == null && this.IsNullable)
            {
                return null;
            }

            // A null is rejected only for non-nullable properties; the nullable case has already
            // returned above.
            if (value == null && !this.IsNullable)
            {
                throw new MemberNullException("Null cannot be assigned to DateTime as the property is not marked nullable!");
            }

            // A value whose text is empty, such as an empty string, yields null even when the
            // property is not nullable.
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return null;
            }

            // Parsing uses the invariant culture, so text like "2020-01-31 13:45" reads the same
            // whatever the user's regional settings are.
            return System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Validates if the given object <paramref name="value"/> can be
        /// set as the value of <see cref="DbParameter.Value"/>
        /// in conjunction with this instance of <see cref="ModelProperty"/> object
        /// </summary>
        /// <param name="value">The object to validate</param>
        /// <param name="errorMessage">Set in case errors were found</param>
        /// <returns>True if no errors were found.</returns>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            // For a nullable property null is valid at once, before any type or range check.
            if (value == null && IsNullable)
            {
                errorMessage = null;
                return true;
            }

            // A boxed DateTime also matches this test, so plain and nullable dates take the same
            // path; a null on a non-nullable property fails it and falls through to the type
            // error.
            if (value is DateTime?)
            {
                DateTime? date = (DateTime?)value;

                // Only the lower bound MinValue is enforced here; the message still names
                // DateTime.MaxValue as the upper end of the range.
                if (date >= MinValue)
                {
                    errorMessage = null;
                    return true;
                }

                errorMessage = string.Format(DaldaVia.Data.Properties.Resource.EntityObject_DateTimeTooSmall, GetHumanReadableMemberPath(), MinValue.ToString("g"), DateTime.MaxValue.ToString("g"));
                return false;
            }

            errorMessage = string.Format("Value for {0} must be of type DateTime.", GetHumanReadableMemberPath());
            return false;
        }

        /// <summary>
        /// Basic validation of the structure of members residing in this type, or
        /// validates a specific member instance.
        /// </summary>
        /// <remarks>
        /// This method does not validate the actual data in <see cref="EntityObject"/>-instances.
        /// </remarks>
        /// <param name="messages"></param>
        /// <param name="validateRecursively"></param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            // The base checks run first, so their messages come before the precision message in
            // the list.
            base.Validate(ref messages, validateRecursively);

            // Seven is the largest precision accepted, which matches the 100-nanosecond tick
            // resolution of DateTime.
            if (this.FractionalSecondsPrecision < 0 || this.FractionalSecondsPrecision > 7)
            {
                messages.Add(new PropertyValidationMessage
                {
                    TypeName = GetType().Name,
                    PropertyName = "FractionalSecondsPrecision",
                    ErrorMessage = "Value must be between 0 and 7."
                });
            }
        }
    }
}
