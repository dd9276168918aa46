/*
 * Opens a URL by reading the command registered for htmlfile under HKEY_CLASSES_ROOT and starting
 * the quoted executable from that command with the URL as its argument.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace DaldaVia.UI.Common
{
    public class BrowserHelper
    {
        public static void OpenBrowser(String url)
        {
            #region Get Default Browser

            var UrlAssociationKey = "htmlfile\\shell\\open\\command";
            String browserCommand;
            using (var commandKey = Registry.ClassesRoot.OpenSubKey(UrlAssociationKey, false))
            {
                browserCommand = (String)commandKey.GetValue(null);
            }
            // The path is the text between the first pair of double quotes; for example,
            // "C:\B\b.exe" -- "%1" gives C:\B\b.exe.
            var defaultBrowserPath = browserCommand.Split(new Char[] { '"' })[1];

            #endregion

            var p = new Process
            {
                StartInfo = { FileName = defaultBrowserPath, Arguments = url }
            };
            p.Start();
        }
    }
}
