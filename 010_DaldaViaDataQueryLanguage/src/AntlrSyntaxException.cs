namespace DaldaVia.Data.QueryLanguage
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The syntax error that the generated parser throws when a query does not match the grammar.
    /// </summary>
    public class AntlrSyntaxException : AbstractSyntaxException
    {
        public AntlrSyntaxException(string message, Exception innerException, string input, int lineNumber, int lineIndex, string friendlyMessage, IList<string> stackTrace, string token) : base(message, innerException)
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
