/*
 * Declares the visitor contract for the query language's syntax tree. There is one abstract method
 * per concrete node type, and each returns the node's broader category (Select, Expression,
 * QuerySource, Set, MemberDeclaration and so on). An implementation can therefore return the
 * visited node or replace it with another node of the same category. VisitAndConvert starts a
 * visit through the node's Accept method.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class Visitor
    {
        public abstract Query VisitQuery(Query query);
        public abstract Select VisitSelectAlias(SelectAlias selectAlias);
        public abstract Select VisitSelectNewWith(SelectNewWith selectNewWith);
        public abstract OrderBy VisitOrderBy(OrderBy orderBy);
        public abstract OrderByExpression VisitOrderByExpression(OrderByExpression orderBy);
        public abstract QueryOptions VisitQueryOptions(QueryOptions queryOptions);
        public abstract EntitySourceInclude VisitEntitySourceIncludeRelation(EntitySourceIncludeRelation includeRelation);
        public abstract EntitySourceInclude VisitEntitySourceIncludeConditional(EntitySourceIncludeConditional includeConditional);
        public abstract QuerySource VisitEntitySource(EntitySource queryTableSource);
        public abstract SkipAndTake VisitSkipAndTake(SkipAndTake skipAndTake);
        /// <summary>
        /// Expression here is the syntax tree's own Expression type from this namespace, not
        /// System.Linq.Expressions.Expression.
        /// </summary>
        public abstract Expression VisitBinaryExpression(BinaryExpression binaryExpression);
        public abstract Expression VisitAggregationFunctionCall(AggregationFunctionCall aggregateFunctionCall);
        public abstract Expression VisitFunctionCall(FunctionCall functionCall);
        public abstract MemberDeclaration VisitMemberDeclarationNamedExpression(MemberDeclarationNamedExpression namedExpression);
        public abstract MemberDeclaration VisitMemberDeclaratorNamedIdentifier(MemberDeclarationNamedIdentifier namedIdentifier);
        public abstract MemberDeclaration VisitMemberDeclarationForwarded(MemberDeclarationForwarded forwarded);
        public abstract Expression VisitNull(NullConstant nullConstant);
        public abstract Expression VisitBooleanConstant(BooleanConstant booleanConstant);
        public abstract Expression VisitDecimalConstant(DecimalConstant decimalConstant);
        public abstract Expression VisitGuidConstant(GuidConstant guidConstant);
        public abstract Expression VisitStringConstant(StringConstant stringConstant);
        public abstract Expression VisitDateConstant(DateConstant dateConstant);
        public abstract Expression VisitDateTimeConstant(DateTimeConstant dateTimeConstant);
        public abstract Expression VisitMemberAccess(MemberAccess memberAccess);
        public abstract Expression VisitParameter(Parameter parameter);
        public abstract Set VisitExplicitSet(ExplicitSet explicitSet);
        public abstract Set VisitNamedSetReference(NamedSetReference namedSetReference);
        public abstract QuerySource VisitBackReferenceSource(BackReferenceSource backReferenceSource);
        public abstract QuerySource VisitDeadOfSource(DeadOfSource deadOfSource);
        public abstract Expression VisitHasChangedFunction(HasChangedFunction hasChangedFunction);

        /// <summary>
        /// Returns null for a null node without visiting. Otherwise the result of Accept is cast
        /// back to T, so a visit that returns a node not assignable to T throws
        /// InvalidCastException.
        /// </summary>
        public T VisitAndConvert<T>(T node) where T : Node
        {
            return (T)(node == null ? null : node.Accept(this));
        }
    }
}
