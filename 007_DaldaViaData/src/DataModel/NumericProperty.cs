using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using DaldaVia.Data.Properties;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Defines a numeric value with a precision and scale.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed")]
    [ColumnAttribute(typeof(decimal), PrecisionPropertyName = "Precision", ScalePropertyName = "Scale")]
    [DefaultValue(0)]
    [FriendlyTypeName("Numeric")]
    [DataType(typeof(decimal))]
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class NumericProperty : PersistedProperty
    {
        /// <summary>
        /// Create an instance of the NumericProperty class.
        /// </summary>
        public NumericProperty()
        {
        }

        /// <summary>
        /// Create a copied instance of the NumericProperty class from the provided element.
        /// </summary>
        public NumericProperty(NumericProperty element)
            : base(element)
        {
            this.Precision = element.Precision;
            this.Scale = element.Scale;
            this.FormatPattern = element.FormatPattern;
        }

        /// <summary>Initializes a new instance of the <see cref="T:DaldaVia.Data.DataModel.NumericProperty"></see> class
        /// from a user factory.</summary>
        /// <param name="properties">The properties for the numeric property.</param>
        public NumericProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #region Public properties

        /// <summary>Gets or sets the total length of the numeric value for the column.</summary>
        [SchemaDatabaseMapping(SchemaDatabaseColumn.PropertyLengthPrecision)]
        [DataMember]
        [JsonProperty]
        public int Precision
        {
            // Precision defaults to 18 and Scale to 0, and both defaults pass Validate.
            get { return this.precision; }
            set
            {
                this.precision = value;
                this.OnPropertyChanged("Precision");
            }
        }

        /// <summary>Gets or sets the number of numbers right to the decimal point.</summary>
        [SchemaDatabaseMapping(SchemaDatabaseColumn.PropertyScale)]
        [DataMember]
        [JsonProperty]
        public int Scale
        {
            get { return this.scale; }
            set
            {
                this.scale = value;
                this.OnPropertyChanged("Scale");
            }
        }
		
        /// <summary>Gets or sets the number format in which the column is displayed</summary>
        [DataMember]
        [JsonProperty]
        public string FormatPattern
        {
            get { return this.formatPattern; }
            set
            {
                this.formatPattern = value;
                this.OnPropertyChanged("FormatPattern");
            }
        }
		
        /// <summary>Returns the CLR data type for this property.</summary>
        /// <returns>The CLR data type for this property.</returns>
        public override Type DataType
        {
            get
            {
                // Nullable properties report decimal? so null can be held. ClrDefaultValue stays
                // zero either way.
                if( this.IsNullable)
                    return typeof(decimal?);

                return typeof(decimal);
            }
        }

        /// <summary>
        /// Gets the default value to display in the UI upon creating a new entity object.
        /// </summary>
        /// <returns>The expected default value of the property.</returns>
        public override object ClrDefaultValue
        {
            get { return decimal.Zero; }
        }
        #endregion

        /// <summary>Converts the given value to the proper CLR type.</summary>
        /// <param name="value">The value to be converted and validated.</param>
        public override object Convert(object value)
        {
           // DBNull is tested first, so it becomes null even when the property is not nullable.
           if(value == DBNull.Value)
              return null;

           if (value == null && this.IsNullable)
              return null;

           if (value == null && this.IsNullable == false)
              throw new MemberNullException(string.Format(
                  CultureInfo.InvariantCulture,
                  "Null cannot be assigned to decimal as the property is not marked nullable!", new object[0]));

           // An empty string yields null whatever IsNullable says.
           if ( value == null || string.IsNullOrEmpty(value.ToString())) 
              return null;

            // Invariant culture means "12.5" is read with '.' as the decimal separator, regardless
            // of the current culture.
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Checks whether a NumericProperty's value is convertible to SqlDecimal and repects the property's Precision and Scale settings.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="errorMessage">
        /// The error message.
        /// </param>
        /// <returns>
        /// <c>true</c> if the value is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            if (value == null && this.IsNullable)
            {
                errorMessage = null;
                return true;
            }

            // The as-cast yields null for anything other than a boxed decimal. An int, a double, a
            // string, or a null for a non-nullable property all end at the "must be of type
            // Decimal" message.
            Nullable<decimal> castedValue = value as Nullable<decimal>;
            if (castedValue.HasValue)
            {
                try
                {
                    // The converted result is discarded. The call only tests whether the value
                    // fits Precision and Scale, throwing SqlTruncateException when it does not.
                    SqlDecimal.ConvertToPrecScale(castedValue.Value, this.Precision, this.Scale);
                }
                catch (SqlTruncateException)
                {
                   //Try to calculate allowed Range
                   try
                   {
                      decimal maxScale = decimal.One;
                      decimal defaultValue;
                      
                      for (int i = 0; i < this.Precision; i++)
                      {
                         maxScale = maxScale * 10;
                      }
                      
                      defaultValue = decimal.One;
                      
                      for (int i = 0; i < this.Scale; i++)
                      {
                         defaultValue = defaultValue * 10;
                      }
                      
                      // This gives the largest magnitude that fits, (10^Precision - 1) / 10^Scale.
                      // For example, Precision 5 and Scale 2 give 99999 / 100 = 999.99, reported
                      // as the range -999.99 to 999.99.
                      maxScale = (maxScale - 1) / defaultValue;

                      errorMessage = string.Format(Resource.EntityObject_NumericTruncation, this.GetHumanReadableMemberPath(), -maxScale, maxScale);
                      return false;
                   }
                   catch
                   {
                      errorMessage = string.Format(CultureInfo.CurrentCulture, "Value for {0} does not fit Precision {1} and Scale {2}.", this.GetHumanReadableMemberPath(), this.Precision, this.Scale);
                      return false;
                      
                   }
                }

                errorMessage = null;
                return true;
            }

            errorMessage = string.Format("Value for {0} must be of type Decimal.", this.GetHumanReadableMemberPath());
            return false;
        }

        /// <summary>Validates the internal state of the current instance.</summary>
        /// <param name="messages">A list of validation messages that will be populated to. If the validation succeeds, this list will be <c>null</c>.</param>
        /// <param name="validateRecursively">Value indicating whether to validate complex properties recursively.</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            // Precision must be 1 to 38, the range SqlDecimal supports, so ValidateValue can hand
            // it to SqlDecimal.ConvertToPrecScale.
            if (this.Precision <= 0 || this.Precision > 38 )
            {
                messages.Add(
                                    new PropertyValidationMessage()
                                    {
                                        TypeName = this.GetType().Name,
                                        PropertyName = "Precision",
                      ErrorMessage = string.Format(CultureInfo.CurrentCulture, "Value must be between 1 and 38.")
                                    });
            }

         // Scale may equal Precision, with all digits after the point, but must never exceed it.
         if (this.Scale < 0 || this.Scale > 38 || this.Scale > this.Precision)
            {
                messages.Add(
                                    new PropertyValidationMessage()
                                    {
                                        TypeName = this.GetType().Name,
                                        PropertyName = "Scale",
                      ErrorMessage = string.Format(CultureInfo.CurrentCulture, "Value must be between 0 and 38 and smaller than or equal to Precision ({0}).", this.Precision.ToString(CultureInfo.InvariantCulture))
                                    });
            }

            try
            {
            // A sample value is formatted only to see whether the pattern throws. A null or empty
            // pattern uses the general format and passes.
            decimal sample = 1.34m;
            string formattedSample = sample.ToString(this.FormatPattern);
            }
            catch
            {
                messages.Add(
                            new PropertyValidationMessage()
                            {
                                TypeName = this.GetType().Name,
                                PropertyName = "FormatPattern",
                                ErrorMessage = string.Format(CultureInfo.CurrentCulture, "NumberFormat " + this.FormatPattern + " is not a valid decimal Format.")
                            });
            }

        }
	
		#region Private members

        /// <summary>The precision for the column value.</summary>
        private int precision = 18;

        /// <summary>The scale for the column value.</summary>
        private int scale;

        /// <summary>The number fomat for the column value.</summary>
        private string formatPattern;
		#endregion
    }
}
