/*
 * Detects a MIME type by passing at most the first 4096 bytes of data, together with a file name,
 * to the urlmon FindMimeFromData function. If that call fails, GetMimeFromFile falls back to the
 * registry lookup in MimeTypeExtensions, while GetMimeFromContent throws the exception for the
 * returned HRESULT. In both methods, the string the API allocates is copied out and then freed
 * with FreeCoTaskMem.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DaldaVia.Windows.Controls.Mime;

public class MimeTypeDetector
{
	[DllImport(@"urlmon.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = false)]
	private static extern int FindMimeFromData(
		nint bc,
		[MarshalAs(UnmanagedType.LPWStr)] string url,
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 3)]
			  byte[] buffer,
		int size,
		[MarshalAs(UnmanagedType.LPWStr)] string mimeProposed,
		int mimeFlags,
		out nint mimeOut,
		int reserved);

	public static string GetMimeFromFile(string file)
	{
		if (!System.IO.File.Exists(file))
		{
			throw new System.IO.FileNotFoundException(file + " not found");
		}

		// Get the length of the data, no more than 4 KB by default and copy these into a byte array
		int maxContent = (int)new System.IO.FileInfo(file).Length;
		// For example, a 10000-byte file is read as its first 4096 bytes, while a 300-byte file is
		// read whole.
		if (maxContent > 4096)
		{
			maxContent = 4096;
		}
		System.IO.FileStream fs = System.IO.File.OpenRead(file);
		var buf = new byte[maxContent];
		fs.Read(buf, 0, maxContent);
		fs.Close();

		// This calls the URLMon API
		nint outPtr;
		int result = FindMimeFromData(IntPtr.Zero, file, buf, maxContent, null, 0, out outPtr, 0);

		if (result != 0)
		{
			return MimeTypeExtensions.GetMimeTypeForExtension(System.IO.Path.GetExtension(file));
		}

		// Copy the text before freeing the memory, because outPtr is no longer valid afterwards.
		string mimeType = Marshal.PtrToStringUni(outPtr);
		Marshal.FreeCoTaskMem(outPtr);
		return mimeType;
	}

	public static string GetMimeFromContent(string filename, byte[] header)
	{
		if (header.Length > 4096)
		{
			header = header.Take(4096).ToArray();
		}

		nint outPtr;
		int result = FindMimeFromData(IntPtr.Zero, filename, header, header.Length, null, 0, out outPtr, 0);

		if (result != 0)
		{
			// Error!
			throw Marshal.GetExceptionForHR(result);
		}

		string mimeType = Marshal.PtrToStringUni(outPtr);
		Marshal.FreeCoTaskMem(outPtr);
		return mimeType;
	}
}
