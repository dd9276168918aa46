/*
 * Gives SharePoint a single exception type for Graph OData errors, carrying "code: message" text
 * and the original error as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace DaldaVia.Data.Services.NonAsync
{
    [Serializable]
    internal class SharePointException : Exception
    {
        public SharePointException()
        {
        }

        public SharePointException(string message)
            : base(message)
        {
        }

        public SharePointException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SharePointException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
