using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Gets the display value of an related object
	/// </summary>
	internal class DisplayValue : SelfSubstitutingFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayValue"/> class 
		/// </summary>
		internal DisplayValue() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="DisplayValue"/> class 
		/// </summary>
		/// <param name="context">Data context</param> 
		internal DisplayValue(DaldaVia.Data.DataContext context) : base(context) { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			// The computed type is immediately replaced by the out parameter, but the call still
			// resolves the source entity and can throw on a bad path.
			Type resultType = GetClrReturnType(function, modelEntity);
			Expression expression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, ExpressionParameters);

			var method = typeof(DisplayValue).GetMethod("GetDisplayValue", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			// The expression must yield an EntityObject, because GetDisplayValue takes
			// EntityObject.
			return Expression.Call(null, method, expression);
		}

		/// <summary>
		/// Substitutes the specified function for a sub query
		/// </summary>
		/// <param name="function">Function to substitute</param>
		/// <returns>AST</returns> 
		protected internal override DaldaViaCommonTree Substitute(AstFunction function)
		{
			DaldaViaCommonTree input = function.Children[1] as DaldaViaCommonTree;
			// The query is rewritten as the input path followed by "." and the display property
			// name, then reparsed. For example, "Employee" with display property "Name" becomes
			// "Employee.Name".
			string fragment = TcqlTreeTranslator.ConvertToString(input, false);
			DaldaVia.Data.DataModel.ModelEntityBase source = GetSourceEntity(input);
			// The source entity must be resolved from the input's position in the tree, because
			// the display property belongs to the relation's target, not to the queried entity.
			var subExpression = new QueryLanguageExpression(fragment + "." + source.DefaultDisplayPropertyName);
			subExpression.Parse();
			return subExpression.ExpressionSyntaxTree;
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 2) return false; // one param, the path
			DaldaViaCommonTree input = function.Children[1] as DaldaViaCommonTree;
			var relation = input as AstMemberAccess;
			// Only bare identifiers or member accesses that name relations are accepted, because
			// the input must resolve to an entity.
			if (!(input is AstIdentifier) && relation == null) return false; // first param must be a value or a loaded relation
			if (relation != null)
			{
				if (!relation.IsRelation) return false; // relation must request a relation
			}
			return true;
		}

		/// <summary>
		/// Gets the return data type for this instance
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Data type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			if (args != null)
			{
				var function = args[0] as AstFunction;
				if (function != null)
				{
					DaldaVia.Data.DataModel.ModelEntityBase source = GetSourceEntity(function.Children[1] as DaldaViaCommonTree);
					// This indexes Properties, so a default display member that is a relation
					// throws here.
					return source.Properties[source.DefaultDisplayPropertyName].DataType;
				}
			}
			// The string fallback applies only when no function node is supplied.
			return typeof(string);
		}

		/// <summary>
		/// Gets the display value of an object
		/// </summary>
		/// <param name="entityObject">Entity object</param>
		/// <returns>Display value</returns>
		private static object GetDisplayValue(DaldaVia.Data.EntityObject entityObject)
		{
			if (entityObject != null)
			{
				// The member is read by the runtime entity's own default display name, which may
				// differ from the statically resolved source entity.
				return entityObject.GetMember(entityObject.Entity.DefaultDisplayPropertyName);
			}
			return null;
		}

		/// <summary>
		/// Gets the source <see cref="Data.DataModel.ModelEntityBase"/> of the non-relation part of an expression  
		/// </summary>
		/// <remarks>For instance, in the expression <c>'Time recording.Employee.Respons person.Name'</c> the source entty of expression 
		/// (<c>Employee.Respons person.Name</c>) will be calculated which results in <c>Person</c></remarks>
		/// <param name="expr">Expression to get the source entity for</param>
		/// <returns>Source entity of expression</returns>
		private static DaldaVia.Data.DataModel.ModelEntityBase GetSourceEntity(DaldaViaCommonTree expr)
		{
			// The nearest ancestor that supplies a source context gives the starting entity; an
			// expression with no such ancestor throws a null reference.
			var container = expr.FindAncestor<ISourceContextProvider>(expr).SourceContext.SourceEntity;
			AstMemberAccess memberAccess = expr as AstMemberAccess;
			if (memberAccess != null)
			{
				if (memberAccess.HasRelationReferencePath)
				{
					// Each hop replaces the container with the relation's target, so the order of
					// the path must match navigation order.
					for (int i = 0; i < memberAccess.RelationReferencePath.Length; i++)
					{
						container = container.AllRelations[memberAccess.RelationReferencePath[i]].Target;
					}
					// The final member is itself treated as a relation; a property name here
					// throws KeyNotFoundException.
					container = container.AllRelations[memberAccess.Member].Target;
				}
				// "Me" means the current entity itself, so the container is left unchanged.
				if (!memberAccess.HasRelationReferencePath && memberAccess.Member != "Me")
				{
					container = container.AllRelations[memberAccess.Member].Target;
				}
			}
			return container;
		}
	}
}
