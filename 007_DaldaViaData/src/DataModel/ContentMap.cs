using System.Linq;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel
{
    // Represents a table <key, value> 
    // <column name, column index>
    [DataContract]
    internal sealed class ContentMap
    {
        /// <summary>
        /// Maps the text into internal field indices.
        /// </summary>
        [DataMember]
        private System.Collections.Generic.Dictionary<string, ContentInfo> map = new System.Collections.Generic.Dictionary<string, ContentInfo>(16);

        /// <summary>
        /// Counts only entries added with name equal to prefixedName, so extra names for the same
        /// element do not raise it.
        /// </summary>
        public int Count { get; private set; }

        internal ModelElementInformation[] ModelElements { get; set; }

        /// <summary>
        /// A struct, so lookups hand out copies; changing one does not change the map.
        /// </summary>
        private struct ContentInfo
        {
            public int Index { get; set; }
            public bool IsRelation { get; set; }
            public int RelationIdentfierIndex { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Provides direct access via <see cref="ModelElement"/> name.
        /// </summary>
        public int this[string name] => this.map[name].Index;

        /// <summary>
        /// Provides indirect access via the element index.
        /// </summary>
        public string this[int index] => this.map.Where(v => v.Value.Index == index).OrderByDescending(u => u.Key.Length).First().Key;

        /// <summary>
        /// Returns -1 when the name is absent instead of throwing like the indexer.
        /// </summary>
        public int TryGetIndex(string name)
        {
            if (this.map.TryGetValue(name, out var tmp))
            {
                return tmp.Index;
            }
            return -1;
        }

        public bool ContainsKey(string name)
        {
            return this.map.ContainsKey(name);
        }

        /// <summary>
        /// Adds a name index pair to first match the <paramref name="index"/> and second match the <paramref name="name"/>.
        /// </summary>
        public void Add(string name, int index, bool isRelation, int relationIdentfierIndex, string prefixedName)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name before Count changes;
            // names compare case-sensitively.
            this.map.Add(name, new ContentInfo { Index = index, IsRelation = isRelation, RelationIdentfierIndex = relationIdentfierIndex, Name = prefixedName });
            if(name == prefixedName)
                this.Count++;
        }

        public bool TryGetFullInfo(string name, out int index, out bool isRelation, out int relationIdentifierIndex, out string prefixedName)
        {
            var found = this.map.TryGetValue(name, out var tmp);
            if (found)
            {
                index = tmp.Index;
                isRelation = tmp.IsRelation;
                prefixedName = tmp.Name;
                relationIdentifierIndex = tmp.RelationIdentfierIndex;
                return found;
            }

            // On a miss both indices are -1 and prefixedName is null.
            index = -1;
            isRelation = false;
            prefixedName = null;
            relationIdentifierIndex = -1;
            return found;
        }
    }
}
