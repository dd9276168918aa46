/*
 * Operators of a BinaryExpression: logical, arithmetic, comparison and set membership.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public enum BinaryOperator
    {
        AndAlso,
        OrElse,
        Addition,
        Subtraction,
        Multiplication,
        Division,
        Less,
        LessEqual,
        Equals,
        Different,
        Like,
        NotLike,
        GreaterEqual,
        Greater,
        In,
        NotIn,

        // Shorter names used by the import engine.
        Add = Addition,
        Equal = Equals
    }
}
