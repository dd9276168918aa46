/*
 * SQL dialect the templates render for: the local SQL Server Compact file or the server database.
 */
namespace DaldaVia.Data.Database.StringTemplates
{
    public enum SqlDialect
    {
        SqlCompact,
        SqlAzure,
        SqlServer,
        MsSqlServer
    }
}
