/*
 * Identifies a blob by its blob, entity and property Guids and gives value equality over all
 * three, so instances with the same three Guids can act as one key in hashed collections.
 */
using System;

namespace DaldaVia.Data.Database
{
    internal sealed class BlobIdentification
    {
        public Guid BlobId { get; set; }

        public Guid EntityId { get; set; }

        public Guid PropertyId { get; set; }

        public override bool Equals(object obj)
        {
            // With an object operand, == compares references, so an instance compared with itself
            // returns early.
            if(this == obj)
            {
                return true;
            }

            var other = obj as BlobIdentification;

            if(other == null)
            {
                return false;
            }

            return BlobId == other.BlobId &&
                   EntityId == other.EntityId &&
                   PropertyId == other.PropertyId;
        }

        public override int GetHashCode()
        {
            // Instances equal under Equals have the same three Guids and so the same XOR; unequal
            // instances that collide are told apart by Equals.
            return BlobId.GetHashCode() ^ EntityId.GetHashCode() ^ PropertyId.GetHashCode();
        }
    }
}
