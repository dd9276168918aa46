using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a compiled expression.
	/// </summary>
	public abstract class CompiledExpressionBase<T>
	{
		#region fields
		private string expression;
		private AstSourceContext ast;
		private Type dataType;
		private IEnumerable<string> properties;
		private IEnumerable<string> relations;
		private IEnumerable<IAstMemberAccessNode> memberAccesses;
		#endregion

		#region constructor
		/// <summary>
		/// Stores the references as given, so the enumerables are read again each time they are
		/// enumerated.
		/// </summary>
		internal CompiledExpressionBase(string expression, AstSourceContext ast, Type dataType, IEnumerable<string> properties, IEnumerable<string> relations, IEnumerable<IAstMemberAccessNode> memberAccesses)
		{
			this.expression = expression;
			this.ast = ast;
			this.properties = properties;
			this.relations = relations;
			this.memberAccesses = memberAccesses;
			this.dataType = dataType;
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets the member accesses.
		/// </summary>
		/// <value>The member accesses.</value>
		internal IEnumerable<IAstMemberAccessNode> MemberAccesses
		{
			get { return this.memberAccesses; }
		}

		/// <summary>
		/// Gets referenced properties.
		/// </summary>
		/// <value>The properties.</value>
		internal IEnumerable<string> Properties
		{
			get { return this.properties; }
		}

		/// <summary>
		/// Gets the relations.
		/// </summary>
		/// <value>The relations.</value>
		internal IEnumerable<string> Relations
		{
			get { return this.relations; }
		}

		/// <summary>
		/// Indicates the expected data type for the expression evaluation result.
		/// </summary>
		internal Type DataType
		{
			get { return this.dataType; }
		}

		/// <summary>
		/// Gets the ast.
		/// </summary>
		/// <value>The ast.</value>
		internal AstSourceContext Ast
		{
			get { return this.ast; }
		}

		/// <summary>
		/// Gets the expression.
		/// </summary>
		/// <value>The expression.</value>
		internal string Expression
		{
			get { return this.expression; }
			private set
			{
				if (this.expression != value)
				{
					this.expression = value;
				}
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// Returns all model elements (properties and relations) that are accessed by this BaseExpression,
		/// if the function was created from an expression.
		/// </summary>
		/// <param name="rootEntity">The starting point for the element discovery. In case of an entity this is the ModelEntity instance, for datasets this is the ModelDataset instance.</param>
		/// <param name="expandCalculatedProperties">Indicates the result property should also return elements that are referenced by the expression of calculated properties.</param>
		/// <param name="environment">The environment in which to look up the elements. Environment values can be relations, for which the method will also return the related elements.</param>
		/// <returns>A distinct list of elements.</returns>
		/// <remarks>If this function was not created from an expression the result will miss all elements access from outside the function and depend on the reflection implementation of the function.</remarks>
		public IEnumerable<ModelElement> FindAccessedElements(ModelEntityBase rootEntity, bool expandCalculatedProperties = true, Environment environment = null)
		{
			foreach (IAstMemberAccessNode ma in this.MemberAccesses)
			{
				// Nodes that report environment access but are not AstEnvironmentAccess are
				// skipped, since they carry no resolvable path here.
				if (ma.IsEnvironmentAccess && !(ma is AstEnvironmentAccess)) continue;

				ModelEntityBase entity = null;

				// Environment accesses are skipped when no environment is passed, or when the root
				// value is not an entity, so the result may be incomplete rather than failing.
				if (ma.Source == "Environment")
				{
					if (environment == null)
						continue;
					if (ma.RelationReferencePath != null)
					{
						if (!(environment[ma.RelationReferencePath[0]] is EntityObject envEntity))
							continue;
						entity = envEntity.Entity;

						// Skip(1) drops the environment root name, which is not a relation on the
						// entity; the remaining segments are walked as relations.
						foreach (var relationName in ma.RelationReferencePath.Skip(1))
						{
							RelationBase relation = null;
							if (entity.AllRelations.TryGetValue(relationName, out relation))
							{
								yield return relation;
								entity = relation.Target;
							}
							else
							{
								// An unknown relation name stops enumeration with an exception,
								// even after earlier elements have been yielded.
								throw new Exception(String.Format("relation '{0}' not found on entity '{1}'", relationName, entity.Name));
							}
						}
					}
					else
						continue;
				}
				else
				{
					entity = rootEntity;

					if (ma.RelationReferencePath != null)
					{

						foreach (var relationName in ma.RelationReferencePath)
						{
							RelationBase relation = null;
							if (entity.AllRelations.TryGetValue(relationName, out relation))
							{
								yield return relation;
								entity = relation.Target;
							}
							else
							{
								throw new Exception(String.Format("relation '{0}' not found on entity '{1}'", relationName, entity.Name));
							}
						}
					}
				}

				// Entity is set here, since environment accesses without a path are skipped above.
				if (ma.IsRelation)
				{
					yield return entity.Relations[ma.Member];
				}
				else
				{
					var property = entity.Properties[ma.Member];
					// Calculated properties are returned and then expanded recursively. Duplicates
					// are not removed here, and the recursive call does not pass the environment
					// along.
					if (expandCalculatedProperties && property is CalculatedProperty calcProperty)
					{
						yield return property;

						// traverse the formula (this might return elements of its own)
						foreach (var element in calcProperty.CompiledFormula.FindAccessedElements(entity, expandCalculatedProperties))
							yield return element;
					}
					else
					{
						yield return property;
					}
				}
			}
		}
		#endregion
	}
}
