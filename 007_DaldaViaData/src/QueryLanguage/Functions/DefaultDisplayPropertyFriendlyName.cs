using System;
using System.Linq.Expressions;
using System.Reflection;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Gets the localized friendly name of the default display property of an entity.
	/// </summary>
	internal class DefaultDisplayPropertyFriendlyName : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultDisplayPropertyFriendlyName"/> class 
		/// </summary>
		internal DefaultDisplayPropertyFriendlyName() { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			// Validate ensures this is a literal, so its text is the entity name baked into a
			// constant. Whether Text still includes quote characters depends on the parser.
			string modelEntityName = function.Children[1].Text;

			MemberExpression localizer, model;
			MethodInfo method = typeof(DefaultDisplayPropertyFriendlyName).GetMethod("GetDefaultDisplayPropertyFriendlyName", BindingFlags.Static | BindingFlags.NonPublic);
			FunctionHelper.PreparePrerequisites(EnvironmentParameter, out localizer, out model);
			return Expression.Call(null, method, model, localizer, Expression.Constant(modelEntityName));
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 2) return false; // one param, the entity name
			if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false; // text must be a string
			// Unlike FriendlyName, parameters are rejected here, because the name is read from the
			// tree at build time.
			if (!(function.Children[1] is AstLiteral)) return false; // first param must be a constant 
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
		/// Gets the friendly name of the default display property of the specifed model entity
		/// </summary>
		/// <param name="model">Current model</param>
		/// <param name="localizer">Localizer to localize the name</param>
		/// <param name="modelEntityName">Name of the model entity</param>
		/// <returns>Friendly name</returns>
		private static string GetDefaultDisplayPropertyFriendlyName(Data.DataModel.Model model, Data.Localization.NameLocalizer localizer, string modelEntityName)
		{
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			Data.DataModel.ModelEntityBase container;
			// The lookup happens per evaluation against the model current at run time, not the one
			// seen at build time.
			if (model.Entities.TryGetValue(modelEntityName, out container))
			{
				int index = -1;
				bool isRelation;
				int relativeIndex;
				string referencingRelationFullname;
				// The out values are used only when index is above -1; TryGetFullInfo's failure
				// value of -1 is what the check below relies on.
				container.ContentMap.TryGetFullInfo(container.DefaultDisplayPropertyName, out index, out isRelation, out relativeIndex, out referencingRelationFullname);
				if (index > -1)
				{
					if (isRelation)
					{
						// The default display member may be a relation, and then the relation's
						// name is localized rather than a property's.
						return localizer.GetLocalizedFriendlyName(container.Relations[container.DefaultDisplayPropertyName], culture);
					}
					return localizer.GetLocalizedFriendlyName(container.Properties[container.DefaultDisplayPropertyName], culture);
				}
				// The entity exists but its default display name is not in the content map, so the
				// model is inconsistent and this is raised as an operation error, not an argument
				// error.
				throw new InvalidOperationException(String.Format("Could not get default display property '{0}' of entity '{1}' while determining default display property friendly name.", container.DefaultDisplayPropertyName, modelEntityName));
			}
			// An unknown entity name throws instead of falling back to the raw text, unlike
			// FriendlyName.
			throw new ArgumentException(String.Format("Entity '{0}' was not found while determining default display property friendly name.", modelEntityName));
		}
	}
}
