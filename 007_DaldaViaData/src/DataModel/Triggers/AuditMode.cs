/*
 * Three audit modes; default(AuditMode) is None, numbered zero.
 */
namespace DaldaVia.Data.DataModel.Triggers
{
    public enum AuditMode
    {
        None,
        Audited,
        DeleteAll
    }
}
