/*
 * Builds a permission check for the entity of the current query: the permission name in the second
 * argument is parsed once at build time, and the call to
 * PermissionEvaluator.HasInitialEntityPermission receives the lambda parameter and that constant.
 */
using System;
using System.Linq.Expressions;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Reflection;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal class HasPermission : AbstractFunction
	{
		internal HasPermission()
		{ }

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
			// PermissionType member.
			PermissionType pt = (PermissionType)Enum.Parse(typeof(PermissionType), function.Children[2].ToString());

			// The entity passed is param, not the translated first argument, which Validate only
			// type-checks.
			return Expression.Call(typeof(PermissionEvaluator).GetMethod("HasInitialEntityPermission", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(EntityObject), typeof(PermissionType) }, null),
				new Expression[] {
					param,
					Expression.Constant(pt)
				});
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 3)
				return false;
			if ((function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(EntityObject))
				return false;
			if ((function.Children[2] as DaldaViaCommonTree).GetClrType() != typeof(string))
				return false;

			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(bool?);
		}
	}
}
