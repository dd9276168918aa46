/*
 * Finds a column's ordinal by name, ignoring case, and returns the first match, or -1 when no
 * column matches instead of throwing.
 */
using System;
using System.Data.Common;

namespace DaldaVia.Data.Database
{
    internal static class DbDataReaderExtension
    {
        internal static Int32 IndexOf(this DbDataReader dataReader, String columnName)
        {
            for(var i = 0; i < dataReader.FieldCount; i++)
            {
                if(dataReader.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
