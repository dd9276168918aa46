using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Gets the unique object id of an related object
	/// </summary>
	internal class ObjectUuid : SelfSubstitutingFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectUuid"/> class 
		/// </summary>
		internal ObjectUuid() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectUuid"/> class 
		/// </summary>
		/// <param name="context">Data context</param> 
		internal ObjectUuid(DaldaVia.Data.DataContext context) : base(context) { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			// The result type is overwritten by the out parameter. This call matters only because
			// it returns Guid? for any input.
			Type resultType = GetClrReturnType(function, modelEntity);
			Expression expression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, ExpressionParameters);
			Func<DaldaVia.Data.EntityObject, Guid?> method = GetObjectUuid;
			return Expression.Call(null, method.Method, new Expression[] { expression });
		}

		/// <summary>
		/// Substitutes the specified function for a sub query
		/// </summary>
		/// <param name="function">Function to substitute</param>
		/// <returns>AST</returns> 
		protected internal override DaldaViaCommonTree Substitute(AstFunction function)
		{
			DaldaViaCommonTree input = function.Children[1] as DaldaViaCommonTree;
			string fragment = TcqlTreeTranslator.ConvertToString(input, false);
			DaldaVia.Data.DataModel.ModelEntityBase source = GetSourceEntity(input);
			// The rewritten path appends the target entity's name plus "Uuid". For example, a
			// relation to "Person" becomes "X.PersonUuid", which relies on the target exposing a
			// member with that name.
			var subExpression = new QueryLanguageExpression(fragment + "." + source.Name + "Uuid");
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
			// The input must resolve to an entity for the Uuid member to exist.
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
			return typeof(Guid?);
		}

		/// <summary>
		/// Gets the unique id of an object
		/// </summary>
		/// <param name="entityObject">Entity object</param>
		/// <returns>Object Uuid</returns>
		private static Guid? GetObjectUuid(DaldaVia.Data.EntityObject entityObject)
		{
			if (entityObject != null)
			{
				// A null related object yields null instead of throwing.
				return entityObject.ObjectUuid;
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
			// This throws a null reference when no ancestor supplies a source context.
			var container = expr.FindAncestor<ISourceContextProvider>(expr).SourceContext.SourceEntity;
			AstMemberAccess memberAccess = expr as AstMemberAccess;
			if (memberAccess != null)
			{
				if (memberAccess.HasRelationReferencePath)
				{
					for (int i = 0; i < memberAccess.RelationReferencePath.Length; i++)
					{
						container = container.AllRelations[memberAccess.RelationReferencePath[i]].Target;
					}
					// The last member must also be a relation, otherwise the indexer throws.
					container = container.AllRelations[memberAccess.Member].Target;
				}
				// "Me" keeps the current entity, so its own Uuid member is targeted.
				if (!memberAccess.HasRelationReferencePath && memberAccess.Member != "Me")
				{
					container = container.AllRelations[memberAccess.Member].Target;
				}
			}
			return container;
		}
	}
}
