/*
 * Date-only persisted property: values are DateTimes whose time of day must be exactly midnight,
 * with kind forced to Unspecified. Convert turns incoming values (DateTime, DBNull, null, strings)
 * into that form or throws. ValidateValue reports the same rules plus a lower bound as error text
 * instead of throwing. Validate checks that a non-empty default expression evaluates to midnight.
 * Nullability from the base class decides the CLR type and whether null is accepted, and the
 * setters of Precision and FormatPattern raise property-changed notifications.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Data.Properties;

namespace DaldaVia.Data.DataModel
{
    [DataType(typeof(DateTime))]
    [Column(typeof(DateTime), PrecisionPropertyName = "Precision")]
    [DefaultValue(typeof(DateTime))]
    [DataContract]
    [FriendlyTypeName("Date")]
    [JsonObject(MemberSerialization.OptIn)]
    public class DateProperty : PersistedProperty
    {
        #region constants

        /// <summary>
        /// Lower bound checked in ValidateValue; it is the same date as SqlDateTime.MinValue.
        /// </summary>
        protected static readonly DateTime MinValue = new DateTime(1753, 1, 1);
        #endregion

        #region privatee fields

        private int precision;
        private string formatPattern;
        
        #endregion

        #region Constructors

        public DateProperty()
        {
        }

        /// <summary>
        /// Copies the base state first, then the two date settings through their setters, so change
        /// notifications fire.
        /// </summary>
        public DateProperty(DateProperty element)
            : base(element)
        {
            FormatPattern = element.FormatPattern;
            Precision = element.Precision;
        }

        public DateProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #endregion

        #region Properties

        [SchemaDatabaseMapping(SchemaDatabaseColumn.PropertyLengthPrecision)]
        [DataMember]
        [JsonProperty]
        public int Precision
        {
            get { return 0; }
            
            set
            {
                precision = value;
                OnPropertyChanged("Precision");
            }
        }

        [DataMember]
        [JsonProperty]
        public string FormatPattern
        {
            get { return formatPattern; }
            set
               {
                   formatPattern = value;
                   OnPropertyChanged("FormatPattern");
               }
        }

        public override Type DataType
        {
            get
            {
                if (IsNullable)
                {
                    return typeof(Nullable<DateTime>);
                }
                return typeof(DateTime);
            }
        }

        /// <summary>
        /// Today at midnight, the same value Default.GetValue&lt;DateTime&gt; produces, so it
        /// already meets the midnight rule.
        /// </summary>
        public override object ClrDefaultValue { get { return DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified); } }

        #endregion

        /// <summary>
        /// Order matters: a midnight DateTime returns early, and DBNull or empty-string input maps
        /// to null even for non-nullable properties; only a plain null checks IsNullable. Anything
        /// else goes through invariant-culture Convert.ToDateTime, so a DateTime with a time part,
        /// or a string holding a date plus 14:30, reaches the final check and throws
        /// InvalidCastException.
        /// </summary>
        public override object Convert(object value)
        {
            if (value is DateTime)
            {
                var convertedDateTime = (DateTime)value;
                if (convertedDateTime.TimeOfDay.Ticks == 0)
                {
                    return DateTime.SpecifyKind((DateTime)value, DateTimeKind.Unspecified);
                }
            }

            if (value == DBNull.Value)
            {
                return null;
            }

            if (value == null && IsNullable)
            {
                return null;
            }

            if (value == null && !IsNullable)
            {
                throw new MemberNullException("Null cannot be assigned to DateTime as the property is not marked nullable!");
            }

            // value cannot be null here, because both null cases returned or threw above.
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return null;
            }

            var convertedValue = DateTime.SpecifyKind(System.Convert.ToDateTime(value, CultureInfo.InvariantCulture), DateTimeKind.Unspecified);
            if (convertedValue.TimeOfDay.Ticks != 0)
            {
                throw new InvalidCastException("Cannot assign DateTime to a Date property. Date properties do not support time other than 00:00:00");
            }

            return convertedValue;
        }

        /// <summary>
        /// Reports instead of throwing. Null passes only when nullable. A non-nullable null, or any
        /// non-DateTime such as a string, fails the type check because 'as DateTime?' yields no
        /// value for it. A DateTime fails if it has a time part or is before MinValue.
        /// </summary>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            if (value == null && IsNullable)
            {
                errorMessage = null;
                return true;
            }
            DateTime? val = value as DateTime?;

            if (val.HasValue)
            {
                if (val.Value.TimeOfDay.Ticks != 0)
                {
                    // -> does not really makes sense to be converted
                    errorMessage = string.Format("Cannot assign DateTime to the date property {0}. Date properties do not support time other than 00:00:00.",
                                                 GetHumanReadableMemberPath());
                    return false;
                }

                if (val.Value < MinValue)
                {
                    errorMessage = string.Format(Resource.EntityObject_DateTimeTooSmall, GetHumanReadableMemberPath(),
                                                 MinValue.ToString("d"),
                                                                 DateTime.MaxValue.ToString("d"));
                    return false;
                }
            }
            else
            {
                errorMessage = string.Format("Value for {0} must be of type DateTime.", GetHumanReadableMemberPath());
                return false;
            }
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// Runs the base checks first. Then, for a non-empty default expression, it evaluates the
        /// compiled default with null arguments and adds a message if the result has a time part.
        /// The check is skipped when the instance is a DateTimeProperty. Any exception, including a
        /// failed cast of a non-DateTime result, is only logged and adds no message.
        /// </summary>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            // - VALIDATE DefaultValueExpression
            base.Validate(ref messages, validateRecursively);

            if (DefaultValueExpression != null && DefaultValueExpression.Length > 0)
            {
                try
                {
                    if (!(this is DateTimeProperty))
                    {
                        var value = (DateTime)CompiledDefaultValue.Function(null, null, null);
                        
                        var dtValue = DateTime.SpecifyKind(System.Convert.ToDateTime(value, CultureInfo.InvariantCulture), DateTimeKind.Unspecified);
                        if (dtValue.TimeOfDay.Ticks != 0)
                        {
                            var msg = new PropertyValidationMessage { TypeName = GetType().Name,
                                                                            PropertyName="DefaultValueExpression",
                                                                            ErrorMessage = string.Format(CultureInfo.InvariantCulture,
                                                                                "Cannot assing DateTime to a Date property. Date properties do not support time other than 00:00:00.",
                                                                                Name)};
                            messages.Add(msg);

                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, string.Format("Could not evaluate expression '{0}'\n{1}", DefaultValueExpression, ex.Message));
                    // the validation of the DefaultValue is done on the client side
                }
            }
        }
    }
}
