/*
 * Enumerations for the localization grid: RowType lists row kinds, pairing most items with a
 * permission variant, and LocalizationGridRootNode lists the top-level groups.
 */
namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    /// <summary>
    /// No member has an explicit value, so each takes its declaration index; reordering changes any
    /// stored integer form.
    /// </summary>
    public enum RowType
    {
        Entity,
        EntityPermission,
        EntityProperty,
        EntityPropertyPermission,
        EntityRelation,
        EntityRelationPermission,
        EntityValidationRule,
        Action,
        ActionPermission,
        List,
        ListPermission,
        Form,
        FormPermission,
        GenericKey,
        CollectionMarker,
        ErrorMessage
    }

    public enum LocalizationGridRootNode
    {
        Model,
        Entities,
        Lists,
        Forms,
        Actions,
    }
}
