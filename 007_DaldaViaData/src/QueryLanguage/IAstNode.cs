/*
 * Marker of a node of a parsed query tree, as handed out by ExpressionCompiler.BuildSyntaxTree.
 */
namespace DaldaVia.Data.QueryLanguage
{
    public interface IAstNode
    {
    }
}
