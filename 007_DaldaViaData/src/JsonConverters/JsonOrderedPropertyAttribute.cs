/*
 * Carries an integer Order for a property. It can appear at most once per property, is not
 * inherited, and can only be constructed within this assembly.
 */
using System;

namespace DaldaVia.Data.JsonConverters
{
    /// <summary>
    /// Attribute for marking JSON property ordering. Used in conjunction with JsonMultiOrderedContractResolver.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    class JsonOrderedPropertyAttribute : Attribute
    {
        internal JsonOrderedPropertyAttribute(int order)
        {
            this.Order = order;
        }

        public int Order { get; private set; }
    }
}
