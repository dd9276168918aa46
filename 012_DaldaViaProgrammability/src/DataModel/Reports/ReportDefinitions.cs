/*
 * Reads a report definition embedded in this assembly as an .rdl resource, scoped by the namespace
 * of ReportDefinitions, and returns its text as UTF-8 bytes. The return value reports whether the
 * resource exists.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace DaldaVia.Programmability.DataModel.Reports
{
    public static class ReportDefinitions
    {
        public static bool GetDefinition(string reportDefinitionName, out byte[] reportDefinition)
        {
            Type programmabilityEntityType = typeof(ReportDefinitions);

            using (var reportDefinitionStream = programmabilityEntityType.Assembly.GetManifestResourceStream(programmabilityEntityType, reportDefinitionName + ".rdl"))
            {
                if (reportDefinitionStream != null)
                {
                    using (var streamReader = new StreamReader(reportDefinitionStream))
                    {
                        // StreamReader decodes the text and honours a byte order mark, and
                        // Encoding.UTF8.GetBytes re-encodes it without one. The bytes are
                        // therefore UTF-8 whatever the resource's original encoding.
                        reportDefinition = Encoding.UTF8.GetBytes(streamReader.ReadToEnd());
                        return true;
                    }
                }
                else
                {
                    // A missing resource yields false with a null array, so callers must check the
                    // result before using the bytes.
                    reportDefinition = null;
                    return false;
                }
            }
        }
    }
}
