/*
 * Lists the kinds of target a permission can refer to.
 */
namespace DaldaVia.Data.Security
{
    public enum PermissionTarget
    {
        None,
        Model,
        ModelEntity,
        ModelProperty,
        ModelAction,
        Function,
        EntityView
    }
}
