/*
 * Abstract base for what a query reads from, such as EntitySource.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public abstract class QuerySource : Node
  {
    protected QuerySource()
    {
    }
  }
}
