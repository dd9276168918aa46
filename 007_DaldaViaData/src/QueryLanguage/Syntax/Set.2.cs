/*
 * Abstract base for set expressions used as operands, e.g. with In.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public abstract class Set : Expression
  {
    protected Set()
    {
    }
  }
}
