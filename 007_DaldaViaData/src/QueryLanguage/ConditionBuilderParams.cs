/*
 * Holds the inputs CollectQueryAndParameters reads: parameter lists merged by name, hidden
 * key/value conditions, and two condition strings ANDed into the query.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using System.Collections.Generic;

    public class ConditionBuilderParams
    {
        public List<QueryParameter> FilterFormParameters { get; set; }

        public List<QueryParameter> ExternalParameters { get; set; }

        public Dictionary<string, object> HiddenConditions { get; set; }

        public string Condition { get; set; }

        public string FilterCondition { get; set; }
    }
}
