/*
 * Holds one order-by entry: the expression to sort on and its own sort order. Duplicate and
 * relation checks for the entries are done by the containing order-by node.
 */
using Antlr.Runtime;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
  [System.Serializable]
  internal class AstOrderByExpression : DaldaViaCommonTree
  {
    public AstOrderByExpression()
    {
    }

    public AstOrderByExpression(IToken token)
      : base(token)
    {
    }

    public SortOrder SortOrder { get; set; }

    public DaldaViaCommonTree SortExpression { get; set; }

    /// <override />
    protected override void Validate(ModelElement modelElement)
    {
      base.Validate(modelElement);
    }
  }
}
