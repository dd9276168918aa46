/*
 * Exception type that only passes a message and an inner exception to the base constructor.
 */
using System;

namespace DaldaVia.SignalProcessing.Location
{
    public class LatitudeAuthenticationTokenNotValidException : Exception
    {
        public LatitudeAuthenticationTokenNotValidException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
