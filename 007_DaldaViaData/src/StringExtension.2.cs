namespace DaldaVia.Data
{
    using System;

    /// <summary>
    /// Contains methods to extend a string.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// transform a Guid from a .NetApi into a Guid which associated with .Net.Silverlicht Api
        /// </summary>
        /// <param name="value">Guid String.</param>
        /// <returns>Real Guid object</returns>
        public static Guid GuidFromBase64(this string value)
        {
            // The input is unpadded URL-style base64 with '-' and '_'; two '=' are appended, so
            // the input must be 22 characters to decode to the 16 bytes Guid needs.
            return new Guid(Convert.FromBase64String(value.Replace("-", "/").Replace("_", "+") + "=="));
        }
    }
}
