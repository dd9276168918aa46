/*
 * Projection that returns whole rows under an optional alias; its inherited row limit defaults to
 * -1, meaning unlimited.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class SelectAlias : Select
    {
        public SelectAlias(string aliasName = null, int topCount = -1) : base(topCount)
        {
            AliasName = aliasName;
        }

        public string AliasName { get; private set; }


        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitSelectAlias(this);
        }
    }
}
