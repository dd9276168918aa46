/*
 * Carries a list name, query parameters and a condition string for a script list request; it holds
 * data only.
 */
using System.Collections.Generic;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data
{
    public class ScriptListRequest
    {
        public string ListName { get; set; }
        public IEnumerable<QueryParameter> QueryParameters { get; set; }
        public string Condition { get; set; }
    }
}
