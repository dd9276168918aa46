using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DaldaVia.Windows.Controls.Mime;

/// <summary>
/// The icon Windows shows for files of an extension (asked of the shell, no file needed).
/// </summary>
public static class MimeTypeIcon
{
	private const uint FileAttributeNormal = 0x80;
	private const uint ShgfiIcon = 0x100;
	private const uint ShgfiLargeIcon = 0x0;
	private const uint ShgfiSmallIcon = 0x1;
	private const uint ShgfiIconLocation = 0x1000;
	private const uint ShgfiUseFileAttributes = 0x10;

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	private struct ShFileInfo
	{
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string szTypeName;
	}

	[DllImport("shell32.dll", CharSet = CharSet.Auto)]
	private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref ShFileInfo psfi, uint cbFileInfo, uint uFlags);

	[DllImport("user32.dll")]
	private static extern bool DestroyIcon(IntPtr hIcon);

	/// <summary>
	/// The icon for the extension (".pdf"), small or large; iconPath gets the file that holds it. Null when the
	/// shell has none.
	/// </summary>
	public static ImageSource GetForExtension(string extension, bool largeIcon, out string iconPath)
	{
		var info = new ShFileInfo();
		var flags = ShgfiIcon | ShgfiIconLocation | ShgfiUseFileAttributes | (largeIcon ? ShgfiLargeIcon : ShgfiSmallIcon);
		SHGetFileInfo(extension, FileAttributeNormal, ref info, (uint)Marshal.SizeOf(info), flags);
		iconPath = info.szDisplayName;
		if (info.hIcon == IntPtr.Zero)
		{
			return null;
		}

		try
		{
			var image = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			image.Freeze();
			return image;
		}
		finally
		{
			DestroyIcon(info.hIcon);
		}
	}
}
