/*
 * Records each mail sent from Outlook as an EmailSentSignal: every pulse reads the mails of the
 * Sent Items folder sent after the last one recorded. Does nothing where Outlook is not usable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using DaldaVia.Common;
using Microsoft.Office.Interop.Outlook;

namespace DaldaVia.SignalTracker.Core.OutlookMail
{
    [Export(typeof(ISignalTracker))]
    [SignalTracker("3E2EC229-0A06-437D-9B6F-32823C18D089")]
    public class OutlookMailSignalTracker : TimedSignalTracker<OutlookMailSignalTrackerConfig>
    {
        /// <summary>
        /// Mails sent up to this time are recorded; starts at the tracker's start.
        /// </summary>
        private DateTime sentUntil;

        protected override void OnStart(SignalTrackerEventArgs e)
        {
            sentUntil = DateTimeProvider.Now;
            base.OnStart(e);
        }

        protected override void Pulse()
        {
            if (!MagicKeyHelper.IsOutlookUsable())
            {
                return;
            }

            var sentMail = new Application().Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            var filter = "[SentOn] > '" + sentUntil.ToString("g", CultureInfo.CurrentCulture) + "'";
            var latest = sentUntil;
            foreach (var item in sentMail.Items.Restrict(filter))
            {
                var mail = item as MailItem;
                if (mail == null || mail.SentOn <= sentUntil)
                {
                    continue;
                }

                SignalWriteQueue.Enqueue(this, CreateSignal("EmailSentSignal", new List<KeyValuePair<object, object>>
                {
                    new KeyValuePair<object, object>("EventTime", mail.SentOn),
                    new KeyValuePair<object, object>("Recipient", mail.To),
                    new KeyValuePair<object, object>("Subject", mail.Subject),
                    new KeyValuePair<object, object>("EntryID", mail.EntryID),
                }));

                if (mail.SentOn > latest)
                {
                    latest = mail.SentOn;
                }
            }

            sentUntil = latest;
        }
    }
}
