using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage.Syntax;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// Builds up an AST representation of TCQL based on the expression tree created via Syntax
    /// </summary>
    public abstract class SyntaxToSemanticAST : Syntax.Visitor
    {
        /// <summary>
        /// A stack of tree nodes for building the tree; nothing in this class uses it yet.
        /// </summary>
        Stack<DaldaViaCommonTree> astStack = new Stack<DaldaViaCommonTree>();
    }
}
