/*
 * Links one result column, by its index in the reader row, to an entity property and to the member
 * slot that receives its value.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.Database.Install;
using System.Data.Common;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Database
{
    internal class ResultColumnMapping
    {
        private int dbColumnIndex;
		private int contentMapIndex;

		/// <summary>
		/// Index passed to EntityObject.SetMember when the column value is stored.
		/// </summary>
		public int ContentMapIndex
		{
			get { return contentMapIndex; }
			set { contentMapIndex = value; }
		}


		public int DbColumnIndex
        {
            get { return dbColumnIndex; }
            set { dbColumnIndex = value; }
        }

        public ModelProperty ModelProperty { get; set; }
    }
}
