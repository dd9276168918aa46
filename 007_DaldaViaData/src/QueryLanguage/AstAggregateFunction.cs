/*
 * Represents an aggregate function node in the query syntax tree, reporting its result CLR type
 * and checking during validation that it is used legally. GetClrType gives counting, summing and
 * averaging a decimal result and otherwise passes the argument's type through. Validate runs the
 * base checks first, then checks the argument type, the node's position in the tree and the
 * enclosing statement's select list.
 */
namespace DaldaVia.Data.QueryLanguage
{
	using System;
	using System.Linq;
    using Antlr.Runtime;
    using DaldaVia.Data.DataModel;

    internal class AstAggregateFunction : DaldaViaCommonTree
	{
		public AstAggregateFunction()
		{
		}

		public AstAggregateFunction(IToken token)
			:base(token)
		{
		}

        public AggregateFunction AggregateFunctionType { get; set; }

		public DaldaViaCommonTree Expression { get; set; }

        /// <summary>
        /// Count, CountDistinct, Sum and Average report decimal whatever their argument is; any
        /// other function type reports its Expression's type, so an aggregate over a string member
        /// is typed as string.
        /// </summary>
        public override Type GetClrType()
        {
            if (this.AggregateFunctionType == AggregateFunction.Count || this.AggregateFunctionType == AggregateFunction.CountDistinct || this.AggregateFunctionType == AggregateFunction.Sum || this.AggregateFunctionType == AggregateFunction.Average)
                return typeof(Decimal);
            return Expression.GetClrType();
        }

        protected override void Validate(ModelElement modelElement)
        {
            base.Validate(modelElement);

            // Sum and Average accept only decimal or nullable decimal arguments.
            if (this.AggregateFunctionType == AggregateFunction.Sum || this.AggregateFunctionType == AggregateFunction.Average)
            {
                if (this.Expression.GetClrType() != typeof(decimal) && this.Expression.GetClrType() != typeof(decimal?))
                {
                    throw new SemanticException("Parameter for sum aggregation function has to be numeric.");
                }
            }

            if (this.Expression != null && this.Expression.GetClrType() == typeof(EntityObject))
            {
                throw new SemanticException("Parameter for an aggregation function must be a scalar type.");
            }

            // Walk upward until a select or order-by node is reached; meeting another aggregate on
            // the way means this one is nested inside it.
            var parent = Parent;

            while (parent != null && (!(parent is AstSelect) && !(parent is AstOrderBy)))
            {
                if (parent is AstAggregateFunction)
                {
                    throw new SemanticException("Aggregation functions must not be nested.");
                }

                parent = parent.Parent;
            }

            // A null parent here means the root was reached without passing a select or order-by
            // node.
            if (!(parent is AstSelect) && !(parent is AstOrderBy))
            {
                throw new SemanticException("Aggregation functions are only supported in variable select lists and an order-by clause.");
            }

            var statement = FindAncestor<AstStatement>(this);
            var selectClause = statement.SelectClause;
            var fromClause = statement.FromClause;

            // When an aggregate is present, each non-relation member in the select list is checked
            // against its owning entity, found by following its relation path one relation at a
            // time from the from-clause's source entity.
            foreach (var memberAccess in selectClause.SelectList.Select(s => s.Value).OfType<AstMemberAccess>())
            {
                if (!memberAccess.IsRelation)
                {
                    var member = fromClause.SourceEntity;
                    if (memberAccess.HasRelationReferencePath)
                    {
                        for (int index = 0; index < memberAccess.RelationReferencePath.Length; index++)
                        {
                            member = member.AllRelations[memberAccess.RelationReferencePath[index]].Target;
                        }
                    }

                    // A member fails only if it is not a relation, does not match the entity's
                    // name plus uuid, and is a binary property.
                    if (!member.AllRelations.Contains(memberAccess.Member) && !UuidNameCompare.EqualsNamePlusUuid(memberAccess.Member, member.Name) && member.Properties[memberAccess.Member] is BinaryProperty)
                    {
                        throw new SemanticException("If aggregation functions are used, file properties are not allowed in the select list.");

                    }
                }
            }
        }
	}
}
