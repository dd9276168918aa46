/*
 * Describes one relation of a result table: whether the related object is included in the row, and
 * the member index and name where it is stored.
 */
using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.Database.Install;

namespace DaldaVia.Data.Database
{
    internal class ResultRelationMapping
    {
		public bool IsIncludedRelation
		{
			get;
			set;
		}

		public int RelationIndex
		{
			get;
			set;
		}

		public string RelationName
		{
			get;
			set;
		}

        public RelationBase Relation
        {
            get;
            set;
        }

		public Dictionary<string, int> RelationNameIndexMapping
		{
			get;
			set;
		}

		/// <summary>
		/// DeserializeRelations expects exactly one element.
		/// </summary>
		public ResultTableMapping[] Relations
		{
			get;
			set;
		}
    }
}
