/*
 * Declares the part of Outlook's item collection used here: enumeration, GetFirst and GetNext
 * iteration, Restrict filtering, Sort, and whether recurring items are included. Calls go through
 * dispatch ids, so each DispId must match the COM type.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[DefaultMember("Item")]
	[ComImport]
	[Guid("00063041-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface _Items : IEnumerable
	{
		[DispId(206)]
		bool IncludeRecurrences
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(206)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(206)]
			[param: In]
			set;
		}

		[DispId(86)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object GetFirst();

		[DispId(87)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object GetNext();

		[DispId(100)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Items Restrict([MarshalAs(UnmanagedType.BStr), In] string Filter);

		/// <summary>
		/// Descending is optional and is passed as a variant.
		/// </summary>
		[DispId(97)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Sort([MarshalAs(UnmanagedType.BStr), In] string Property, [MarshalAs(UnmanagedType.Struct), In, Optional] object Descending);
	}
}
