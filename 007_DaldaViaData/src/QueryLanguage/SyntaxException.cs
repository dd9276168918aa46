/*
 * Defines a query-language syntax exception; all shorter constructors chain to the
 * message-and-inner form, while the longest one also records the input, position, friendly text,
 * rule stack and offending token.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using System;
    using System.Collections.Generic;

    public class SyntaxException : AbstractSyntaxException
    {
        /// <summary>
        /// Passes an empty message rather than null.
        /// </summary>
        public SyntaxException() : this(string.Empty, null)
        {
        }

        public SyntaxException(string message) : this(message, null)
        {
        }

        public SyntaxException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Only this overload assigns the extra error details; the other constructors leave them
        /// untouched.
        /// </summary>
        public SyntaxException(string message, Exception innerException, string input, int lineNumber, int lineIndex, string friendlyMessage, IList<string> stackTrace , string token) : base(message, innerException)
        {
            this.RuleInvocationStackTrace = stackTrace;
            this.Input = input;
            this.LineNumber = lineNumber;
            this.LineIndex = lineIndex;
            this.FriendlyMessge = friendlyMessage;
            this.ErrorToken = token;
        }
    }
}
