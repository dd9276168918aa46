/*
 * Result of SharePoint.StoreFile: item id, web URL, Word open-for-edit URI and organization
 * sharing link.
 */
using System;

namespace DaldaVia.Data.Services.NonAsync
{
    public class SharePointFileInfo
    {
        public string Id { get; internal set; }
        public string WebUrl { get; internal set; }

        public Uri WordUrl { get; internal set; }

        public string LinkWebUrl { get; internal set; }
    }
}
