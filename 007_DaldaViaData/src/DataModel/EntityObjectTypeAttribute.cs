using System;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Defines the type of an EntityObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class EntityObjectTypeAttribute : Attribute
    {
        public EntityObjectTypeAttribute(Type dataType)
        {
            if (!dataType.IsSubclassOf(typeof(EntityObject)) && dataType != typeof(EntityObject))
                throw new ArgumentException("dataType must be of type EntityObject.", "dataType");
            this.DataType = dataType;
        }

        /// <summary>
        /// The response data type
        /// </summary>
        public Type DataType { get; private set; }
    }
}
