/*
 * Formats values as TCQL literals and assembles TCQL query text. The ToTCQLString overloads and
 * EscapeTCQLString turn dates, GUIDs and strings into literals. BuildCondition uses them to turn a
 * key/value dictionary into equality tests on an entity's properties and relations, joined with
 * And. CollectQueryAndParameters merges the parameter lists of a ConditionBuilderParams. It then
 * combines the parsed statement's clauses, the hidden conditions built by BuildCondition and two
 * extra condition strings into one query.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using DaldaVia.Data.DataModel;

    public class ConditionBuilder
    {
        /// <summary>
        /// Text written in place of a null value in the fallback branch of BuildCondition.
        /// </summary>
        public static string TCQLNullString
        {
            get
            {
                return "Null";
            }
        }

        /// <summary>
        /// The date is wrapped in # and fractional seconds are dropped, so two values within the
        /// same second give the same literal.
        /// </summary>
        public static string ToTCQLString(DateTime dateTime)
        {
            return string.Format("#{0}#", dateTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Guid.ToString() gives the 36-character hyphenated form, so the literal is 38 characters
        /// including the braces.
        /// </summary>
        public static string ToTCQLString(Guid guid)
        {
            return "{" + guid.ToString() + "}";
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped; in the other order, the backslash
        /// just added before each quote would be doubled too. Example: O'Brien becomes O\'Brien.
        /// </summary>
        public static string EscapeTCQLString(string s)
        {
            return s.Replace("\\", "\\\\")
                .Replace("'", "\\'");
        }

        public static string ToTCQLString(string s)
        {
            return "'" + EscapeTCQLString(s) + "'";
        }

        /// <summary>
        /// Each key is looked up first as a property, then as a relation. Entries that match
        /// neither add nothing. So do entries whose value is null or of another type for a date,
        /// decimal, bool or GUID property. An empty dictionary therefore yields an empty string.
        /// </summary>
        public static string BuildCondition(Dictionary<string, object> conditionParams, ModelEntityBase sourceEntity)
        {
            if (sourceEntity == null)
                throw new ArgumentException("SourceEntity");

            var condition = new StringBuilder();

            foreach (var entry in conditionParams)
            {
                // The separator is added before the entry is inspected and removed again when the
                // entry appends nothing.
                int mark = condition.Length;
                if (mark > 0)
                    condition.Append(" And ");

                ModelProperty property = null;
                if (sourceEntity.Properties.TryGetValue(entry.Key, out property))
                {
                    // The as casts to nullable types give null for a value of a different type,
                    // such as an int for a decimal property, and that entry is dropped.
                    if (property.DataType == typeof(DateTime) || property.DataType == typeof(DateTime?))
                    {
                        DateTime? value = entry.Value as DateTime?;
                        if (value != null)
                            condition.AppendFormat("Current.{0} = {1}", property.Name, ToTCQLString(value.Value));
                    }
                    else if (property.DataType == typeof(decimal) || property.DataType == typeof(decimal?))
                    {
                        decimal? value = entry.Value as decimal?;
                        if (value != null)
                            condition.AppendFormat("Current.{0} = {1}", property.Name, value.Value.ToString(CultureInfo.InvariantCulture));
                    }
                    else if (property.DataType == typeof(bool) || property.DataType == typeof(bool?))
                    {
                        bool? value = entry.Value as bool?;
                        if (value != null)
                            condition.AppendFormat("Current.{0} = {1}", property.Name, value.Value.ToString());
                    }
                    else if (property.DataType == typeof(Guid) || property.DataType == typeof(Guid?))
                    {
                        Guid? value = entry.Value as Guid?;
                        if (value != null)
                            condition.AppendFormat("Current.{0} = {1}", property.Name, ToTCQLString(value.Value));
                    }
                    else
                    {
                        // Any other property type is compared as a quoted string of the value's
                        // ToString(); a null value is compared with Null.
                        condition.AppendFormat("Current.{0} = {1}", property.Name, entry.Value == null ? TCQLNullString : ToTCQLString(entry.Value.ToString()));
                    }
                }
                else
                {
                    // A relation entry applies only when its value is an EntityObject; it compares
                    // the target's Uuid field, reached through the relation, with the object's
                    // ObjectUuid.
                    RelationBase relation;
                    sourceEntity.AllRelations.TryGetValue(entry.Key, out relation);
                    var value = entry.Value as EntityObject;
                    if (relation != null && value != null)
                    {
                        // Example: a relation Owner whose target's non-prefixed name is Person
                        // gives Current.Owner.PersonUuid = {guid}.
                        condition.AppendFormat("Current.{1}.{0}Uuid = {2}", relation.Target.NonPrefixedName,
                            relation.Name, ToTCQLString(value.ObjectUuid));
                    }
                }

                // Five is the length of " And ". With mark 20 the separator makes the length 25,
                // and if nothing followed, it is cut back to 20. A first entry has no separator,
                // and every test it could append starts with Current., so it never appends exactly
                // five characters.
                if (condition.Length == mark + 5)
                    condition.Length = mark;
            }
            
            return condition.ToString();
        }

        /// <summary>
        /// queryParameters is filled whether or not a statement is given. The first parameter with
        /// a given name wins, so form parameters take precedence over external ones, and both over
        /// hidden conditions.
        /// </summary>
        internal static void CollectQueryAndParameters(AstStatement astStatement, ModelEntityBase sourceEntity, ConditionBuilderParams conditions, out string query, out List<QueryParameter> queryParameters)
        {
            queryParameters = new List<QueryParameter>();

            // parameters set by the user on the filter form
            if (conditions.FilterFormParameters != null)
                queryParameters.AddRange(conditions.FilterFormParameters);
            // parameters added from external source
            if (conditions.ExternalParameters != null)
            {
                foreach (var param in conditions.ExternalParameters)
                {
                    if (queryParameters.FirstOrDefault(q => q.Name == param.Name) == null)
                        queryParameters.Add(param);
                }
            }
            if (conditions.HiddenConditions != null)
            {
                foreach (var param in conditions.HiddenConditions)
                {
                    // Hidden entries are checked and added under a
                    // "BackReferenceList_" prefix, with a "Uuid" suffix for entity values.
                    if (queryParameters.FirstOrDefault(q => q.Name == "BackReferenceList_" + param.Key + (param.Value is EntityObject ? "Uuid" : string.Empty)) == null)
                    {
                        var entity = param.Value as EntityObject;
                        if (entity != null)
                            queryParameters.Add(QueryParameter.CreateInternal("BackReferenceList_" + param.Key + "Uuid", entity.ObjectUuid));
                        else
                            queryParameters.Add(QueryParameter.CreateInternal("BackReferenceList_" + param.Key, param.Value));
                    }
                }
            }

            if (astStatement != null)
            {
                // Only counts are compared: distinct parameter names in the tree against collected
                // parameters. A list of the right size but with other names passes this check.
                var parametersCount = astStatement.FindElements<AstParameter>().Select(p => p.Text)
                    .Distinct().Count();
                if (parametersCount > queryParameters.Count)
                {
                    throw new Exception("Parameters not set.");
                }

                var hiddenCondition = string.Empty;
                if (conditions.HiddenConditions != null)
                {
                    hiddenCondition = ConditionBuilder.BuildCondition(conditions.HiddenConditions, sourceEntity);
                }

                string fromSegment = TcqlTreeTranslator.ConvertToString(astStatement.FromClause, false);
                var whereCondition = TcqlTreeTranslator.ConvertToString(astStatement.WhereClause, false);
                // The where clause comes back with its own keyword; the six characters of "Where "
                // are removed so it can be wrapped and joined with the other conditions.
                if (whereCondition.StartsWith("Where "))
                    whereCondition = whereCondition.Substring(6);
                var orderbyCondition = TcqlTreeTranslator.ConvertToString(astStatement.OrderByClause, false);

                // select segment
                var selectCondition = TcqlTreeTranslator.ConvertToString(astStatement.SelectClause, false);

                // Each non-empty part is parenthesised and only the first gets the Where keyword.
                // Example: where A = 1 and hidden Current.X = 'y' give Where (A = 1) And
                // (Current.X = 'y').
                var effectiveCondition = string.Empty;
                if (!string.IsNullOrEmpty(whereCondition))
                    effectiveCondition += (string.IsNullOrEmpty(effectiveCondition) ? "Where " : " And ") + "(" + whereCondition + ")";
                if (!string.IsNullOrEmpty(hiddenCondition))
                    effectiveCondition += (string.IsNullOrEmpty(effectiveCondition) ? "Where " : " And ") + "(" + hiddenCondition + ")";
                if (!string.IsNullOrEmpty(conditions.Condition))
                    effectiveCondition += (string.IsNullOrEmpty(effectiveCondition) ? "Where " : " And ") + "(" + conditions.Condition + ")";
                if (!string.IsNullOrEmpty(conditions.FilterCondition))
                    effectiveCondition += (string.IsNullOrEmpty(effectiveCondition) ? "Where " : " And ") + "(" + conditions.FilterCondition + ")";

                // The segments are joined by single spaces, so empty segments leave extra spaces
                // in the text.
                query = string.Format("{0} {1} {2} {3}", fromSegment, effectiveCondition, orderbyCondition, selectCondition);
            }
            else
            {
                // Without a statement, the query is this fixed text and no parameter check or
                // condition is built; the parameters gathered above are still returned.
                query = "<Python Code>";
            }
        }
    } 
}
