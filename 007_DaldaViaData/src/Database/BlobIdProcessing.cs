/*
 * Holds one blob Guid as a settable property and has no behavior of its own.
 */
using System;

namespace DaldaVia.Data.Database
{
    internal sealed class BlobIdProcessing
    {
        public Guid BlobUuid { get; set; }
    }
}
