using System;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Recursive, empty class attribute for marking JSON property ordering around containing properties marked with JsonOrderedPropertyAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class JsonOrderedObjectAttribute : Attribute
    {
    }
}
