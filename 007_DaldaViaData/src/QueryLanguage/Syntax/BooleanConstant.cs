/*
 * Boolean literal node; the private constructor leaves True and False as the only two instances.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class BooleanConstant : Constant
    {
        public static readonly BooleanConstant True = new BooleanConstant(true);

        public static readonly BooleanConstant False = new BooleanConstant(false);

        private BooleanConstant(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitBooleanConstant(this);
        }
    }
}
