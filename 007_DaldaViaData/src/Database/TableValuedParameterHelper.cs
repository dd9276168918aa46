/*
 * Turns an array of same-typed values into a one-column DataTable and gives the schema-qualified
 * SQL table type name for passing it as a table-valued parameter. BuildDataTable picks the column
 * type from the first non-null value, and GetTypeName maps that column's CLR type to a type name.
 */
using System;
using System.Data;
using System.Linq;

namespace DaldaVia.Data.Database
{
  public class TableValuedParameterHelper
  {
    /// <summary>
    /// Reads only the first column; for example, schema dbo and a Guid column give
    /// dbo.SYS_GuidList. Any other type throws ArgumentException.
    /// </summary>
    public static string GetTypeName(string schema, DataTable table)
    {
      Type dataType = table.Columns[0].DataType;
      var name = string.Empty;
      if (dataType == typeof(Guid) || dataType == typeof(Guid?))
        name = "SYS_GuidList";
      else if (dataType == typeof(string))
        name = "SYS_StringTableType";
      else if (dataType == typeof(decimal) || dataType == typeof(decimal?))
        name = "SYS_DecimalTableType";
      else if (dataType == typeof(bool) || dataType == typeof(bool?))
        name = "SYS_BooleanTableType";
      else if (dataType == typeof(DateTime) || dataType == typeof(DateTime?))
        name = "SYS_DateTimeTableType";
      else
        throw new ArgumentException($"Unknown type for TVP: {dataType}");
      return $"{schema}.{name}";
    }


    public static DataTable BuildDataTable(object[] values)
    {
      // First throws InvalidOperationException when values is empty or all null. Guid values get a
      // column named ElementUuid, and every other supported type gets one named Element.
      var firstValue = values.First(x => x != null);
      var type = firstValue.GetType();
      var dataTable = new DataTable();
      if (type == typeof (Guid))
      {
        dataTable.Columns.Add("ElementUuid", type);
      }
      else if (type == typeof (string))
      {
        dataTable.Columns.Add("Element", type);
      }
      else if (type == typeof (decimal) || type == typeof (decimal?))
      {
        dataTable.Columns.Add("Element", type);
      }
      else if (type == typeof (bool) || type == typeof (bool?))
      {
        dataTable.Columns.Add("Element", type);
      }
      else if (type == typeof (DateTime) || type == typeof (DateTime?))
      {
        dataTable.Columns.Add("Element", type);
      }
      else
      {
        throw new ArgumentException($"Cannot construct DataTable for type {type}");
      }

      foreach (var value in values)
      {
        dataTable.Rows.Add(value);
      }

      return dataTable;
    }
  }
}
