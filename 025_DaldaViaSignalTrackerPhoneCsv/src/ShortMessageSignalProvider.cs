/*
 * Supplies stored short message signals to the signal cleansing stage, and is exported through MEF
 * as a SignalProvider. It counts as installed only when the phone CSV tracker is installed.
 * FetchSignals uses the "ShortMessageSignal" entity name and, unlike the phone call provider,
 * passes false as the first flag. CopyConvertSignal builds the "CleansedShortMessageSignal" form.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DaldaVia.Data;
using DaldaVia.SignalCleansing;

namespace DaldaVia.SignalTracker.PhoneCsv
{
    [Export(typeof(SignalProvider))]
    public class ShortMessageSignalProvider : SignalProvider
    {
        public override bool IsInstalled(DataContext dc)
        {
            return SignalTrackerManager.SignalTrackerIsInstalled(typeof(PhoneCsvSignalTracker), dc);
        }

        public override IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals)
        {
            return base.FetchSignals(dc, maxSignals, "ShortMessageSignal", false, false, true, CopyConvertSignal);
        }

        /// <summary>
        /// Copies eight members into a new cleansed entity without changing them. Unlike phone
        /// calls, a message has one EventTime instead of a begin and end time, and it also carries
        /// a Subject.
        /// </summary>
        private static EntityObject CopyConvertSignal(DataContext dc, EntityObject signal)
        {
            var result = dc.Model.Entities["CleansedShortMessageSignal"].CreateEntityObject<EntityObject>();

            result.SetMember("EventTime", signal.GetMember("EventTime"));
            result.SetMember("Finalized", signal.GetMember("Finalized"));
            result.SetMember("Lineage", signal.GetMember("Lineage"));
            result.SetMember("Direction", signal.GetMember("Direction"));
            result.SetMember("PhoneNumber", signal.GetMember("PhoneNumber"));
            result.SetMember("NumberType", signal.GetMember("NumberType"));
            result.SetMember("RemoteParty", signal.GetMember("RemoteParty"));
            result.SetMember("Subject", signal.GetMember("Subject"));

            return result;
        }
    }
}
