using System;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Serves as a base class for UI Module Settings
    /// Class is marked as serializable so it can be saved when using ClickOnce technology to deploy the client application
    /// </summary>
    [Serializable]
    public abstract class ModuleSettings
    {
        protected ModuleSettings()
        {
        }
    }
}
