/*
 * Turns recorded email-sent signals into cleansed ones. The provider counts as installed only when
 * the Outlook mail tracker is installed, and fetches up to maxSignals "EmailSentSignal" entities
 * through the base class, handing it CopyConvertSignal to map each one.
 */
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.SignalCleansing;
using System.ComponentModel.Composition;

namespace DaldaVia.SignalTracker.Core.OutlookMail
{
    /// <summary>
    /// The MEF export lets a composition container find this class as a SignalProvider.
    /// </summary>
    [Export(typeof(SignalProvider))]
    public class OutlookMailSignalProvider : SignalProvider
    {
        public override bool IsInstalled(DataContext dc)
        {
            return SignalTrackerManager.SignalTrackerIsInstalled(typeof(OutlookMailSignalTracker), dc);
        }

        public override IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals)
        {
            return base.FetchSignals(dc, maxSignals, "EmailSentSignal", false, true, true, CopyConvertSignal);
        }

        private static EntityObject CopyConvertSignal(DataContext dc, EntityObject signal)
        {
            // Creates a new entity rather than editing the source signal, so the original record
            // is left unchanged.
            EntityObject cleansedSignal = dc.Model.Entities["CleansedEmailSentSignal"].CreateEntityObject<EntityObject>();
            cleansedSignal.SetMember("EventTime", signal.GetMember("EventTime"));
            cleansedSignal.SetMember("Recipient", signal.GetMember("Recipient"));
            cleansedSignal.SetMember("Subject", signal.GetMember("Subject"));
            cleansedSignal.SetMember("EntryID", signal.GetMember("EntryID"));
            cleansedSignal.SetMember("Lineage", signal.GetMember("Lineage"));
            // The copy is always marked finalized, whatever the source signal held.
            cleansedSignal.SetMember("Finalized", true);

            return cleansedSignal;
        }
    }
}
