/*
 * Null literal node; the private constructor leaves Null as the shared instance for every null
 * constant.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class NullConstant : Constant
    {
        private NullConstant() {}

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitNull(this);
        }

        public static readonly NullConstant Null = new NullConstant();
    }
}
