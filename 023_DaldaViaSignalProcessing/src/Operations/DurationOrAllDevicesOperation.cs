using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
#if !SILVERLIGHT
using System.Reactive.Linq;
#endif
using All = DaldaVia.Data.DataModel.MultiDuration;

namespace DaldaVia.SignalProcessing.Operations
{
    public class DurationOrAllDevicesOperation : MultiSourceOperation
    {
        public DurationOrAllDevicesOperation(Priority priority, CancellationToken cancellationToken, int deviceCount)
            : base(priority, cancellationToken, deviceCount)
        {
        }

        public override SignalBase[] Perform()
        {
            var result = new List<DurationSignal>();
            
            var signals = SourcesSignals.SelectMany(s => s).Cast<DurationSignal>().SelectMany(ds => new[] {new Tuple<DateTime, bool>(ds.BeginTime, true), new Tuple<DateTime, bool>(ds.EndTime, false)}).OrderBy(s => s.Item1).ThenBy(s => !s.Item2).ToList();

            int count = 0;
            DateTime prevTime = DateTime.MinValue;
            foreach (var s in signals)
            {
                if (s.Item2)
                {
                    count++;

                    if (count == 1)
                    {
                        prevTime = s.Item1;
                    }
                }
                else
                {
                    count--;

                    if (count == 0)
                    {
                        result.Add(new DurationSignal(prevTime, s.Item1));
                    }
                }
            }

            return result.ToArray();
        }
    }
}
