/*
 * Marker attribute, usable once per class and not inherited.
 */
namespace DaldaVia.Data.JsonConverters
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class JsonOrderedObjectAttribute : Attribute
    {
    }
}
