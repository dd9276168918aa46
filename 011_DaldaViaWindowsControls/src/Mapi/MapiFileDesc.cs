/*
 * Sequential ANSI layout describing one file attachment, passed to native Simple MAPI mail calls.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldaVia.Windows.Controls.Mapi
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct MapiFileDesc
	{
		public int      Reserved;
		public int      Flags;
		public int      Position;
		public String   Path;
		public String   Name;
		public IntPtr   Type;
	}
}
