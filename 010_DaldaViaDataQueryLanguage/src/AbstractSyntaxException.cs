namespace DaldaVia.Data.QueryLanguage
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The base of the query language's syntax errors: the parse details that callers show to the user.
    /// </summary>
    public abstract class AbstractSyntaxException : Exception
    {
        protected AbstractSyntaxException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public string Input { get; protected set; }

        public int LineNumber { get; protected set; }

        public int LineIndex { get; protected set; }

        public string FriendlyMessge { get; protected set; }

        public string ErrorToken { get; protected set; }

        public IList<string> RuleInvocationStackTrace { get; protected set; }
    }
}
