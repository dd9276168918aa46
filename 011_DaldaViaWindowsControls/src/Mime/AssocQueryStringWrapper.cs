/*
 * Asks the Windows shell, through the Shlwapi AssocQueryString function, for the friendly document
 * name registered for a file extension. The query runs twice: first with no buffer to learn the
 * needed length, then with a buffer of that size to receive the text.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace DaldaVia.Windows.Controls.Mime;

public class AssocQueryStringWrapper
{
	[Flags()]
	private enum AssocF
	{
		Init_NoRemapCLSID = 0x1,
		Init_ByExeName = 0x2,
		/// <summary>
		/// Shares the value 0x2 with Init_ByExeName.
		/// </summary>
		Open_ByExeName = 0x2,
		Init_DefaultToStar = 0x4,
		Init_DefaultToFolder = 0x8,
		NoUserSettings = 0x10,
		NoTruncate = 0x20,
		Verify = 0x40,
		RemapRunDll = 0x80,
		NoFixUps = 0x100,
		IgnoreBaseClass = 0x200,
	}

	private enum AssocStr
	{
		Command = 1,
		Executable,
		FriendlyDocName,
		FriendlyAppName,
		NoOpen,
		ShellNewValue,
		DDECommand,
		DDEIfExec,
		DDEApplication,
		DDETopic,
	}

	[DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
	private static extern long AssocQueryString(
		AssocF flags,
		AssocStr str,
		string pszAssoc,
		string pszExtra,
		[Out] StringBuilder pszOut,
		[In][Out] ref uint pcchOut);

	public static bool QueryDocumentFriendlyNameForExtension(string extension, ref string friendlyName)
	{
		uint pcchOut = 0;
		// A null output buffer makes this call only write the required length, in characters, into
		// pcchOut, which then sizes the StringBuilder.
		AssocQueryString(AssocF.Verify, AssocStr.FriendlyDocName, extension, null, null, ref pcchOut);
		StringBuilder iconpath = new StringBuilder((int)pcchOut);
		AssocQueryString(AssocF.Verify, AssocStr.FriendlyDocName, extension, null, iconpath, ref pcchOut);
		friendlyName = iconpath.ToString();
		return true;
	}
}
