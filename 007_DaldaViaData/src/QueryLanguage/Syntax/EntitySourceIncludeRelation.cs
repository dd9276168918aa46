/*
 * Names one relation to include with an entity source; the name "*" means every relation, and the
 * shared IncludeAll instance carries that name.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class EntitySourceIncludeRelation : EntitySourceInclude
  {
    public static readonly EntitySourceIncludeRelation IncludeAll = new EntitySourceIncludeRelation("*");

    public EntitySourceIncludeRelation(string relationName)
    {
      this.RelationName = relationName;
    }

    public string RelationName { get; private set; }
    /// <summary>
    /// An exact string comparison, so only "*" itself counts as include-all.
    /// </summary>
    public bool IsIncludeAll { get { return this.RelationName == "*"; } }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitEntitySourceIncludeRelation(this);
    }
  }
}
