/*
 * Represents one entry of a select list whose parent is an AstSelect. Child 0 is either a member
 * access or a relational operator whose left child names the output and whose right child is the
 * value. Identifier and Value derive the output name and expression from that shape, and throw for
 * any other shape. Validate defers work when in-memory functions appear, keeping a deep clone of
 * the value. Otherwise it validates normally, turns a bare reference to the source alias into a
 * TransientSelf relation, and walks the children to forbid mixing aggregates with plain member
 * access, recording IsAggregatedMember.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Data.Extensibility;

namespace DaldaVia.Data.QueryLanguage
{
	[Serializable]
	class AstMemberDeclarator : DaldaViaCommonTree
	{
		public AstMemberDeclarator()
		{
		}

		public AstMemberDeclarator(IToken token)
			: base(token)
		{
		}

		public string Identifier
		{
			get
			{
				// For a member access, the member name is used as is when the parent select has an
				// identifier. Without one, the ownership prefix is stripped and "USR_" is put in
				// front.
				var access = Children[0] as AstMemberAccess;
				if (access != null)
				{
					// The parent is expected to be an AstSelect; any other parent makes
					// selectAncestor null.
					AstSelect selectAncestor = this.Parent as AstSelect;

					if (selectAncestor.Identifier == null || String.IsNullOrEmpty(selectAncestor.Identifier.Text))
					{
						return "USR_" + ModelElement.StripOwnershipPrefix(access.Member);
					}
					return access.Member;
				}
				else
				{
					AstRelationalOperator relationalOperator = Children[0] as AstRelationalOperator;
					// In the assignment form, the left child's text gives the name, which is
					// always prefixed with "USR_" after its ownership prefix is stripped.
					if (relationalOperator != null && relationalOperator.Children.Count > 1)
					{
						var name = relationalOperator.Children[0] as DaldaViaCommonTree;
						return "USR_" + ModelElement.StripOwnershipPrefix(name.Text);
					}
					else
					{
						throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Only a MemberAccess in an assignment can be written without declaring an identifier"));
					}
				}
			}
		}

		/// <summary>
		/// Set only by Validate on the non-deferred path, via the recursive walk over the children.
		/// </summary>
		public bool IsAggregatedMember
		{
			get;
			private set;
		}

		public DaldaViaCommonTree Value
		{
			get
			{
				var access = Children[0] as AstMemberAccess;
				// The member access itself is the value; in the assignment form, the right child
				// of the relational operator is.
				if (access != null) return access;

				AstRelationalOperator relationalOperator = Children[0] as AstRelationalOperator;
				if (relationalOperator != null && relationalOperator.Children.Count > 1)
				{
					return (DaldaViaCommonTree)relationalOperator.Children[1];
				}
				else
				{
					throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Only a MemberAccess in an assignment can be written without declaring an identifier"));
				}
			}
		}

		public bool ValueIsIdentifier
		{
			get
			{
				return Value is AstIdentifier;
			}
		}

        /// <summary>
        /// Deep copy of Value taken before the first validation of a declaration with in-memory
        /// functions; once set, later Validate calls keep the first copy.
        /// </summary>
        internal DaldaViaCommonTree UntemperedValueTree
        {
            get;
            set;
        }

        internal bool ContainsInMemoryFunctions()
        {
            List<AstFunction> functions = Value.FindElements<AstFunction>();
            // A declaration counts as having in-memory functions when any function name in its
            // value matches a registered InMemoryFunction name.
            IEnumerable<string> inMemoryFunctionNames = DynamicTypeProvider.GetFunctions<InMemoryFunction>().Select(f => f.Value.Name);
            
            return inMemoryFunctionNames.Intersect(functions.Select(f => f.Children[0].Text)).Any();
        }

        protected override void Validate(ModelElement modelElement)
		{
            bool containsMemoryFunctions = ContainsInMemoryFunctions();
			if (containsMemoryFunctions)
			{
                // In-memory validation is done after the main method has run
                if (UntemperedValueTree == null)
                {
                    UntemperedValueTree = DaldaViaCommonTree.DeepClone(Value);
                }
			}
            else 
            {
                // Base validation and all following checks run only when no in-memory function is
                // present.
                base.Validate(modelElement);
                
                AstRelationalOperator relationalOperator = Children[0] as AstRelationalOperator;

                // Here we need to handle the case where we have an explicit reference to self
                // without distinct property or method
                // In other cases the collection of used relations does the trick: We can detect transient relations
                // In the case of self-references we have to insert a transient relation pointing to self
                if (relationalOperator != null && relationalOperator.Children.Count > 1)
                {
                    // we also need identifiers in this test
                    string ownership = ModelElement.GetOwnershipPrefix((relationalOperator.Children[0] as DaldaViaCommonTree).Text);
                    // The output name may carry no ownership prefix or the "USR_" prefix; any
                    // other prefix is rejected.
                    if (ownership != null && ownership != "USR_")
                        throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "You cannot use ownership prefixes in a select new with clause. Select new with clauses determine ownership on their own."));
                    // Check the identifier to be valid
                    AstIdentifier identifierNode = Value as AstIdentifier;

                    AstSourceContext sCtx = Value.FindAncestor<ISourceContextProvider>(Value).SourceContext;
                    
                    if (identifierNode != null)
                    {
                        // A bare identifier is only accepted when it equals the alias of the
                        // nearest source context.
                        if (sCtx.Alias != identifierNode.Text)
                            throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier. Only the source identifier {1} can be used in the select list.", identifierNode.Text, sCtx.Alias));

                        Relation transientRelation = new Relation()
                        {
                            Name = "TransientSelf",
                            Target = sCtx.SourceEntity
                        };

                        // The source context's own SourceContext is cast to AstFrom, so a bare
                        // alias reference needs a FROM clause there.
                        AstFrom from = sCtx.SourceContext as AstFrom;
                        // The TransientSelf relation is set up only once per FROM clause; later
                        // declarations with a bare alias skip this block.
                        if (!from.TransientRelations.ContainsKey(transientRelation.Name))
                        {
                            // Parses "alias.TransientSelf" and puts the result in place of the
                            // relational operator's right child, so the value becomes a member
                            // access through the new relation.
                            string expStr = String.Format("{0}.{1}", from.Alias, transientRelation.Name);
                            QueryLanguageExpression exp = new QueryLanguageExpression(expStr);
                            exp.Parse();

                            // replace the aliases node
                            QueryLanguageTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
                            adaptor.ReplaceChildren(Children[0], 1, 1, exp.ExpressionSyntaxTree);

                            var memberAccess = (Children[0] as AstRelationalOperator).Right as AstMemberAccess;
                            // The relation is registered as transient and added to the source
                            // entity, so that the revalidation below can resolve it and mark its
                            // reference as pointing to self.
                            from.TransientRelations.Add(transientRelation.Name, null);
                            from.SourceEntity.Relations.Add(transientRelation);

                            (Children[0] as DaldaViaCommonTree).Validate(modelElement, true);
                            memberAccess.RelationReference.TransientRelationToSelf = true;

                            // Gathers the relation paths of the entity, excluding transient
                            // relations, plus those needed by calculated properties and validation
                            // rules.
                            List<IEnumerable<string>> referenceList = new List<IEnumerable<string>>();
                            AstFrom.RecursivelyIncludeRelations(from.SourceEntity.Relations.Where(r => !from.TransientRelations.ContainsKey(r.Name)), referenceList);
                            AstFrom.IncludeRelationsOfCalculatedProperties(from.SourceEntity, referenceList, null);
                            AstFrom.IncludeRelationsOfValidationRules(from.SourceEntity, referenceList);

                            string[] selfArr = new string[] { transientRelation.Name };
                            // Each gathered path that neither ends in TransientSelf nor touches a
                            // transient relation is included again behind TransientSelf; for
                            // example, [Orders, Lines] becomes [TransientSelf, Orders, Lines].
                            foreach (IEnumerable<string> referenceItem in referenceList.Where(i => i.Last() != transientRelation.Name))
                            {
                                if (!referenceItem.Intersect(from.TransientRelations.Select(r => r.Key)).ToList().Any())
                                {
                                    from.AddIncludedRelation(selfArr.Concat(referenceItem).ToArray());
                                }
                            }
                        }
                    }
                }

                // Both flags are reset so that a repeated Validate starts its walk fresh.
                IsAggregatedMember = false;
                hasPlainMemberAccess = false;
                foreach (DaldaViaCommonTree node in Children.Cast<DaldaViaCommonTree>()) RecursiveValidate(node);
            }
        }

		private bool hasPlainMemberAccess;

		/// <summary>
		/// Depth-first walk in child order. The subtree of an aggregate is not entered, so member
		/// access inside an aggregate's arguments does not count as plain access. Nested statements
		/// are not entered either.
		/// </summary>
		private void RecursiveValidate(DaldaViaCommonTree treeNode)
		{
			// This rejects a plain member access once an aggregate has been seen, and an
			// aggregate once a plain member access has been seen.
			if (treeNode is AstMemberAccess && IsAggregatedMember)
				throw new SemanticException("Aggregation functions and non-aggregated member access clauses must not be mixed in a single member declaration.");
			if (treeNode is AstMemberAccess)
				hasPlainMemberAccess = true;
			if (treeNode is AstAggregateFunction)
			{
				if (hasPlainMemberAccess)
					throw new SemanticException("Aggregation functions and non-aggregated member access clauses must not be mixed in a single member declaration.");
				if (!IsAggregatedMember)
					IsAggregatedMember = true ;
			}
			else if (!(treeNode is AstStatement))
				if (treeNode.Children != null)
					foreach (DaldaViaCommonTree childNode in treeNode.Children.Cast<DaldaViaCommonTree>())
						RecursiveValidate(childNode);
		}
	}
}
