namespace DaldaVia.Data.QueryLanguage.Syntax
{
  /// <summary>
  /// The resulting result set of a query will be marked with the given alias name.
  /// </summary>
  public class SelectAlias : Select
  {
    public SelectAlias(string aliasName = null, int topCount = -1) : base(topCount)
    {
      // A null alias makes the printer write the alias of the enclosing query.
      this.AliasName = aliasName;
    }

    /// <summary>
    /// The optional alias name if the result set shoud be marked as such.
    /// </summary>
    public string AliasName { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitSelectAlias(this);
    }
  }
}
