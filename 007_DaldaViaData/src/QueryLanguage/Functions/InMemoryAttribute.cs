/*
 * Attribute that carries one Type, MainMethodReturnType, which is given to the constructor.
 */
using System;





namespace DaldaVia.Data.QueryLanguage.Functions
{
    /// <summary>
    /// Only specifies that the defining class provides in-memory functions (of type <see cref="AbstractFunction" />).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class InMemoryAttribute : Attribute
    {
        public InMemoryAttribute(Type mainMethodReturnType) {
            this.MainMethodReturnType = mainMethodReturnType;
        }

        /// <summary>
        /// The setter is private, so the value cannot change once the attribute is constructed.
        /// </summary>
        public Type MainMethodReturnType { get; private set; }
    }
}
