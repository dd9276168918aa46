namespace DaldaVia.Data.Database
{
    using System.Collections.Generic;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The result column mapping.
    /// </summary>
    internal class ResultColumnMapping
    {
        /// <summary>
        /// Gets or sets the DbColumnIndex property.
        /// </summary>
        public int DbColumnIndex
        {
            // Ordinal of the column in the data reader that this mapping reads.
            get
            {
                return this.dbColumnIndex;
            }

            set
            {
                this.dbColumnIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the ContentMapIndex.
        /// </summary>
        public int ContentMapIndex
        {
            // Position in the entity's content map where the value read from the column is stored.
            get
            {
                return this.contentMapIndex;
            }

            set
            {
                this.contentMapIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the ModelProperty.
        /// </summary>
        public ModelProperty ModelProperty
        {
            get;
            set;
        }

        #region Data member

        /// <summary>
        /// The dbColumnIndex.
        /// </summary>
        private int dbColumnIndex;

        /// <summary>
        /// The contentMapIndex.
        /// </summary>
        private int contentMapIndex;

        #endregion Data member
    }

    /// <summary>
    /// The result relation mapping.
    /// </summary>
    internal class ResultRelationMapping
    {
        /// <summary>
        /// Gets or sets a value indicating whether the relation is included.
        /// </summary>
        public bool IsIncludedRelation
        {
            // Marks a relation that was explicitly included in the query, as opposed to one added
            // in some other way.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the RelationIndex.
        /// </summary>
        public int RelationIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the RelationName.
        /// </summary>
        public string RelationName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Relation.
        /// </summary>
        public RelationBase Relation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the RelationNameIndexMapping.
        /// </summary>
        public Dictionary<string, int> RelationNameIndexMapping
        {
            // Maps relation names to positions, which lets nested relation results be found by
            // name.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Relations.
        /// </summary>
        public ResultTableMapping[] Relations
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The result table mapping.
    /// </summary>
    internal class ResultTableMapping
    {
        /// <summary>
        /// Gets or sets the ObjectUuidColumnIndex.
        /// </summary>
        public int ObjectUuidColumnIndex
        {
            // These column indices point into the same reader row as the property mappings, so all
            // of them must come from a single select column list.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the CreationVersionColumnIndex.
        /// </summary>
        public int CreationVersionColumnIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LastUpdateVersionColumnIndex.
        /// </summary>
        public int LastUpdateVersionColumnIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the CurrentSyncSourceColumnIndex.
        /// </summary>
        public int CurrentSyncSourceColumnIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ModelEntity.
        /// </summary>
        public ModelEntityBase ModelEntity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Properties.
        /// </summary>
        public ResultColumnMapping[] Properties
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Relations.
        /// </summary>
        public ResultRelationMapping[] Relations
        {
            get;
            set;
        }
    }
}
