namespace DaldaVia.Data.DataModel
{
    using System;

    /// <summary>
    /// Names the CLR type that the values of a property class hold.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DataTypeAttribute : Attribute
    {
        public DataTypeAttribute(Type dataType)
        {
            this.DataType = dataType;
        }

        public Type DataType { get; private set; }
    }
}
