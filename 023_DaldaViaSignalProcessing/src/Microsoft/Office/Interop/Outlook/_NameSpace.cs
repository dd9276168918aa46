/*
 * Declares the two Outlook namespace calls used here. They fetch a folder by default folder type,
 * or by entry id with an optional store id.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[Guid("00063002-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface _NameSpace
	{
		[DispId(8459)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MAPIFolder GetDefaultFolder([In] OlDefaultFolders FolderType);

		[DispId(8456)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		MAPIFolder GetFolderFromID([MarshalAs(UnmanagedType.BStr), In] string EntryIDFolder, [MarshalAs(UnmanagedType.Struct), In, Optional] object EntryIDStore);
	}
}
