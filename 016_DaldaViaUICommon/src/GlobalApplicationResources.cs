namespace DaldaVia.UI.Common
{
    /// <summary>
    /// Plain static settings with no defaults; each stays null until some caller assigns it.
    /// </summary>
    public static class GlobalApplicationResources
    {
        /// <summary>
        /// Name of this application suite as Common Data Folder path segment
        /// </summary>
        public static string ApplicationSuiteName { get; set; }
        /// <summary>
        /// Href url to the application website
        /// </summary>
        public static string ApplicationWebsite { get; set; }
        /// <summary>
        /// Support Email address
        /// </summary>
        public static string ApplicationSupportEmail { get; set; }
    }
}
