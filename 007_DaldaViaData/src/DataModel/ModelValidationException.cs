namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when pending model changes cannot be saved (cultures, localization, nullability).
    /// </summary>
    [Serializable]
    public class ModelValidationException : ValidationException
    {
        public ModelValidationException(string message)
            : base(message)
        {
        }

        protected ModelValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
