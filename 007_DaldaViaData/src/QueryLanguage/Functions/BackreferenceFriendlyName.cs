using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Gets the localized back reference friendly name of a relation addressed by a path.
	/// </summary>
	internal class BackreferenceFriendlyName : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BackreferenceFriendlyName"/> class 
		/// </summary>
		internal BackreferenceFriendlyName() { } 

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
			Expression expression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, null);

			MemberExpression localizer, model;
			// The method is looked up by name under NonPublic and Static, so renaming it or
			// changing its visibility makes this lookup return null.
			MethodInfo method = typeof(BackreferenceFriendlyName).GetMethod("GetBackreferenceFriendlyName", BindingFlags.Static | BindingFlags.NonPublic);
			// The model and localizer are not captured now; they are read from the environment
			// parameter's ParentContext when the expression runs.
			FunctionHelper.PreparePrerequisites(EnvironmentParameter, out localizer, out model);

			MethodInfo split = typeof(BackreferenceFriendlyName).GetMethod("Split", BindingFlags.Static | BindingFlags.NonPublic);
			// The path string is split at runtime, so a parameter value bound later is handled the
			// same way as a literal.
			return Expression.Call(null, method, model, localizer, Expression.Call(null, split, expression));
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(DaldaVia.Data.QueryLanguage.AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 2) return false; // one param, the path
			if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false; // text must be a string
			AstLiteral literalValue = function.Children[1] as AstLiteral;
			AstParameter parameterValue = function.Children[1] as AstParameter;
			// Only literals and parameters are allowed, so the path is a fixed name rather than a
			// per-row value.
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
		/// Gets the friendly name of a value that resides somewhere in a chain of backreferences.
		/// </summary>
		/// <param name="model">Current model</param>
		/// <param name="localizer">Localizer to localize the name</param>
		/// <param name="path">Path to the backreference the friendly name needs to be determined of</param>
		/// <returns>Friendly name</returns>
		private static string GetBackreferenceFriendlyName(Data.DataModel.Model model, Data.Localization.NameLocalizer localizer, string[] path)
		{
			Data.DataModel.ModelEntityBase container = null;
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			int index = -1;
			bool isRelation = false;
			string referencingRelationFullname = null;
			// Only "Entity" or "Entity.Relation" paths are resolved; longer paths fall back to the
			// joined text. Split never returns an empty array, so path[0] always exists.
			if (path != null && path.Count() <= 2)
			{
				model.Entities.TryGetValue(path[0], out container);
				if (container != null && path.Count() == 1)
				{
					// A bare entity name is returned unlocalized, unlike in FriendlyName, which
					// localizes entities.
					return String.Join(".", path);
				}
				else if (container != null && path.Count() == 2)
				{
					int relativeIndex;
					container.ContentMap.TryGetFullInfo(path[1], out index, out isRelation, out relativeIndex, out referencingRelationFullname);
					if (index > -1)
					{
						// A path naming a property rather than a relation falls through to the raw
						// path text.
						if (isRelation)
						{
							// This indexes Relations, not AllRelations, so a relation known to the
							// content map but absent from Relations throws here.
							return localizer.GetLocalizedBackReferenceFriendlyName(container.Relations[path[1]], culture);
						}
					}
				}
				return String.Join(".", path);
			}
			// If path is null, String.Join returns an empty string.
			return String.Join(".", path);
		}

		/// <summary>
		/// Splits a dotted path into its parts
		/// </summary>
		/// <param name="path">Path to relations and/or properties, used in a query expression</param>
		/// <returns>Parts of the path</returns>
		private static string[] Split(string path)
		{
			// This throws on a null path, so a null parameter value fails before the name lookup
			// runs.
			return path.Split('.');
		}
	}
}
