/*
 * Simple MAPI mail: recipients and attachments are collected, then the default mail program shows the
 * message for the user to send (MAPISendMail with the logon and dialog flags).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace DaldaVia.Windows.Controls.Mapi
{
	public class MAPI
	{
		/// <summary>
		/// MapiLogonUI and MapiDialog are combined in SendMailPopup so the mail program may log on
		/// and shows the message instead of sending it directly.
		/// </summary>
		private const int MapiLogonUI = 0x00000001;
		private const int MapiDialog = 0x00000008;
		/// <summary>
		/// MapiTo marks every added recipient as a main recipient.
		/// </summary>
		private const int MapiTo = 1;

		/// <summary>
		/// Both lists are kept between calls, so a second SendMailPopup sends to the same
		/// recipients and attachments again.
		/// </summary>
		private readonly List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
		private readonly List<string> attachments = new List<string>();

		[DllImport("MAPI32.DLL")]
		private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, ref MapiMessage message, int flags, int reserved);

		public void AddRecipientTo(string email)
		{
			// The address gets the "SMTP:" address type; the plain address doubles as the display
			// name.
			this.recipients.Add(new MapiRecipDesc { RecipClass = MapiTo, Name = email, Address = "SMTP:" + email });
		}

		public void AddAttachment(string path)
		{
			this.attachments.Add(path);
		}

		/// <summary>
		/// Opens the mail program's window with the message; returns the MAPI result (0 when sent, 1 when the user
		/// cancelled).
		/// </summary>
		public int SendMailPopup(string subject, string body)
		{
			// Recipients and attachments are copied into unmanaged arrays that MapiMessage points
			// to.
			var message = new MapiMessage { Subject = subject, NoteText = body };
			var recipientSize = Marshal.SizeOf(typeof(MapiRecipDesc));
			var fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
			message.RecipCount = this.recipients.Count;
			// Math.Max(1, ...) keeps the allocation above zero bytes when a list is empty;
			// RecipCount still says 0.
			message.Recips = Marshal.AllocHGlobal(recipientSize * Math.Max(1, this.recipients.Count));
			message.FileCount = this.attachments.Count;
			message.Files = Marshal.AllocHGlobal(fileSize * Math.Max(1, this.attachments.Count));
			try
			{
				for (int i = 0; i < this.recipients.Count; i++)
				{
					Marshal.StructureToPtr(this.recipients[i], IntPtr.Add(message.Recips, i * recipientSize), false);
				}

				for (int i = 0; i < this.attachments.Count; i++)
				{
					// A position of -1 leaves the attachment's place in the text to the mail
					// program. The shown name is the file name without its folder.
					var file = new MapiFileDesc { Position = -1, Path = this.attachments[i], Name = Path.GetFileName(this.attachments[i]) };
					Marshal.StructureToPtr(file, IntPtr.Add(message.Files, i * fileSize), false);
				}

				return MAPISendMail(IntPtr.Zero, IntPtr.Zero, ref message, MapiLogonUI | MapiDialog, 0);
			}
			finally
			{
				// DestroyStructure frees the strings that StructureToPtr allocated for each
				// element, before the arrays themselves are freed.
				for (int i = 0; i < this.recipients.Count; i++)
				{
					Marshal.DestroyStructure(IntPtr.Add(message.Recips, i * recipientSize), typeof(MapiRecipDesc));
				}

				for (int i = 0; i < this.attachments.Count; i++)
				{
					Marshal.DestroyStructure(IntPtr.Add(message.Files, i * fileSize), typeof(MapiFileDesc));
				}

				Marshal.FreeHGlobal(message.Recips);
				Marshal.FreeHGlobal(message.Files);
			}
		}
	}
}
