/*
 * Attribute allowed once per class, recording a CLR data type fixed at construction plus optional
 * names of the class's properties that carry size, precision, scale, value and nullability.
 */
using System;

namespace DaldaVia.Data.DataModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ColumnAttribute : Attribute
    {
        #region Constructors

        public ColumnAttribute(Type dataType)
        {
            DataType = dataType;
        }

        #endregion

        #region Properties
        
        public Type DataType { get; private set; }

        /// <summary>
        /// Plain strings, unchecked here; DateProperty passes "Precision" for precision.
        /// </summary>
        public string SizePropertyName { get; set; }

        public string PrecisionPropertyName { get; set; }

        public string ScalePropertyName { get; set; }
        
        public string ValuePropertyName { get; set; }

        public string IsNullableName { get; set; }

        #endregion
    }
}
