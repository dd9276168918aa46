namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when the condition of a permission cannot be validated.
    /// </summary>
    [Serializable]
    public class WrongPermissionClauseException : Exception
    {
        public WrongPermissionClauseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WrongPermissionClauseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
