/*
 * Pairs an object Guid with an entity Guid; with no Equals override, instances compare by
 * reference.
 */
using System;

namespace DaldaVia.Data.Database
{
    internal sealed class EntityObjectIdentification
    {
        public Guid ObjectUuid { get; set; }

        public Guid EntityUuid { get; set; }
    }
}
