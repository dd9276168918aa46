using System;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Gets the localized friendly name of an entity, property or relation addressed by a path.
	/// </summary>
	internal class FriendlyName : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FriendlyName"/> class 
		/// </summary>
		internal FriendlyName() { }

		/// <summary>
		/// Gets the friendly name of a value that resides somewhere in a chain of properties and relations.
		/// </summary>
		/// <param name="model">Current model</param>
		/// <param name="localizer">Localizer to localize the name</param>
		/// <param name="path">Path to the property to get the friendly name of</param>
		/// <returns>Friendly name</returns>
		public static string GetFriendlyName(DaldaVia.Data.DataModel.Model model, DaldaVia.Data.Localization.NameLocalizer localizer, string[] path)
		{
			Data.DataModel.ModelEntityBase container = null;
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			int index = -1;
			bool isRelation = false;
			string referencingRelationFullname = null;

			// Only one or two segments are resolved; deeper paths return the joined text. An
			// unknown entity also falls back to the raw text.
			if (path != null && path.Count() <= 2)
			{
				model.Entities.TryGetValue(path[0], out container);
				if (container != null && path.Count() == 1)
				{
					// A single segment naming an entity returns the entity's localized name.
					return localizer.GetLocalizedFriendlyName(container, culture);
				}
				else if (container != null && path.Count() == 2)
				{
					int relativeIndex;
					// TryGetFullInfo decides whether the second segment is a relation or a
					// property; index -1 means it is unknown and the raw text is returned.
					container.ContentMap.TryGetFullInfo(path[1], out index, out isRelation, out relativeIndex, out referencingRelationFullname);
					if (index > -1)
					{
						if (isRelation)
						{
							// AllRelations is used here, unlike the Relations lookup in
							// BackreferenceFriendlyName.
							return localizer.GetLocalizedFriendlyName(container.AllRelations[path[1]], culture);
						}
						return localizer.GetLocalizedFriendlyName(container.Properties[path[1]], culture);
					}
				}
				return String.Join(".", path);
			}
			return String.Join(".", path);
		}

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(DaldaVia.Data.QueryLanguage.AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			Type resultType = null;
			// ExpressionParameters are passed so that a parameter argument resolves to its bound
			// value.
			Expression expression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, ExpressionParameters);

			MemberExpression localizer, model;
			// The lookup uses Public flags because GetFriendlyName is public; changing its
			// visibility breaks this lookup.
			var friendlyNameMethod = typeof(FriendlyName).GetMethod("GetFriendlyName", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
			FunctionHelper.PreparePrerequisites(EnvironmentParameter, out localizer, out model);

			var splitMethod = typeof(FriendlyName).GetMethod("Split", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			return Expression.Call(null, friendlyNameMethod, model, localizer, Expression.Call(null, splitMethod, expression));
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 2) return false; // one param, the path
			if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false; // text must be a string
			AstLiteral literalValue = function.Children[1] as AstLiteral;
			AstParameter parameterValue = function.Children[1] as AstParameter;
			if (literalValue == null && parameterValue == null) return false; // first param must be a parameter (processed and translated earlier) or a constant
			return true;
		}

		/// <summary>
		/// Gets the return data type for this instance
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Data type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(string);
		}

		/// <summary>
		/// Splits a dotted path into its parts
		/// </summary>
		/// <param name="path">Path to relations and/or properties, used in a query expression</param>
		/// <returns>Parts of the path</returns>
		private static string[] Split(string path)
		{
			// A null path throws NullReferenceException at run time.
			return path.Split('.');
		}
	}
}
