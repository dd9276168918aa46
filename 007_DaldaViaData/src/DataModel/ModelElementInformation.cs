/*
 * Mutable struct bundling a model element with two indexes, a relation flag and its name with and
 * without a prefix.
 */
namespace DaldaVia.Data.DataModel
{
    internal struct ModelElementInformation
    {
        public int Index { get; set; }

        public int RelationIdentifierIndex { get; set; }

        public bool IsRelation { get; set; }

        public string PrefixedName { get; set; }

        public string NonPrefixedName { get; set; }

        public ModelElement ModelElement { get; set; }
    }
}
