using System;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Attribute specifying the friendly name of the type
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class FriendlyTypeNameAttribute : Attribute
    {
        /// <summary>
        /// Only one name per class, and it is not inherited by subclasses.
        /// </summary>
        public FriendlyTypeNameAttribute(string name)
        {
            this.FriendlyTypeName = name;
        }

        public String FriendlyTypeName { get; private set; }
    }

}
