using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common
{
    public static class ModelElementExtensions
    {
        /// <summary>
        /// Determines whether name is a valid identifier.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> if the specified name is a valid identifier; otherwise, <c>false</c>.</returns>
        public static bool IsValidIdentifier(string name)
        {
            if (!ModelElement.IsValidIdentifier(name))
                return false;
            if (name == "Name" || name == "USR_Name")
                return false;
            if (Prefixes.DatabasePrefixes.Where(dp => !dp.Equals("USR")).Any(p => name.StartsWith(p)))
                return false;
            return ValidIdentifierRegex.IsMatch(name);
        }

        public static IEnumerable<ModelEntityBase> GetModelEntities(Model model, bool includeActionParameterEntities)
        {
            return model.Entities.Where(en => ((en.PersistBehavior == PersistBehavior.Full && en.SyncBehavior == Data.Sync.SyncContent.None)
                                               || DaldaViaApplication.Current.ApplicationSettings.EnableDeveloperTools
                                               || (includeActionParameterEntities && en.Ownership != Ownership.None)
                                               || en.Ownership == Ownership.User))
                .OrderBy(en => en.Name);
        }

        private static readonly Regex ValidIdentifierRegex = new Regex("^(?:USR_|APP_|SYS_)?(?!(?:USR_|APP_|SYS_))[A-Z][A-Za-z0-9_]*$", RegexOptions.Compiled);
    }
}
