/*
 * Plain data holder pairing a begin/end time range with three Guid identifiers; it has no
 * validation or behavior.
 */
using System;

namespace DaldaVia.SignalStorage
{
    class SimpleChunk
    {
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid EntityUuid { get; set; }
        public Guid ContentUuid { get; set; }
    }
}
