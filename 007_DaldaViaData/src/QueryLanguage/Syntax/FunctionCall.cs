/*
 * Call of a named query function (:Name(arg, ...)); the arguments are copied into a read-only list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class FunctionCall : Expression
    {
        public FunctionCall(string functionName, IEnumerable<Expression> arguments)
        {
            FunctionName = functionName;
            Arguments = new ReadOnlyCollection<Expression>((arguments ?? Enumerable.Empty<Expression>()).ToArray());
        }

        public string FunctionName { get; private set; }

        public ReadOnlyCollection<Expression> Arguments { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitFunctionCall(this);
        }
    }
}
