/*
 * Sequential ANSI layout of one Simple MAPI recipient, where EidSize is the byte length of the
 * block at EntryID.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldaVia.Windows.Controls.Mapi
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct MapiRecipDesc
	{
		public int    Reserved;
		public int    RecipClass;
		public String Name;
		public String Address;
		public int    EidSize;
		public IntPtr EntryID;
	} 
}
