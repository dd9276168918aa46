/*
 * Maps variable names to sequences of entity objects; the dictionary starts out empty rather than
 * null.
 */
using System.Collections.Generic;

namespace DaldaVia.Data
{
    public class ScriptResult
    {
        public ScriptResult()
        {
            Variables = new Dictionary<string, IEnumerable<EntityObject>>();
        }

        public IDictionary<string, IEnumerable<EntityObject>> Variables { get; internal set; }
    }
}
