/*
 * Point-in-time signal for a sent email, with entry ID, recipient and subject.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class EmailSentSignal : PointSignal
	{
		public EmailSentSignal(DateTime eventTime, string entryId, string recipient, string subject) : base(eventTime)
		{
			this.EntryID = entryId;
			this.Recipient = recipient;
			this.Subject = subject;
		}

		public string EntryID { get; private set; }

		public string Recipient { get; private set; }

		public string Subject { get; private set; }

		/// <summary>
		/// Compares the time and the three strings by value and ignores object identity. Both
		/// arguments must be non-null.
		/// </summary>
		public static bool ContentEqual(EmailSentSignal a, EmailSentSignal b)
		{
			return a.EventTime == b.EventTime && a.EntryID == b.EntryID && a.Recipient == b.Recipient && a.Subject == b.Subject;
		}
	}
}
