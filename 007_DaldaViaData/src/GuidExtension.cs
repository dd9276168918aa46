namespace DaldaVia.Data
{
    using System;

    /// <summary>
    /// Extension methods for <see cref="Guid"/>
    /// </summary>
    public static class GuidExtension
    {
        #region Methods

        /// <summary>
        /// Converts the <see cref="Guid"/> value to a base 64 encoded <see cref="string"/>, with "/" replaced to "-"
        /// and "+" to "_" and trailing "=" removed
        /// </summary>
        /// <param name="value">The <see cref="Guid"/> value to convert</param>
        /// <returns>The base64 encoded <see cref="string"/> value of the <see cref="Guid"/></returns>
        public static string ToBase64String(this Guid value)
        {
            // A Guid is 16 bytes, which encode to 24 Base64 characters ending in "==", so the
            // result is always 22 characters. The replacements keep "/" and "+" out of the text.
            return Convert.ToBase64String(value.ToByteArray()).Replace("/", "-").Replace("+", "_").Replace("=", string.Empty);
        }

        #endregion
    }
}
