namespace DaldaVia.Data.Database
{
    using System;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Provides helper functionality for TVP operations
    /// </summary>
    public class TableValuedParameterHelper
    {
        /// <summary>
        /// Gets the type name for the specified data table
        /// </summary>
        /// <param name="schema">The technical tenant schema</param>
        /// <param name="table">The filled data table</param>
        /// <returns>The matching type name</returns>
        public static string GetTypeName(string schema, DataTable table)
        {
            // Only the first column decides the type. A table with no columns throws.
            Type type = table.Columns[0].DataType;
            string typeName = string.Empty;

            if (type == typeof(Guid) || type == typeof(Guid?))
                typeName = "SYS_GuidList";
            else if (type == typeof(string))
                typeName = "SYS_StringTableType";
            else if (type == typeof(decimal) || type == typeof(decimal?))
                typeName = "SYS_DecimalTableType";
            else if (type == typeof(bool) || type == typeof(bool?))
                typeName = "SYS_BooleanTableType";
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
                typeName = "SYS_DateTimeTableType";
            else
                throw new ArgumentException(string.Format("Unknown type for TVP: {0}", type));

            // For example, schema "t1" with a string column gives "t1.SYS_StringTableType".
            return string.Format("{0}.{1}", schema, typeName);
        }

        /// <summary>
        /// Builds a data table for the specified object array
        /// The data table is build according to the type of the objects
        /// found in the object list
        /// </summary>
        /// <param name="values">Object array</param>
        /// <returns>Data table with data of specified data type</returns>
        public static DataTable BuildDataTable(object[] values)
        {
            // First throws InvalidOperationException when values is empty or holds only nulls.
            // GetType on a boxed value never returns a Nullable type, so only the plain type
            // checks can match.
            Type type = values.First(x => x != null).GetType();
            DataTable result = new DataTable();

            // Guid columns are named ElementUuid and all others Element. These names must match
            // the server table types chosen by GetTypeName.
            if (type == typeof(Guid))
                result.Columns.Add("ElementUuid", type);
            else if (type == typeof(string))
                result.Columns.Add("Element", type);
            else if (type == typeof(decimal) || type == typeof(decimal?))
                result.Columns.Add("Element", type);
            else if (type == typeof(bool) || type == typeof(bool?))
                result.Columns.Add("Element", type);
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
                result.Columns.Add("Element", type);
            else
                throw new ArgumentException(string.Format("Cannot construct DataTable for type {0}", type));

            // Nulls are kept as rows and are stored as DBNull in the DataTable.
            foreach (var value in values)
                result.Rows.Add(new object[] { value });

            return result;
        }
    }
}
