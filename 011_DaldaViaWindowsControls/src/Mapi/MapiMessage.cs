/*
 * Sequential ANSI layout of a Simple MAPI mail message, with sender, recipients and attachments
 * held as unmanaged pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldaVia.Windows.Controls.Mapi
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct MapiMessage
	{
		public int       Reserved;
		public String    Subject;
		public String    NoteText;
		public String    MessageType;
		public String    DateReceived;
		public String    ConversationID;
		public int       Flags;

		public IntPtr    Originator;
		/// <summary>
		/// Each count gives the number of elements in the unmanaged array that the following
		/// pointer refers to.
		/// </summary>
		public int       RecipCount;
		public IntPtr    Recips;

		public int       FileCount;
		public IntPtr    Files;

	}
}
