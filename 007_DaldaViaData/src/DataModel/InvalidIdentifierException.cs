/*
 * Keeps the rejected identifier beside the message, so callers can report which name failed.
 */
namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when a name is not a valid identifier (see <see cref="ModelElement.IsValidIdentifier"/>).
    /// </summary>
    [Serializable]
    public class InvalidIdentifierException : Exception
    {
        /// <summary>
        /// Builds the standard message with the invariant culture, so the text doesn't vary by
        /// locale.
        /// </summary>
        public InvalidIdentifierException(string identifier)
            : this(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier", identifier), identifier)
        {
        }

        /// <summary>
        /// Lets callers supply their own message while still recording the identifier.
        /// </summary>
        public InvalidIdentifierException(string message, string identifier)
            : base(message)
        {
            this.Identifier = identifier;
        }

        protected InvalidIdentifierException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string Identifier { get; private set; }
    }
}
