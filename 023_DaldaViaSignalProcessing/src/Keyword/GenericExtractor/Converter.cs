/*
 * Applies one chosen string operation to every item, or passes the sequence through unchanged when
 * Operation is None.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.SignalProcessing.Keyword.GenericExtractor
{
    public class Converter : StringListProcessor
    {
        public Converter()
        {
            // A new Converter leaves strings untouched until Operation is set.
            Operation = OperationType.None;
        }

        public enum OperationType
        {
            None,
            ToLower,
            ToUpper,
            Trim,
            TrimStart,
            TrimEnd
        }

        public OperationType Operation { get; set; }

        public override IEnumerable<string> Transform(IEnumerable<string> source)
        {
            // Operation is read when Transform is called, but the projection runs lazily as the
            // result is enumerated. ToLower and ToUpper use the current culture.
            switch (Operation)
            {
                case OperationType.ToLower: return (from s in source select s.ToLower());
                case OperationType.ToUpper: return (from s in source select s.ToUpper());
                case OperationType.Trim: return (from s in source select s.Trim());
                case OperationType.TrimStart: return (from s in source select s.TrimStart());
                case OperationType.TrimEnd: return (from s in source select s.TrimEnd());
                default: return source;
            }
        }
    }
}
