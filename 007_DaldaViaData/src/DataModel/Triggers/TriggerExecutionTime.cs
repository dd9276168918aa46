/*
 * Bit flags for when a trigger runs; the later names combine base bits with |, and None means no
 * bits.
 */
namespace DaldaVia.Data.DataModel.Triggers
{
    [System.Flags]
    public enum TriggerExecutionTime
    {
        None = 0,
        OnInsert = 1,
        OnUpdate = 2,
        OnDelete = 4,
        BeforeCommit = 8,

        // Names under which the features ask for the same times.
        Inserting = OnInsert,
        Updating = OnUpdate,
        BeforeInsertObject = OnInsert,
        /// <summary>
        /// BeforeSaveObject is 1|2 = 3, so HasFlag(OnUpdate) is true and HasFlag(OnDelete) is
        /// false.
        /// </summary>
        BeforeSaveObject = OnInsert | OnUpdate,
        BeforeUpdateDeleteObject = OnUpdate | OnDelete,
        AfterSaveObject = OnInsert | OnUpdate | OnDelete,
        BeforeCreateUpdateOrDelete = OnInsert | OnUpdate | OnDelete
    }
}
