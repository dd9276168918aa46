/*
 * Holds the column indexes of one entity's identifying and version columns in a reader row, plus
 * its property and relation mappings; a DBNull in the UUID column means the row has no object for
 * this table.
 */
using System.Data.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Database
{
	internal class ResultTableMapping
	{
		public int ObjectUuidColumnIndex
		{
			get;
			set;
		}

		public int CreationVersionColumnIndex
		{
			get;
			set;
		}

		public int LastUpdateVersionColumnIndex
		{
			get;
			set;
		}

		public int CurrentSyncSourceColumnIndex
		{
			get;
			set;
		}

		public ModelEntityBase ModelEntity
		{
			get;
			set;
		}

		public ResultColumnMapping[] Properties
		{
			get;
			set;
		}

		public ResultRelationMapping[] Relations
		{
			get;
			set;
		}
	}
}
