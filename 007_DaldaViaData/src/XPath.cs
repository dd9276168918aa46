namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Paths of the form <c>/Entity[@Member='value']</c>, which <see cref="DataContext.ExecuteSoloXPath{T}"/> takes.
    /// </summary>
    public static class XPath
    {
        /// <summary>
        /// The path of a stored object given as entity name and object uuid: its uuid member is the entity
        /// name followed by "Uuid" (APP_EntityViewReport gives /APP_EntityViewReport[@APP_EntityViewReportUuid='...']).
        /// </summary>
        public static string GetPath(KeyValuePair<string, Guid> identifier)
        {
            return string.Format(CultureInfo.InvariantCulture, "/{0}[@{0}Uuid='{1}']", identifier.Key, identifier.Value);
        }
    }
}
