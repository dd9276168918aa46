/*
 * Outlook item sensitivity levels, ordered from normal to confidential.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlSensitivity")]
	public enum OlSensitivity
	{
		olNormal,
		olPersonal,
		olPrivate,
		olConfidential
	}
}
