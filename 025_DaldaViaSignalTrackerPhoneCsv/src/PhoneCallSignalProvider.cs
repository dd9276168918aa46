/*
 * Supplies stored phone call signals to the signal cleansing stage, and is exported through MEF as
 * a SignalProvider. IsInstalled is true only when the phone CSV tracker is installed for the given
 * data context. FetchSignals hands the base class the "PhoneCallSignal" entity name, three flags
 * and CopyConvertSignal as the converter, which builds the "CleansedPhoneCallSignal" form of a
 * signal.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DaldaVia.Data;
using DaldaVia.SignalCleansing;

namespace DaldaVia.SignalTracker.PhoneCsv
{
    [Export(typeof(SignalProvider))]
    public class PhoneCallSignalProvider : SignalProvider
    {
        public override bool IsInstalled(DataContext dc)
        {
            return SignalTrackerManager.SignalTrackerIsInstalled(typeof(PhoneCsvSignalTracker), dc);
        }

        public override IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals)
        {
            return base.FetchSignals(dc, maxSignals, "PhoneCallSignal", true, false, true, CopyConvertSignal);
        }

        /// <summary>
        /// Creates a new entity of the cleansed type from the context's model and copies the eight
        /// listed members across unchanged, with no conversion here; any member not named is not
        /// carried over.
        /// </summary>
        private static EntityObject CopyConvertSignal(DataContext dc, EntityObject signal)
        {
            var result = dc.Model.Entities["CleansedPhoneCallSignal"].CreateEntityObject<EntityObject>();

            result.SetMember("BeginTime", signal.GetMember("BeginTime"));
            result.SetMember("EndTime", signal.GetMember("EndTime"));
            result.SetMember("Finalized", signal.GetMember("Finalized"));
            result.SetMember("Lineage", signal.GetMember("Lineage"));
            result.SetMember("Direction", signal.GetMember("Direction"));
            result.SetMember("PhoneNumber", signal.GetMember("PhoneNumber"));
            result.SetMember("NumberType", signal.GetMember("NumberType"));
            result.SetMember("RemoteParty", signal.GetMember("RemoteParty"));

            return result;
        }
    }
}
