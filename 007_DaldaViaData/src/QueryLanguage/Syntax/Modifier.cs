/*
 * Rewrites a syntax tree through a second, replacement visitor while keeping every untouched node
 * by reference. For each node kind it first offers the whole node to the replacement visitor; if a
 * different object comes back, that result is returned as is and the node's children are not
 * visited. Only when the same reference returns does it hand each child over, compare each result
 * by reference, and build a new node of the same kind if at least one child differs. Leaf kinds
 * are simply handed over, so unchanged subtrees are shared between the old and new trees.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class Modifier : Visitor
    {
        /// <summary>
        /// Decides every replacement; this class only reassembles parent nodes around what it
        /// returns.
        /// </summary>
        private Visitor replacementVisitor;

        /// <summary>
        /// A null replacement visitor throws here, so the Visit methods below call it without
        /// checking.
        /// </summary>
        public Modifier(Visitor replacementVisitor)
        {
            if (replacementVisitor == null)
                throw new ArgumentException("replacementVisitor");

            this.replacementVisitor = replacementVisitor;
        }

        /// <summary>
        /// Builds a new query only when the replacement visitor keeps the query itself but changes
        /// at least one of its six parts.
        /// </summary>
        public override Query VisitQuery(Query query)
        {
            Query newQuery = replacementVisitor.VisitAndConvert(query);

            if (Object.ReferenceEquals(newQuery, query))
            {
                // Parts are handed over in the order source, filter, sort, paging, projection,
                // options. WhereCondition, OrderBy, SkipAndTake and QueryOptions may be null on a
                // Query, and those nulls are passed to the replacement visitor as well.
                QuerySource source = replacementVisitor.VisitAndConvert(query.Source);
                Expression whereCondition = replacementVisitor.VisitAndConvert(query.WhereCondition);
                OrderBy orderBy = replacementVisitor.VisitAndConvert(query.OrderBy);
                SkipAndTake skipAndTake = replacementVisitor.VisitAndConvert(query.SkipAndTake);
                Select select = replacementVisitor.VisitAndConvert(query.Select);
                QueryOptions queryOptions = replacementVisitor.VisitAndConvert(query.QueryOptions);

                // All six must come back as the same references for the original query to be kept.
                // Example: only a new WhereCondition comes back, so a new Query holds it and
                // reuses the other five parts.
                if (object.ReferenceEquals(source, query.Source)
                    && object.ReferenceEquals(whereCondition, query.WhereCondition)
                    && object.ReferenceEquals(orderBy, query.OrderBy)
                    && object.ReferenceEquals(skipAndTake, query.SkipAndTake)
                    && object.ReferenceEquals(select, query.Select)
                    && object.ReferenceEquals(queryOptions, query.QueryOptions))
                {
                    return query;
                }
                // Alias is copied, and the seven-argument constructor keeps SkipAndTake in the
                // rebuilt query.
                return new Query(query.Alias, source, whereCondition, orderBy, skipAndTake, select, queryOptions);
            }
            return newQuery;
        }

        /// <summary>
        /// SelectAlias has no child nodes, so the replacement visitor's result is returned
        /// whichever way the reference check goes.
        /// </summary>
        public override Select VisitSelectAlias(SelectAlias selectAlias)
        {
            SelectAlias newSelect = replacementVisitor.VisitAndConvert(selectAlias);

            if (object.ReferenceEquals(newSelect, selectAlias))
            {
                return selectAlias;
            }

            return newSelect;
        }

        /// <summary>
        /// After the whole-node check, each member declaration is offered by index, and its result
        /// goes into a new array of the same length.
        /// </summary>
        public override Select VisitSelectNewWith(SelectNewWith selectNewWith)
        {
            Select newSelect = replacementVisitor.VisitAndConvert<Select>(selectNewWith);

            if (object.ReferenceEquals(newSelect, selectNewWith))
            {
                bool memberChanged = false;

                MemberDeclaration[] newMembers = new MemberDeclaration[selectNewWith.Members.Count];

                for (int i = 0; i < selectNewWith.Members.Count; i++)
                {
                    newMembers[i] = replacementVisitor.VisitAndConvert(selectNewWith.Members[i]);
                    // The flag is ORed, so one change anywhere sets it. Example: with three
                    // members and only the second replaced, the new SelectNewWith holds the
                    // original first and third plus the new second.
                    memberChanged |= !object.ReferenceEquals(newMembers[i], selectNewWith.Members[i]);
                }

                if (memberChanged)
                {
                    // EntityName and TopCount are copied, so the rebuilt projection keeps its name
                    // and row limit.
                    return new SelectNewWith(newMembers, selectNewWith.EntityName, selectNewWith.TopCount);
                }

                // An empty member list never sets the flag, so the original node is returned.
                return selectNewWith;
            }

            return newSelect;
        }


        /// <summary>
        /// Sort clauses follow the same pattern: a new OrderBy is built only if some
        /// OrderByExpression comes back as a different object, and clause order is kept by index.
        /// </summary>
        public override OrderBy VisitOrderBy(OrderBy orderBy)
        {
            OrderBy newOrderBy = replacementVisitor.VisitAndConvert(orderBy);

            if (object.ReferenceEquals(newOrderBy, orderBy))
            {
                OrderByExpression[] expressions = new OrderByExpression[orderBy.Expressions.Count];
                bool expressionChanged = false;

                for (int i = 0; i < expressions.Length; i++)
                {
                    expressions[i] = replacementVisitor.VisitAndConvert(orderBy.Expressions[i]);
                    expressionChanged |= !object.ReferenceEquals(expressions[i], orderBy.Expressions[i]);
                }

                if (expressionChanged)
                {
                    return new OrderBy(expressions);
                }
                return orderBy;
            }
            return newOrderBy;
        }

        /// <summary>
        /// The sorted expression is the only child; SortDirection is carried unchanged into any
        /// rebuilt node.
        /// </summary>
        public override OrderByExpression VisitOrderByExpression(OrderByExpression orderBy)
        {
            OrderByExpression newOrderBy = replacementVisitor.VisitAndConvert(orderBy);

            if (object.ReferenceEquals(newOrderBy, orderBy))
            {
                Expression expression = replacementVisitor.VisitAndConvert(orderBy.Expression);

                if ((!object.ReferenceEquals(expression, orderBy.Expression)))
                {
                    return new OrderByExpression(expression, orderBy.SortDirection);
                }
                return orderBy;
            }
            return newOrderBy;
        }

        /// <summary>
        /// Paging values are plain integers, so the node is handed over whole with no descent.
        /// </summary>
        public override SkipAndTake VisitSkipAndTake(SkipAndTake skipAndTake)
        {
            return replacementVisitor.VisitAndConvert(skipAndTake);
        }

        /// <summary>
        /// Options hold only a flag, so the whole node is handed over.
        /// </summary>
        public override QueryOptions VisitQueryOptions(QueryOptions queryOptions)
        {
            return replacementVisitor.VisitAndConvert(queryOptions);
        }

        /// <summary>
        /// A relation include is returned exactly as the replacement visitor gives it back, with no
        /// descent.
        /// </summary>
        public override EntitySourceInclude VisitEntitySourceIncludeRelation(EntitySourceIncludeRelation includeRelation)
        {
            return replacementVisitor.VisitAndConvert<EntitySourceInclude>(includeRelation);
        }

        /// <summary>
        /// A conditional include descends only into its Condition.
        /// </summary>
        public override EntitySourceInclude VisitEntitySourceIncludeConditional(EntitySourceIncludeConditional includeConditional)
        {
            EntitySourceInclude newInclude = replacementVisitor.VisitAndConvert<EntitySourceInclude>(includeConditional);

            if (object.ReferenceEquals(newInclude, includeConditional))
            {
                Expression condition = replacementVisitor.VisitAndConvert(includeConditional.Condition);
                if (!object.ReferenceEquals(condition, includeConditional.Condition))
                {
                    // The rebuilt include keeps both back-reference names and passes null as its
                    // fourth argument.
                    return new EntitySourceIncludeConditional(includeConditional.BackReferenceAliasName, includeConditional.BackReferenceName, condition, null);
                }
                return includeConditional;
            }

            return newInclude;
        }

        /// <summary>
        /// An entity source is rebuilt, keeping EntityName, only when one of its includes comes
        /// back as a different object. Includes keep their positions, and an empty include list
        /// returns the original.
        /// </summary>
        public override QuerySource VisitEntitySource(EntitySource queryTableSource)
        {
            QuerySource newSource = replacementVisitor.VisitAndConvert<QuerySource>(queryTableSource);
            if (object.ReferenceEquals(newSource, queryTableSource))
            {
                EntitySourceInclude[] includes = new EntitySourceInclude[queryTableSource.Includes.Count];
                bool includesChanged = false;

                for (int i = 0; i < includes.Length; i++)
                {
                    includes[i] = replacementVisitor.VisitAndConvert(queryTableSource.Includes[i]);
                    includesChanged |= !object.ReferenceEquals(includes[i], queryTableSource.Includes[i]);
                }

                if (!includesChanged)
                {
                    return queryTableSource;
                }
                return new EntitySource(queryTableSource.EntityName, includes);
            }
            return newSource;
        }

        /// <summary>
        /// Both operands are always handed over, left then right, before the comparison. If either
        /// differs, a new BinaryExpression joins them with the original Operator. Example:
        /// replacing only the right operand yields new BinaryExpression(originalLeft, Operator,
        /// newRight).
        /// </summary>
        public override Expression VisitBinaryExpression(BinaryExpression binaryExpression)
        {
            BinaryExpression newBinaryExpression = replacementVisitor.VisitAndConvert(binaryExpression);
            if (object.ReferenceEquals(newBinaryExpression, binaryExpression))
            {
                Expression left = replacementVisitor.VisitAndConvert(binaryExpression.Left);
                Expression right = replacementVisitor.VisitAndConvert(binaryExpression.Right);

                if ((!object.ReferenceEquals(left, binaryExpression.Left) || !object.ReferenceEquals(right, binaryExpression.Right)))
                {
                    return new BinaryExpression(left, binaryExpression.Operator, right);
                }

                return binaryExpression;
            }

            return newBinaryExpression;
        }

        /// <summary>
        /// The aggregate's single Parameter is its only child; Type is kept on a rebuild.
        /// </summary>
        public override Expression VisitAggregationFunctionCall(AggregationFunctionCall aggregateFunctionCall)
        {
            var newAggregateFunctionCall = replacementVisitor.VisitAndConvert(aggregateFunctionCall);

            if (object.ReferenceEquals(newAggregateFunctionCall, aggregateFunctionCall))
            {
                Expression expression = replacementVisitor.VisitAndConvert<Expression>(aggregateFunctionCall.Parameter);

                if (!object.ReferenceEquals(expression, aggregateFunctionCall.Parameter))
                {
                    return new AggregationFunctionCall(aggregateFunctionCall.Type, expression);
                }

                return aggregateFunctionCall;
            }

            return newAggregateFunctionCall;
        }

        /// <summary>
        /// Arguments are offered by index, and a new FunctionCall with the same FunctionName is
        /// built if any one of them differs. A call with no arguments is returned unchanged.
        /// </summary>
        public override Expression VisitFunctionCall(FunctionCall functionCall)
        {
            var newFunctionCall = replacementVisitor.VisitAndConvert(functionCall);

            if (object.ReferenceEquals(newFunctionCall, functionCall))
            {
                bool expressionChanged = false;
                Expression[] expressions = new Expression[functionCall.Arguments.Count];

                for (int i = 0; i < functionCall.Arguments.Count; i++)
                {
                    expressions[i] = replacementVisitor.VisitAndConvert<Expression>(functionCall.Arguments[i]);
                    expressionChanged |= !object.ReferenceEquals(expressions[i], functionCall.Arguments[i]);
                }

                if (expressionChanged)
                {
                    return new FunctionCall(functionCall.FunctionName, expressions);
                }

                return functionCall;
            }

            return newFunctionCall;
        }

        /// <summary>
        /// MemberName stays fixed; only the named expression is offered for replacement.
        /// </summary>
        public override MemberDeclaration VisitMemberDeclarationNamedExpression(MemberDeclarationNamedExpression namedExpression)
        {
            MemberDeclarationNamedExpression newMemberDeclaration = replacementVisitor.VisitAndConvert(namedExpression);

            if (object.ReferenceEquals(newMemberDeclaration, namedExpression))
            {
                Expression expression = replacementVisitor.VisitAndConvert(namedExpression.Expression);

                if (!object.ReferenceEquals(expression, namedExpression.Expression))
                {
                    return new MemberDeclarationNamedExpression(namedExpression.MemberName, expression);
                }

                return namedExpression;
            }

            return newMemberDeclaration;
        }

        /// <summary>
        /// Named identifiers hold only strings, so the node is handed over whole.
        /// </summary>
        public override MemberDeclaration VisitMemberDeclaratorNamedIdentifier(MemberDeclarationNamedIdentifier namedIdentifier)
        {
            return replacementVisitor.VisitAndConvert(namedIdentifier);
        }

        /// <summary>
        /// Descends into the forwarded MemberAccess and wraps any replacement in a new
        /// MemberDeclarationForwarded.
        /// </summary>
        public override MemberDeclaration VisitMemberDeclarationForwarded(MemberDeclarationForwarded forwarded)
        {
            MemberDeclarationForwarded newForwarded = replacementVisitor.VisitAndConvert(forwarded);

            if (object.ReferenceEquals(newForwarded, forwarded))
            {
                MemberAccess access = replacementVisitor.VisitAndConvert(forwarded.MemberAccess);

                if (!object.ReferenceEquals(access, forwarded.MemberAccess))
                {
                    return new MemberDeclarationForwarded(access);
                }

                return forwarded;
            }

            return newForwarded;
        }

        /// <summary>
        /// Constants, member accesses and parameters are leaves: the replacement visitor's result
        /// is returned with no descent.
        /// </summary>
        public override Expression VisitNull(NullConstant nullConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(nullConstant);
        }

        public override Expression VisitBooleanConstant(BooleanConstant booleanConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(booleanConstant);
        }

        public override Expression VisitDecimalConstant(DecimalConstant decimalConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(decimalConstant);
        }

        public override Expression VisitGuidConstant(GuidConstant guidConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(guidConstant);
        }

        public override Expression VisitStringConstant(StringConstant stringConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(stringConstant);
        }

        public override Expression VisitDateConstant(DateConstant dateConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(dateConstant);
        }

        public override Expression VisitDateTimeConstant(DateTimeConstant dateTimeConstant)
        {
            return replacementVisitor.VisitAndConvert<Expression>(dateTimeConstant);
        }

        /// <summary>
        /// Any change to Segments or Alias has to come from the replacement visitor returning a new
        /// MemberAccess.
        /// </summary>
        public override Expression VisitMemberAccess(MemberAccess memberAccess)
        {
            return replacementVisitor.VisitAndConvert<Expression>(memberAccess);
        }

        public override Expression VisitParameter(Parameter parameter)
        {
            return replacementVisitor.VisitAndConvert<Expression>(parameter);
        }

        /// <summary>
        /// The whole set is offered through the replacement visitor's VisitExplicitSet. If the same
        /// set comes back, its elements are offered by index, and a new ExplicitSet is built if any
        /// of them differ.
        /// </summary>
        public override Set VisitExplicitSet(ExplicitSet explicitSet)
        {
            var set = replacementVisitor.VisitExplicitSet(explicitSet);

            if (object.ReferenceEquals(set, explicitSet))
            {
                Expression[] expressions = new Expression[explicitSet.Elements.Count];
                bool expressionChanged = false;

                for (int i = 0; i < explicitSet.Elements.Count; i++)
                {
                    expressions[i] = replacementVisitor.VisitAndConvert<Expression>(explicitSet.Elements[i]);
                    expressionChanged |= !object.ReferenceEquals(expressions[i], explicitSet.Elements[i]);
                }

                if (expressionChanged)
                {
                    return new ExplicitSet(expressions);
                }

                return explicitSet;
            }

            return set;
        }

        /// <summary>
        /// Named set references hold only names, so they are handed over whole.
        /// </summary>
        public override Set VisitNamedSetReference(NamedSetReference namedSetReference)
        {
            return replacementVisitor.VisitAndConvert<Set>(namedSetReference);
        }

        /// <summary>
        /// A back-reference source descends only into its MemberAccess.
        /// </summary>
        public override QuerySource VisitBackReferenceSource(BackReferenceSource backReferenceSource)
        {
            QuerySource newSource = replacementVisitor.VisitAndConvert<QuerySource>(backReferenceSource);

            if (object.ReferenceEquals(newSource, backReferenceSource))
            {
                MemberAccess memberAccess = replacementVisitor.VisitAndConvert(backReferenceSource.MemberAccess);

                if ((!object.ReferenceEquals(memberAccess, backReferenceSource.MemberAccess)))
                {
                    return new BackReferenceSource(memberAccess);
                }

                return backReferenceSource;
            }

            return newSource;
        }

        /// <summary>
        /// All three arguments are offered in the order anchor, version, replica. Any change yields
        /// a new HasChangedFunction that keeps Alias.
        /// </summary>
        public override Expression VisitHasChangedFunction(HasChangedFunction hasChangedFunction)
        {
            Expression newExpression = replacementVisitor.VisitAndConvert<Expression>(hasChangedFunction);

            if (object.ReferenceEquals(newExpression, hasChangedFunction))
            {
                Expression lastSentAnchor = replacementVisitor.VisitAndConvert(hasChangedFunction.LastSentAnchor);
                Expression currentVersion = replacementVisitor.VisitAndConvert(hasChangedFunction.CurrentVersion);
                Expression replicaId = replacementVisitor.VisitAndConvert(hasChangedFunction.ReplicaId);

                if (!object.ReferenceEquals(lastSentAnchor, hasChangedFunction.LastSentAnchor)
                    || !object.ReferenceEquals(currentVersion, hasChangedFunction.CurrentVersion)
                    || !object.ReferenceEquals(replicaId, hasChangedFunction.ReplicaId))
                {
                    return new HasChangedFunction(hasChangedFunction.Alias, lastSentAnchor, currentVersion, replicaId);
                }

                return hasChangedFunction;
            }

            return newExpression;
        }

        /// <summary>
        /// DeadOfSource is handed over whole; this class reads none of its members.
        /// </summary>
        public override QuerySource VisitDeadOfSource(DeadOfSource deadOfSource)
        {
            return replacementVisitor.VisitAndConvert<QuerySource>(deadOfSource);
        }
    }
}
