/*
 * Holds per-query flags; the only one, VersionInfoOnly, is written as With (VersionInfoOnly) only
 * when true.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class QueryOptions : Node
  {
    public QueryOptions(bool versionInfoOnly)
    {
      this.VersionInfoOnly = versionInfoOnly;
    }

    public bool VersionInfoOnly { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitQueryOptions(this);
    }
  }
}
