/*
 * Two delete choices; default(OnDeleteAction) is NoAction, value zero.
 */
namespace DaldaVia.Data.DataModel
{
    public enum OnDeleteAction
    {
        NoAction,
        Cascade
    }
}
