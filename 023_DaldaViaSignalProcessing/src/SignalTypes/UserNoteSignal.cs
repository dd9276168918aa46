/*
 * Point-in-time signal holding a free-text note set at construction.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class UserNoteSignal : PointSignal
	{
		public UserNoteSignal(DateTime eventTime, string note) : base(eventTime)
		{
			this.Note = note;
		}

		public string Note { get; private set; }
	}
}
