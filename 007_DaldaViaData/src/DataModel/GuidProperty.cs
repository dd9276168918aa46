/*
 * Describes a model property that stores Guid values, reporting Guid or Guid? as its data type
 * depending on IsNullable. Convert normalises incoming values: Guid instances pass through, DBNull
 * becomes null, null is accepted only on nullable properties, and strings are parsed with
 * Guid.TryParse, with anything else throwing InvalidCastException. ValidateValue checks a value as
 * it is, without parsing strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Specifies a property on a model, containing a .NET Guid
    /// </summary>
    [DataContract]
    [DataType(typeof(Guid))]
    [FriendlyTypeName("Guid")]
    [Column(typeof(Guid))]
    [DefaultValue("00000000-0000-0000-0000-000000000000")]
    [JsonObject(MemberSerialization.OptIn)]
    public class GuidProperty : PersistedProperty
    {
        #region Construction
        public GuidProperty()
        {
        }

        public GuidProperty(GuidProperty element)
            : base(element)
        {
        }

        public GuidProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Nullability decides the CLR type: a nullable property reports Guid?, a non-nullable one
        /// Guid.
        /// </summary>
        public override Type DataType
        {
            get
            {
                if (IsNullable)
                    return typeof(Guid?);

                return typeof(Guid);
            }
        }

        public override object ClrDefaultValue
        {
            get
            {
                // The same default Guid is returned even for nullable properties.
                return new Guid();
            }
        }
        #endregion

        public override object Convert(object value)
        {
            // A boxed Guid? with a value is boxed as a plain Guid, so any Guid passes here on
            // either kind of property.
            if ((value is Guid && !IsNullable) || (value is Guid? && IsNullable))
                return value;

            // DBNull is treated as null and goes through the null checks below.
            if (value == DBNull.Value)
                value = null;

            if (value == null && IsNullable)
                return null;

            if (value == null && !IsNullable)
                throw new MemberNullException("Property is not nullable and therefore null cannot be assigned.");

            Guid outvalue;

            // Only strings are parsed; a string TryParse rejects falls through to the
            // InvalidCastException, as do other types such as integers.
            if (value != null && value is string && Guid.TryParse(value.ToString(), out outvalue))
            {
                return outvalue;
            }

            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, string.Format(CultureInfo.InvariantCulture, "Value cannot be converted to Guid"), new Type[0]));
        }

        public override bool ValidateValue(object value, out string errorMessage)
        {
            if (value == null && IsNullable)
            {
                errorMessage = null;
                return true;
            }

            // A boxed Guid passes; a Guid held as a string fails here even though Convert would
            // accept it, and null on a non-nullable property also fails.
            if ((value as Guid?).HasValue)
            {
                errorMessage = null;
                return true;
            }
            errorMessage = null;
            return false;
        }
    }
}
