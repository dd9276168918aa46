/*
 * Declares the Outlook folder COM interface with just Items and Name. TypeIdentifier and the GUID
 * bind it to the real COM type by type equivalence.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[Guid("00063006-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface MAPIFolder
	{
		[DispId(12544)]
		Items Items
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(12544)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(12289)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(12289)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(12289)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}
}
