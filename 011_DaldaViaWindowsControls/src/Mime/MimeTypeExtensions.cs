using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace DaldaVia.Windows.Controls.Mime;

public class MimeTypeExtensions
{
	public static IEnumerable<string> GetMimeTypeExtensions(string mimeType)
	{
		// Get list of sub-keys (the extensions aka file types) that start with a '.' (e.g. .txt)
		var extensionKeys = Registry.ClassesRoot.GetSubKeyNames().Where(sk => sk.StartsWith("."));
		// This list will hold the type extensions that have the specified mime type
		List<string> mimeTypeExtensions = new List<string>();

		foreach (string extensionKey in extensionKeys)
		{
			// Keys without a "Content Type" value are skipped; the match is ordinal and
			// case-sensitive.
			using var extensionRegKey = Registry.ClassesRoot.OpenSubKey(extensionKey);
			string? value = (string?)extensionRegKey?.GetValue("Content Type");

			if (value != null && mimeType.Equals(value))
			{
				mimeTypeExtensions.Add(extensionKey);
			}
		}

		return mimeTypeExtensions;
	}

	public static string GetMimeTypeForExtension(string extension)
	{
		var mimeType = "application/octet-stream";

		// The extension must include its leading dot, as registry keys do; an unknown extension
		// keeps the octet-stream default.
		using var regKey = Registry.ClassesRoot.OpenSubKey(extension);

		if (regKey != null
			&& regKey.GetValue("Content Type") is string value)
			mimeType = value;

		return mimeType;
	}
}
