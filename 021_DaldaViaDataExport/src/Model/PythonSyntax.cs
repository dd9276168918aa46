namespace DaldaVia.Data.Export.Model
{
    using System;
    using System.Linq;

    /// <summary>
    /// Python forms of values the generators write.
    /// </summary>
    internal static class PythonSyntax
    {
        /// <summary>
        /// An enum value as Python reads it, e.g. "Ownership.User"; flags are joined with " | ". IronPython 3 reads
        /// None as the keyword, so a member named None is reached as getattr(Ownership, "None").
        /// </summary>
        public static string EnumValue(Enum value)
        {
            string typeName = value.GetType().Name;
            return string.Join(" | ", value.ToString().Split(new[] { ", " }, StringSplitOptions.None)
                .Select(name => name == "None" ? "getattr(" + typeName + ", \"None\")" : typeName + "." + name));
        }
    }
}
