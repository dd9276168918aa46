namespace DaldaVia.Data.Database
{
    using System;

    using DaldaVia.Data.DataModel;

    /// <summary>
    /// A save that broke a foreign key: the object, the relation it broke and, for a sync, the anchors to resume from.
    /// </summary>
    public class ForeignKeyException : Exception
    {
        public ForeignKeyException(string message, EntityObject entityObject, Relation relation, Exception innerException)
            : base(message, innerException)
        {
            this.EntityObject = entityObject;
            this.Relation = relation;
        }

        public EntityObject EntityObject { get; private set; }

        public Relation Relation { get; private set; }

        public Guid ClientReplicaId { get; set; }

        public byte[] ClientVersion { get; set; }

        public byte[] FirstChangeAnchor { get; set; }
    }
}
