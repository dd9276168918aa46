using System.Linq;
using Microsoft.Win32;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Reads HKEY_LOCAL_MACHINE\SOFTWARE in both registry views, so 32-bit programs' keys (Wow6432Node) are found from a
    /// 64-bit process and the other way round.
    /// </summary>
    public static class RegistryHelper
    {
        private static readonly RegistryView[] Views = { RegistryView.Registry32, RegistryView.Registry64 };

        /// <summary>
        /// Whether the key (a path below SOFTWARE, e.g. Microsoft\VisualStudio\10.0) exists in either view.
        /// </summary>
        public static bool LocalMachineSoftwareKeyExists(string key)
        {
            return Views.Any(view =>
            {
                using (var subKey = OpenSoftwareKey(view, key))
                {
                    return subKey != null;
                }
            });
        }

        /// <summary>
        /// The value of the key in the first view that has it, or null.
        /// </summary>
        public static object LocalMachineSoftwareKeyValue(string key, string valueName)
        {
            foreach (var view in Views)
            {
                using (var subKey = OpenSoftwareKey(view, key))
                {
                    var value = subKey == null ? null : subKey.GetValue(valueName);
                    if (value != null)
                    {
                        return value;
                    }
                }
            }

            return null;
        }

        private static RegistryKey OpenSoftwareKey(RegistryView view, string key)
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                return localMachine.OpenSubKey(@"SOFTWARE\" + key);
            }
        }
    }
}
