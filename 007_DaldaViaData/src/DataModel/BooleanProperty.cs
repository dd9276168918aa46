/*
 * Models a true/false property whose values are bool, or bool? when the property is nullable.
 * Convert turns incoming values into that form, while ValidateValue only checks values that
 * already have that type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Describes a property of a ModelEntity that can be either true or false. It will be a bit in the database.
    /// </summary>
    [DataType(typeof(bool))]
    [Column(typeof(bool))]
    [DefaultValue(false)]
    [DataContract]
    [FriendlyTypeName("Boolean")]
    [JsonObject(MemberSerialization.OptIn)]
    public class BooleanProperty : PersistedProperty
    {
        /// <summary>
        /// Creates a new BooleanProperty.
        /// </summary>
        public BooleanProperty()
        {
        }

        public BooleanProperty(BooleanProperty element) : base(element)
        {
        }

        public BooleanProperty(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        /// <summary>
        /// IsNullable alone decides the CLR type: bool? when nullable, plain bool otherwise.
        /// </summary>
        public override Type DataType
        {
            get
            {
                if (this.IsNullable)
                {
                    return typeof(bool?);
                }
                return typeof(bool);
            }
        }

        /// <summary>
        /// False even for nullable properties, so the default value is never null.
        /// </summary>
        public override object ClrDefaultValue
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Bool values come back unchanged. Null, DBNull and empty strings become null when the
        /// property is nullable and raise MemberNullException when it is not. Anything else goes to
        /// System.Convert.ToBoolean, so numeric 0 gives false, any other number gives true, and a
        /// string must read as True or False in any letter case.
        /// </summary>
        public override object Convert(object value)
        {
            if ((value == null && this.IsNullable) ||
                (value is bool && !this.IsNullable) ||
                (value is bool? && this.IsNullable))
                return value;

            // DBNull is caught here as well, because its ToString is empty.
            if (this.IsNullable && (value == null || String.IsNullOrEmpty(value.ToString())))
                return null;

            if(value == DBNull.Value || value == null || (value is string && String.IsNullOrEmpty(value as string)))
            {
                if (this.IsNullable)
                {
                    return null;
                }
                else
                {
                    throw new MemberNullException("Property is not nullable and therefore null cannot be assigned.");
                }
            }
            return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Unlike Convert, only a boxed bool passes, plus null when nullable, so a string such as
        /// "true" fails.
        /// </summary>
        public override bool ValidateValue(object value, out string errorMessage)
        {
            if (value == null && this.IsNullable)
            {
                errorMessage = null;
                return true;
            }

            // The as-cast gives a value only for a boxed bool and null for every other type.
            if ((value as bool?).HasValue)
            {
                errorMessage = null;
                return true;
            }

            errorMessage = "value must be of type bool";
            return false;
        }
    }
}
