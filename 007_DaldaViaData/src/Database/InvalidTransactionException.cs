namespace DaldaVia.Data.Database
{
    using System;

    /// <summary>
    /// A command ran outside the database transaction that the client holds open.
    /// </summary>
    public class InvalidTransactionException : InvalidOperationException
    {
        public InvalidTransactionException(string message)
            : base(message)
        {
        }
    }
}
