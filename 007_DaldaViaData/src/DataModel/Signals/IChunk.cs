namespace DaldaVia.Data.DataModel.Signals
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A chunk of stored signals (the SYS_Chunk entity implements it): the signals as content, the time
    /// they span, the logical interval the chunk stands for and the entity the signals belong to.
    /// </summary>
    [ModelEntityInterface]
    public interface IChunk : IDuration
    {
        DateTime LogicalBeginTime { get; set; }

        DateTime LogicalEndTime { get; set; }

        IEnumerable<EntityObject> Content { get; set; }

        EntityObject Entity { get; set; }
    }
}
