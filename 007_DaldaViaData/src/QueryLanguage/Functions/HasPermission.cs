/*
 * Compiles a permission check on the current record into a call to
 * PermissionEvaluator.HasInitialEntityPermission, with the permission type fixed when the tree is
 * built.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;




namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class HasPermission : AbstractFunction
    {
        internal HasPermission()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // The permission name is parsed from the node text at build time. Enum.Parse is
            // case-sensitive here and throws ArgumentException for an unknown name.
            var permissionType = (PermissionType)Enum.Parse(typeof(PermissionType), function.Children[2].ToString());

            // The non-public static method is matched by name and by the exact parameter types
            // (EntityObject, PermissionType).
            var mi = typeof(PermissionEvaluator).GetMethod("HasInitialEntityPermission", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(EntityObject), typeof(PermissionType) }, null);
            // The lambda parameter param is passed as the entity, so child 1 is only type-checked
            // in Validate and is never translated.
            return Expression.Call(mi, new Expression[] { param, Expression.Constant(permissionType) });
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 3)
            {
                return false;
            }

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(EntityObject))
            {
                return false;
            }

            if (((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(string))
            {
                return false;
            }
            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(bool?);
        }
    }
}
