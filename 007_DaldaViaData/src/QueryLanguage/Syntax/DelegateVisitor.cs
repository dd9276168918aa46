/*
 * Visitor whose source visits run caller-supplied delegates; every node kind without a delegate is
 * handed back unchanged and its children are not visited.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    /// <summary>
    /// Lets a caller replace only query sources. Each of the three source kinds is passed to its
    /// delegate when one is set, and the delegate's return value becomes the visit result. Every
    /// other override returns its node unchanged without calling Accept on its children. Visiting a
    /// Query therefore returns the same query and reaches no source inside it, so a caller has to
    /// hand the visitor the source nodes themselves, for example through source.Accept(visitor).
    /// The delegates are settable properties and can be swapped between visits.
    /// </summary>
    public class DelegateVisitor : Visitor
    {
        /// <summary>
        /// Returning the given source keeps it. Returning a different QuerySource hands that one
        /// back to the caller in its place.
        /// </summary>
        public Func<EntitySource, QuerySource> OnEntitySource { get; set; }

        public Func<BackReferenceSource, QuerySource> OnBackReferenceSource { get; set; }

        public Func<DeadOfSource, QuerySource> OnDeadOfSource { get; set; }

        public override QuerySource VisitEntitySource(EntitySource queryTableSource)
        {
            // The delegate is read at each call, so one set or cleared after construction applies
            // from the next visit. Null means the source is returned unchanged.
            return OnEntitySource == null ? queryTableSource : OnEntitySource(queryTableSource);
        }

        public override QuerySource VisitBackReferenceSource(BackReferenceSource backReferenceSource)
        {
            return OnBackReferenceSource == null ? backReferenceSource : OnBackReferenceSource(backReferenceSource);
        }

        public override QuerySource VisitDeadOfSource(DeadOfSource deadOfSource)
        {
            return OnDeadOfSource == null ? deadOfSource : OnDeadOfSource(deadOfSource);
        }

        /// <summary>
        /// From here on, every node kind returns its argument, so visiting a Query, Select, OrderBy
        /// or expression neither descends into it nor rebuilds anything.
        /// </summary>
        public override Query VisitQuery(Query query) { return query; }
        public override Select VisitSelectAlias(SelectAlias selectAlias) { return selectAlias; }
        public override Select VisitSelectNewWith(SelectNewWith selectNewWith) { return selectNewWith; }
        public override OrderBy VisitOrderBy(OrderBy orderBy) { return orderBy; }
        public override OrderByExpression VisitOrderByExpression(OrderByExpression orderBy) { return orderBy; }
        public override QueryOptions VisitQueryOptions(QueryOptions queryOptions) { return queryOptions; }
        public override EntitySourceInclude VisitEntitySourceIncludeRelation(EntitySourceIncludeRelation includeRelation) { return includeRelation; }
        public override EntitySourceInclude VisitEntitySourceIncludeConditional(EntitySourceIncludeConditional includeConditional) { return includeConditional; }
        public override SkipAndTake VisitSkipAndTake(SkipAndTake skipAndTake) { return skipAndTake; }
        /// <summary>
        /// BinaryExpression and FunctionCall are returned without visiting their operands or
        /// arguments, so no delegate runs for anything beneath them.
        /// </summary>
        public override Expression VisitBinaryExpression(BinaryExpression binaryExpression) { return binaryExpression; }
        public override Expression VisitAggregationFunctionCall(AggregationFunctionCall aggregateFunctionCall) { return aggregateFunctionCall; }
        public override Expression VisitFunctionCall(FunctionCall functionCall) { return functionCall; }
        public override MemberDeclaration VisitMemberDeclarationNamedExpression(MemberDeclarationNamedExpression namedExpression) { return namedExpression; }
        public override MemberDeclaration VisitMemberDeclaratorNamedIdentifier(MemberDeclarationNamedIdentifier namedIdentifier) { return namedIdentifier; }
        public override MemberDeclaration VisitMemberDeclarationForwarded(MemberDeclarationForwarded forwarded) { return forwarded; }
        public override Expression VisitNull(NullConstant nullConstant) { return nullConstant; }
        public override Expression VisitBooleanConstant(BooleanConstant booleanConstant) { return booleanConstant; }
        public override Expression VisitDecimalConstant(DecimalConstant decimalConstant) { return decimalConstant; }
        public override Expression VisitGuidConstant(GuidConstant guidConstant) { return guidConstant; }
        public override Expression VisitStringConstant(StringConstant stringConstant) { return stringConstant; }
        public override Expression VisitDateConstant(DateConstant dateConstant) { return dateConstant; }
        public override Expression VisitDateTimeConstant(DateTimeConstant dateTimeConstant) { return dateTimeConstant; }
        public override Expression VisitMemberAccess(MemberAccess memberAccess) { return memberAccess; }
        public override Expression VisitParameter(Parameter parameter) { return parameter; }
        public override Set VisitExplicitSet(ExplicitSet explicitSet) { return explicitSet; }
        public override Set VisitNamedSetReference(NamedSetReference namedSetReference) { return namedSetReference; }
        public override Expression VisitHasChangedFunction(HasChangedFunction hasChangedFunction) { return hasChangedFunction; }
    }
}
