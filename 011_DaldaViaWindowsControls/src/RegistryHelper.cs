/*
 * Reads keys and values under HKEY_LOCAL_MACHINE\Software.
 */
using Microsoft.Win32;

namespace DaldaVia.Windows.Controls
{
    public static class RegistryHelper
    {
        public static bool LocalMachineSoftwareKeyExists(string key)
        {
            using (var subKey = Registry.LocalMachine.OpenSubKey(@"Software\" + key))
            {
                return subKey != null;
            }
        }

        public static object LocalMachineSoftwareKeyValue(string key, string name)
        {
            using (var subKey = Registry.LocalMachine.OpenSubKey(@"Software\" + key))
            {
                return subKey?.GetValue(name);
            }
        }
    }
}
