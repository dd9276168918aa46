/*
 * Decodes a 22-character Base64 text without padding into the 16 bytes of a Guid, after mapping
 * '-' and '_' back and adding "==".
 */
using System;

namespace DaldaVia.Data
{
    public static class StringExtension
    {
        public static Guid GuidFromBase64(this string value)
        {
            return new Guid(Convert.FromBase64String(value.Replace("-", "/").Replace("_", "+") + "=="));
        }
    }
}
