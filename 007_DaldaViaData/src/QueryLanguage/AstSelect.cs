/*
 * Holds the select clause of a parsed query and, during validation, settles which model entity the
 * query returns. That entity is the FROM entity when the select identifier equals the FROM alias,
 * or an existing named entity whose members are checked one by one, or a newly built anonymous
 * entity with one property or relation per select-list member. The select list is split into plain
 * properties, relations and in-memory members, and these groups drive the grouping decision.
 * ValidateEnvironment reads ResultModelEntity, which only Validate assigns. It then compiles each
 * in-memory member against that entity and stores it in InMemoryEvaluatedMembers under the member
 * identifier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;
using System.Globalization;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Data.Extensibility;
using DaldaVia.Data.Sync;

namespace DaldaVia.Data.QueryLanguage
{
	[Serializable]
	internal class AstSelect : DaldaViaCommonTree
	{
		public AstSelect()
		{
			// Both constructors create the dictionary so that ValidateEnvironment can look members
			// up and add to it without creating it first.
			this.InMemoryEvaluatedMembers = new Dictionary<string, CompiledExpression<object>>();
		}


		public AstSelect(IToken token)
			: base(token)
		{
			this.InMemoryEvaluatedMembers = new Dictionary<string, CompiledExpression<object>>();
		}

		public DaldaViaCommonTree Identifier { get; set; }
		public ModelEntityBase ResultModelEntity { get; private set; }

		public List<AstMemberDeclarator> SelectList { get; set; }

        public bool HasSelectListMembers
        {
			get
            {
				return SelectListProperties.Any() || SelectListRelations.Any();
            }
		}

		/// <summary>
		/// Cache for SelectListProperties, filled on first read and never reset, so later changes
		/// to SelectList are not reflected in it.
		/// </summary>
		private IEnumerable<AstMemberDeclarator> selectListProperties;

		public IEnumerable<AstMemberDeclarator> SelectListProperties
		{
			get
			{
				if (selectListProperties == null)
				{
					// Keeps only members read directly as columns: relation accesses, bare
					// identifiers (which become relations) and members using in-memory functions
					// are all left out.
					selectListProperties = SelectList.Where(sl => !(sl.Value is AstMemberAccess && ((AstMemberAccess)sl.Value).MemberIsRelation) && !sl.ContainsInMemoryFunctions() && !(sl.Value is AstIdentifier)).ToList();
				}

				return selectListProperties;
			}
		}

		public IEnumerable<AstMemberDeclarator> SelectListPropertiesWithoutAggregations
		{
			get
			{
				// Unlike SelectListProperties this is not cached, keeps bare identifiers and also
				// drops aggregated members.
				return SelectList.Where(sl => !sl.IsAggregatedMember && !(sl.Value is AstMemberAccess && ((AstMemberAccess)sl.Value).MemberIsRelation) && !sl.ContainsInMemoryFunctions()).ToList();
			}
		}

		public IEnumerable<AstMemberDeclarator> SelectListRelations
		{
			get
			{
				// Bare identifiers count as relations because CreateAnonymousModelEntity turns
				// each one into a relation to its source context's entity.
				return SelectList.Where(sl => (sl.Value is AstMemberAccess && ((AstMemberAccess)sl.Value).MemberIsRelation) || (sl.Value is AstIdentifier)).ToList();
			}
		}

		public bool NeedsGrouping
		{
			get
			{
				// Grouping must be performed if at least one aggregation function has been specified in the selection list AND at least one non-aggregation property has been
				// specified in the selection list OR the query contains a subquery.
				if (SelectList != null)
				{
					// For example, a list holding only an aggregate groups only inside a subquery,
					// while an aggregate next to a plain column or a relation always groups.
					// Parent is expected to supply the source context.
					if (SelectList.Where(sl => sl.IsAggregatedMember).Count() > 0)
					{
						return SelectListPropertiesWithoutAggregations.Count() > 0 || SelectListRelations.Count() > 0 || ((ISourceContextProvider)Parent).SourceContext.IsSubquery;
					}
				}

				return false;
			}
		}

		public bool VariableSelectList { get; set; }

        public bool ReadVersionInfoOnly { get; set; }

        public bool NeedsNewId { get; set; }

        /// <summary>
        /// Compiled in-memory members keyed by member identifier, filled by ValidateEnvironment.
        /// </summary>
        public IDictionary<string, CompiledExpression<object>> InMemoryEvaluatedMembers { get; set; }

        public bool HasTopClause { get; set; }

        public int TopCount { get; set; }

        /// <summary>
        /// Maps each property created for an anonymous entity to the source property it was derived
        /// from.
        /// </summary>
        public IDictionary<ModelProperty, ModelProperty> PropertiesToTranslate { get { return propertiesToTranslate; } set { propertiesToTranslate = value; } }

        private IDictionary<ModelProperty, ModelProperty> propertiesToTranslate = new Dictionary<ModelProperty, ModelProperty>();

        protected override void Validate(ModelElement model)
		{
			base.Validate(model);

			// A variable select list asks for a new id, but a member matched by entity name plus
			// uuid below clears the flag again.
			if (VariableSelectList)
			{
				NeedsNewId = true;
            }

			var stmt = FindAncestor<AstStatement>(this);

			if (this.Identifier == null || string.IsNullOrEmpty(this.Identifier.Text))
			{
				// Anonymous ("implicit") model entity.
				ResultModelEntity = CreateAnonymousModelEntity(SelectList, stmt.FromClause.SourceEntity);
			}
			else
			{
				if (this.Identifier.Text == stmt.FromClause.Alias)
				{
					// The selected entity is the source entity.
					ResultModelEntity = stmt.FromClause.SourceEntity;
				}
				else
				{
					// Check, if the entity exists.
					if (DaldaVia.Data.DataModel.Model.GetModel(model).Entities.Contains(this.Identifier.Text))
					{
						ResultModelEntity = DaldaVia.Data.DataModel.Model.GetModel(model).Entities[this.Identifier.Text];

						// Validate all properties aliased in the select list, if available. Every 
						// property has to a member of the result model entity.
						foreach (var member in this.SelectList)
						{
							var ma = member.Value as AstMemberAccess;

							// Each member identifier must name a property of the result entity
							// (and then its value must not be a relation), or a relation (and then
							// its value must be a relation access). Any other name is accepted
							// only when its value accesses a member whose name matches the entity
							// name plus uuid.
							if (ResultModelEntity.Properties.Contains(member.Identifier))
							{
								if (ma != null && ma.MemberIsRelation)
								{
									throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Cannot assign relation '{0}' to property '{1}'.", ma.Member, member.Identifier));					
								}
							}
							else if (ResultModelEntity.AllRelations.Contains(member.Identifier))
							{
								if (ma == null || ma.MemberIsRelation == false)
								{
									throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Right side of declaration for member '{0}' has to be a relation.", member.Identifier));
								}
							}
							else
							{
								if (ma == null || !UuidNameCompare.EqualsNamePlusUuid(ma.Member, ResultModelEntity.Name))
								{
									throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Model entity '{0}' does not contain property or relation '{1}'.", ResultModelEntity.Name, member.Identifier));
								}
								else
								{
									NeedsNewId = false;
								}
							}

							// The member value is validated only after its shape checks passed,
							// passing IgnorePermissions through.
							member.Value.Validate(model, IgnorePermissions, null);
						}
					}
					else
					{
						throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Alias in from-clause '{0}' does not match alias in select-clause '{1}' and is not a known model entity.", stmt.FromClause.Alias, this.Identifier.Text));
					}
				}
			}
		}

		protected override void ValidateEnvironment(ModelElement modelElement)
		{
			base.ValidateEnvironment(modelElement);

			if (SelectList != null)
			{
				foreach (var itm in SelectList.Where(m => m.ContainsInMemoryFunctions()))
				{
					CompiledExpression<object> expression = null;
					// Members that already have a compiled expression are skipped, so repeated
					// runs do not call Add with the same key twice.
					InMemoryEvaluatedMembers.TryGetValue(itm.Identifier, out expression);

					if (InMemoryEvaluatedMembers != null && expression == null)
					{
						var untemperedAst = itm.UntemperedValueTree;
						// Parameters are resolved with the constants of every enclosing source
						// context, so the compiled expression carries fixed values instead of
						// placeholders.
						var linkedSourceContexts = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(itm.Value).Select(isc => isc.SourceContext);
						var topmostSourceContext = itm.Value.FindAncestor<ISourceContextProvider>(itm.Value).SourceContext;

						// Replace all placeholders with the corresponding constant value.
						untemperedAst.ReplaceParamsWithConstants(linkedSourceContexts);

						// The expression is rebased onto a synthetic anonymous source named
						// Current whose entity is the result entity, so its member accesses
						// resolve against the result rows' columns.
						var srcContext = new AstSourceContext();
						srcContext.Alias = "Current";
						srcContext.IsAnonymous = true;

						new QueryLanguageTreeAdaptor().AddChild(srcContext, untemperedAst.ChangeSource("Current"));

						srcContext.SourceEntity = this.ResultModelEntity;

						srcContext.ValidateEnvironment(srcContext.SourceEntity, this.Environment, true, this.SkipEveryQuerySetEvaluation);

						// Member names are compared against both Name and NonPrefixedName. For
						// example, an expression using Price and Qty where the result entity only
						// has Price yields ["Qty"] and raises the error below.
						var tmpProps = itm.Value.FindElements<AstMemberAccess>().Select(a => a.Member).Except(ResultModelEntity.Properties.Select(p => p.Name)).Except(ResultModelEntity.Properties.Select(p => p.NonPrefixedName)).ToArray();

						if (tmpProps.Length > 0)
						{
							var message = string.Join(",", tmpProps);
							throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "The following members have to be selected in order for the in-memory function to work: {0}", message));
						}

						// Now compile the expression.
						var exp = ExpressionCompiler.CompileExpression<object>(untemperedAst, this.ResultModelEntity as ModelEntity, this.Environment, srcContext);

						// The expression is stored on the select that encloses the member.
						var select = itm.FindAncestor<AstSelect>(itm);

						select.InMemoryEvaluatedMembers.Add(itm.Identifier, exp);
					}
				}
			}
		}

		/// <summary>
		/// Creates a new anonymous model entity. This entity contains at least one property for every member, that has
		/// been specified in the selection list.
		/// </summary>
		/// <param name="members">AST node, that contains all tokens of the selection list.</param>
		/// <param name="sourceEntity">Entity from the FROM-clause.</param>
		/// <returns>New anonymous model entity with a property for every member.</returns>
		private ModelEntityBase CreateAnonymousModelEntity(IList<AstMemberDeclarator> members, ModelEntityBase sourceEntity)
		{
			// The random GUID makes each anonymous entity name unique per call, with dashes turned
			// into underscores.
			var resultType = new ModelEntity { Name = "ModelEntity_" + Guid.NewGuid().ToString().ToUpper(CultureInfo.InvariantCulture).Replace('-', '_') };
			resultType.Ownership = Ownership.User;
			resultType.SyncBehavior = SyncContent.None;

			// OrderBy puts false before true and keeps the original order otherwise. Plain members
			// are therefore added first, and in-memory members, which CreateProperty validates
			// against resultType, find the columns they refer to already present.
			foreach (var member in members.OrderBy(x => x.ContainsInMemoryFunctions()))
			{
				// MemberAccess...	
				var identifier = member.Value as AstIdentifier;
				var memberAccess = member.Value as AstMemberAccess;

				if (memberAccess != null && memberAccess.MemberIsRelation)
				{
					// The selected member is a relation.
					ModelEntityBase memberSourceEntity = sourceEntity;
					RelationBase sourceRelation;

					if (memberAccess.HasRelationReferencePath)
					{
						// Each path step replaces the entity with the target of the named
						// relation. For example, the path [Customer, Address] starting from Order
						// ends at Address, where Member is then looked up.
						for (int i = 0; i < memberAccess.RelationReferencePath.Length; i++)
						{
							memberSourceEntity = memberSourceEntity.AllRelations[memberAccess.RelationReferencePath[i]].Target;
						}
					}

					sourceRelation = memberSourceEntity.AllRelations[memberAccess.Member];
					CopyAndAddExistingRelation(resultType, member, sourceRelation);
				}
				else if (identifier != null)
				{
					// Use existing target as anchor point for the new tree.
					AstSourceContext sourceContext = member.Value.FindAncestor<ISourceContextProvider>(member.Value).SourceContext;
					Relation relation;

					// The new relation is named after the member, targets the source context's
					// entity and is not persisted. When no source context is found, the member
					// adds nothing.
					if (sourceContext != null)
					{
						relation = new Relation();
						relation.Name = member.Identifier;
						relation.InvariantFriendlyName = relation.Name;
						relation.BackReferenceName = "Backpointer";
						relation.BackReferenceInvariantFriendlyName = relation.BackReferenceName;
						relation.PersistBehavior = PersistBehavior.None;

						relation.Target = sourceContext.SourceEntity;
						resultType.Relations.Add(relation);
					}
				}
				else
				{
					// Aliased property.
                    CreateProperty(resultType, member, memberAccess, null);
                }
			}

			return resultType;
		}

		private void CopyAndAddExistingRelation(ModelEntity resultType, AstMemberDeclarator member, RelationBase sourceRelation)
		{
			// The copied relation takes the member identifier as its name, is not persisted and is
			// owned by the user.
			var newRelation = sourceRelation.ShallowCopy(member.Identifier, PersistBehavior.None, Ownership.User, true, true);
			resultType.AllRelations.Add(newRelation);
		}

		private void CreateProperty(ModelEntity resultType, AstMemberDeclarator member, AstMemberAccess memberAccess, Environment environment)
		{
			List<AstFunction> functions = member.Value.FindElements<AstFunction>();
			ModelProperty newProperty = null;
			ModelProperty originalProperty = null;

			if (memberAccess != null)
			{
				// The original property is only known for a direct member access whose name exists
				// on its source entity. It supplies formatting, scale and file settings below.
				memberAccess.SourceEntity.Properties.TryGetValue(memberAccess.Member, out originalProperty);
			}

			try
			{
				Type type = null;
				PersistBehavior propertyPersistBehavior = PersistBehavior.Full;

				// Check whether any of the functions in the tree is an in-memory function.
				if (functions != null && functions.Count > 0)
				{
					// A function counts as in-memory when its name, the text of its first child,
					// matches the name of any registered InMemoryFunction. Such members are kept
					// as metadata only.
					if (functions.Where(f => DynamicTypeProvider.GetFunctions<InMemoryFunction>().Select(e => e.Value.Name).Contains(f.Children[0].Text)).Count() > 0)
					{
						// There is at least one in-memory function. This function aggregates the values of its arguments into a data table.
						// Therefore at least one member along the way has to supply information for the CLR type.
						propertyPersistBehavior = PersistBehavior.MetadataOnly;

						DaldaViaCommonTree a = member.UntemperedValueTree;
						IEnumerable<AstSourceContext> linkedSourceContexts = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(member.Value).Select(isc => isc.SourceContext);
						AstSourceContext topmostSourceContext = member.Value.FindAncestor<ISourceContextProvider>(member.Value).SourceContext;

						// Replace all placeholders with the corresponding constant value.
						a.ReplaceParamsWithConstants(linkedSourceContexts);

						AstSourceContext srcContext = new AstSourceContext();
						srcContext.Alias = "Current";
						srcContext.IsAnonymous = true;

						new QueryLanguageTreeAdaptor().AddChild(srcContext, a.ChangeSource("Current"));

						srcContext.SourceEntity = resultType;

						// Validation runs against resultType as built so far, which relies on the
						// ordering in CreateAnonymousModelEntity.
						srcContext.Validate(srcContext.SourceEntity, true);

						// Try to deduce the CLR type of the expression.
						type = a.GetClrType();
					}
				}

				// If no estimated CLR type has been determined in the above sections, it's safe to directly parse the member value tree.
				if (type == null)
				{
					// Without an in-memory function the type comes straight from the member value
					// tree.
					type = member.Value.GetClrType();
				}

				// Create a new property. This automatically sets the correct database type. Name and invariant friendly name have to be attached individually.
				if (type == typeof(string))
				{
					newProperty = new TextProperty();
				}
				else if (type == typeof(bool) || type == typeof(bool?))
				{
					newProperty = new BooleanProperty();
				}
				else if (type == typeof(DateTime) || type == typeof(DateTime?))
				{
                    // Format and time display are carried over from a DateTime or calculated
                    // original. A Date original yields a DateProperty instead.
                    if (originalProperty == null)
                    {
						newProperty = new DateTimeProperty();
                    }
                    else if (originalProperty is DateTimeProperty || originalProperty is CalculatedProperty)
                    {
						newProperty = new DateTimeProperty()
                        {
							FormatPattern = ((dynamic)originalProperty).FormatPattern,
							ShowTime = ((dynamic)originalProperty).ShowTime
						};
                    }
					else if (originalProperty is DateProperty)
                    {
						newProperty = new DateProperty()
						{
							FormatPattern = ((dynamic)originalProperty).FormatPattern
                        };
					}
				}
				else if (type == typeof(decimal) || type == typeof(decimal?))
				{
					newProperty = new NumericProperty();
					// With an original property the format is copied, and scale and precision are
					// copied too when the original is numeric.
					if (originalProperty != null)
					{
						// Take over configuration from original property
						((dynamic)newProperty).FormatPattern = ((dynamic)originalProperty).FormatPattern;
						if (originalProperty is NumericProperty)
						{
							((dynamic)newProperty).Scale = ((NumericProperty)originalProperty).Scale;
							((dynamic)newProperty).Precision = ((NumericProperty)originalProperty).Precision;
						}
					}
					else
					{ 
						// Without an original the scale is the maximum over all contributors.
						// Decimal member accesses give their scale (2 if not numeric), plus or
						// minus gives 0, other operators 2, numeric literals their scale and any
						// function 2. For example, Price (scale 4) * 1.5 (scale 1) gives [4, 2,
						// 1], so the scale is 4.
						List<DaldaViaCommonTree> parseNodes = member.Value.FindElements<DaldaViaCommonTree>();

						try
						{
							// Get all scales from source property member accesses and derive new member scale from that.
							int[] scales = parseNodes
								.OfType<AstMemberAccess>().Where(p => p.GetClrType() == typeof(decimal)).Select(p => p.SourceEntity.Properties[p.Member]).Select(p => (p is NumericProperty) ? ((NumericProperty)p).Scale : 2)
								.Concat(parseNodes.OfType<AstBinaryOperator>().Select(p => (p.Type == QueryLanguageParser.PLUS || p.Type == QueryLanguageParser.MINUS) ? 0 : 2))
								.Concat(parseNodes.OfType<AstLiteral>().Select(p => (p.IsNumeric ? p.Scale : 2)))
								.Concat(parseNodes.Where(p => p is AstFunction).Select(p => 2)) // If functions have been used, set a default scale.
								.ToArray();

							// The scale of the resulting property is equal to the supremum of the scales of the contributing properties.	
							((dynamic)newProperty).Scale = (scales.Length < 1) ? 2 : scales.Max();
						}
						catch
						{
							// If no contributing property is available, which is unlikely, use a default scale of 2.
							((dynamic)newProperty).Scale = 2;
						}
					}
				}
				else if (type == typeof(Guid) || type == typeof(Guid?))
				{
					newProperty = new GuidProperty();
				}
				else if (type == typeof(byte[]))
				{
					// The binary subtype follows the original: file and entity object collection
					// originals keep their type, and anything else becomes a plain binary
					// property.
					if (memberAccess != null)
					{
						BinaryProperty binaryProperty;
						var fileProperty = originalProperty as FileProperty;

						if (fileProperty != null)
						{
							binaryProperty = new FileProperty();
						}
						else
						{
							binaryProperty = new BinaryProperty();
						}

						if (originalProperty is EntityObjectCollectionProperty)
						{
							binaryProperty = new EntityObjectCollectionProperty();
						}

						newProperty = binaryProperty;

						var originalBinaryProperty = originalProperty as BinaryProperty;

						// For a binary original, its storage type and the GUIDs of it and its
						// parent are kept on the new property.
						if (originalBinaryProperty != null)
						{
							binaryProperty.StorageType = originalBinaryProperty.StorageType;
							binaryProperty.OriginalParentElementGuid = originalProperty.Parent.ElementGuid;
							binaryProperty.OriginalElementGuid = originalProperty.ElementGuid;
						}

						// File originals also pass on their extension, MIME type and size limits
						// and their name, size and MIME column settings.
						if (fileProperty != null)
						{
							(binaryProperty as FileProperty).AllowedExtensions = fileProperty.AllowedExtensions;
							(binaryProperty as FileProperty).AllowedMimeTypes = fileProperty.AllowedMimeTypes;
							(binaryProperty as FileProperty).MaxFileSizeInKB = fileProperty.MaxFileSizeInKB;
							(binaryProperty as FileProperty).FileMimeTypeColumn = fileProperty.FileMimeTypeColumn;
							(binaryProperty as FileProperty).FileNameColumn = fileProperty.FileNameColumn;
							(binaryProperty as FileProperty).FileSizeColumn = fileProperty.FileSizeColumn;
						}
					}
				}
				else
				{
					// Any CLR type not handled above is rejected with a semantic error.
					throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Error in member '{0}'. No property type is defined for CLR type '{1}'.", member.Identifier, type.FullName));
				}

				// Configure new property.
				newProperty.Name = member.Identifier;
				// Only in-memory members get MetadataOnly; every other property is fully
				// persisted.
				newProperty.PersistBehavior = propertyPersistBehavior;
				if (originalProperty != null)
                {
					((dynamic)newProperty).InvariantFriendlyName = originalProperty.InvariantFriendlyName;
					((dynamic)newProperty).IsDefaultDisplayProperty = originalProperty.IsDefaultDisplayProperty;
					// Each new property object is added exactly once, so the mapping never
					// receives a duplicate key.
					this.propertiesToTranslate.Add(newProperty, originalProperty);
				}
			}
			catch (NotSupportedException)
			{
				// Only NotSupportedException from type deduction is turned into a semantic error
				// naming the member; other exceptions pass through unchanged.
				throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Cannot determine type of member '{0}'.", member.Identifier));
			}

			// The property is added only after it is fully configured, and it stays out of the
			// entity if any error occurs.
			resultType.Properties.Add(newProperty);
		}
	}
}
