using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;



namespace DaldaVia.Data.QueryLanguage
{
  /// <summary>
  /// Order-by clause node; validation rejects duplicate sort members and relation members, and only
  /// checks entries whose sort expression is a member access.
  /// </summary>
  [System.Serializable]
  internal class AstOrderBy : DaldaViaCommonTree
  {
    public AstOrderBy()
    {
      this.OrderByList = new List<AstOrderByExpression>();
    }

    public AstOrderBy(IToken token)
      : base(token)
    {
      this.OrderByList = new List<AstOrderByExpression>();
    }

    public List<AstOrderByExpression> OrderByList { get; private set; }

    public SortOrder SortOrder { get; set; }

    /// <override />
    protected override void Validate(ModelElement modelElement)
    {
      base.Validate(modelElement);

      // Only member expressions are alowed in the order-by list
      var memberAccessExpressions = this.OrderByList.
                                         OfType<AstOrderByExpression>().
                                         Where(d => d.SortExpression is AstMemberAccess).
                                         Select(d => d.SortExpression as AstMemberAccess);

      // Find duplicate expression
      var duplicateExpression = memberAccessExpressions.
                                   GroupBy(i => (i.HasRelationReferencePath ? string.Join(".", i.RelationReferencePath) + "." + i.Member : i.Member)).
                                   Where(g => g.Count() > 1).
                                   Select(g => g.Key);

      // Duplicates are keyed by relation path plus member, so "Customer" then "Name" joins to
      // "Customer.Name"; entries without a path key on the member alone.
      if (duplicateExpression.Count() > 0)
        throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "An order-by clause must not have duplicate expression ({0})", string.Join(", ", duplicateExpression.Select(s => s).ToArray())));

      // Within these member accesses, relation references are disallowed            
      foreach (var m in memberAccessExpressions)
      {
        // Sorting by a relation would sort by a reference rather than a value, so only scalar
        // members pass.
        if (m.MemberIsRelation)
          throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "{0} is invalid in the order-by clause as it is a relation", m.Member));
      }
    }

  }
}
