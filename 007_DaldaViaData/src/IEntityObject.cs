namespace DaldaVia.Data
{
    using System;

    /// <summary>
    /// Identifies one record: its id and the name of its model entity.
    /// </summary>
    public interface IEntityObject
    {
        Guid ObjectUuid { get; }

        string ModelEntityName { get; }
    }
}
