namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when a model or an entity object fails validation; scripts raise it to reject a save.
    /// </summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }

        public ValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
