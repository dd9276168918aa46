/*
 * Returns the localized display name of an entity, or of one of its properties or relations, for a
 * dotted path such as "Entity" or "Entity.Field". GetExpressionTree passes the argument through
 * Split and then GetFriendlyName. The model and the localizer are read from the environment's
 * parent context when the expression runs. A path that cannot be resolved comes back as its own
 * text.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using DaldaVia.Data.DataModel;



namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class FriendlyName : AbstractFunction
    {
        internal FriendlyName()
        {
        }

        /// <summary>
        /// A one-segment path names an entity, and a two-segment path names a member of that
        /// entity. Longer paths, unknown entities and unknown members all fall back to the segments
        /// joined by dots, so {"Order","Foo"} gives "Order.Foo".
        /// </summary>
        public static string GetFriendlyName(Model model, Localization.NameLocalizer localizer, string[] path)
        {
            ModelEntityBase modelEntity = null;
            // Names are localized for the thread's current culture, not for the UI culture that
            // FormatNumber uses.
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var propertyCount = -1;
            var isRelation = false;
            string calcAndLookupInfoKey = null;
            if (path != null && path.Count() <= 2)
            {
                model.Entities.TryGetValue(path[0], out modelEntity);
                if (modelEntity != null && path.Count() == 1)
                {
                    return localizer.GetLocalizedFriendlyName(modelEntity, currentCulture);
                }
                else if (modelEntity != null && path.Count() == 2)
                {
                    int tmp;
                    // The content map decides whether the second segment is a relation or a
                    // property. A propertyCount above -1 marks a found member, and only isRelation
                    // is used among the other out values.
                    modelEntity.ContentMap.TryGetFullInfo(path[1], out propertyCount, out isRelation, out tmp, out calcAndLookupInfoKey);
                    if (propertyCount > -1)
                    {
                        if (isRelation)
                        {
                            return localizer.GetLocalizedFriendlyName(modelEntity.AllRelations[path[1]], currentCulture);
                        }
                        else
                        {
                            return localizer.GetLocalizedFriendlyName(modelEntity.Properties[path[1]], currentCulture);
                        }
                    }
                }
                return string.Join(".", path);
            }
            else
            {
                return string.Join(".", path);
            }
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type type;
            var e = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
            MemberExpression localizerExpression, modelExpression;
            // GetFriendlyName and the private Split are both looked up by name through reflection,
            // so renaming either one breaks the building of this expression.
            MethodInfo method = typeof(FriendlyName).GetMethod("GetFriendlyName", BindingFlags.Public | BindingFlags.Static);
            FunctionHelper.PreparePrerequisites(EnvironmentParameter, out localizerExpression, out modelExpression);

            var splitMi = typeof(FriendlyName).GetMethod("Split", BindingFlags.Static | BindingFlags.NonPublic);
            return Expression.Call(null,
                                   method,
                                  modelExpression,
                                  localizerExpression,
                                    Expression.Call(null,
                                    splitMi,
                                    e));
        }

        /// <summary>
        /// The single argument must be a string. It must also be a literal or a parameter, so a
        /// computed string expression is rejected.
        /// </summary>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2)
            {
                return false;
            }
            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string))
            {
                return false;
            }
            var literalExpression = function.Children[1] as AstLiteral;
            var parameterExpression = function.Children[1] as AstParameter;
            if (literalExpression == null && parameterExpression == null)
            {
                return false;
            }
            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        private static string[] Split(string path)
        {
            return path.Split('.');
        }
    }
}
