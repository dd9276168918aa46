/*
 * Loads a report definition embedded in this assembly and returns it as UTF-8 bytes, returning
 * false with a null array instead of throwing when no such resource exists.
 */
using System.IO;
using System.Text;

namespace DaldaVia.Programmability.DataModel.Reports
{
    public static class ReportDefinitions
    {
        public static bool GetDefinition(string reportDefinitionName, out byte[] reportDefinition)
        {
            var type = typeof(ReportDefinitions);
            // The Type overload prefixes the name with the type's namespace, so a name X resolves
            // to DaldaVia.Programmability.DataModel.Reports.X.rdl.
            using (var stream = type.Assembly.GetManifestResourceStream(type, reportDefinitionName + ".rdl"))
            {
                if (stream == null)
                {
                    reportDefinition = null;
                    return false;
                }
                
                using (var reader = new StreamReader(stream))
                {
                    // Decoding through StreamReader and re-encoding drops any byte order mark, and
                    // a UTF-16 file that has a BOM comes out as UTF-8 bytes.
                    reportDefinition = Encoding.UTF8.GetBytes(reader.ReadToEnd());
                    return true;
                }
            }
        }
    }
}
