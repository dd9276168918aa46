/*
 * A node that opens a source context (a statement or an expression root); functions find their
 * context through the nearest such ancestor.
 */
namespace DaldaVia.Data.QueryLanguage
{
    internal interface ISourceContextProvider
    {
        AstSourceContext SourceContext { get; }
    }
}
