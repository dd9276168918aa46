namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when a name is already used by another element of the same scope.
    /// </summary>
    [Serializable]
    public class DuplicateIdentifierException : Exception
    {
        public DuplicateIdentifierException(string identifier)
            : base(string.Format(CultureInfo.InvariantCulture, "The identifier '{0}' is already in use.", identifier))
        {
            this.Identifier = identifier;
        }

        protected DuplicateIdentifierException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string Identifier { get; private set; }
    }
}
