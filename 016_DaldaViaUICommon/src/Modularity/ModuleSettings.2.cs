/*
 * Abstract [Serializable] base for module settings, with a protected constructor and no members.
 */
using System;

namespace DaldaVia.UI.Common.Modularity
{
    [Serializable]
    public abstract class ModuleSettings
    {
        protected ModuleSettings()
        {
        }
    }
}
