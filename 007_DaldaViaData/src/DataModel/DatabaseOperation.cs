/*
 * Names the three kinds of database write: insert, update and delete.
 */
namespace DaldaVia.Data.DataModel
{
    public enum DatabaseOperation
    {
        Insert,
        Update,
        Delete
    }
}
