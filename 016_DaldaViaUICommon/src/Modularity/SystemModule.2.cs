/*
 * Declares the base for loadable application modules and a concrete SystemModule that adds
 * nothing. On construction, ApplicationModule records the dispatcher of the thread that creates
 * it. Load looks for an ApplicationModuleMetadata attribute on the runtime type. If that attribute
 * names a configuration type, Load deserializes Configuration from the module entity through
 * ConfigurationViewModel.DeserializeUIModuleConfiguration. Otherwise Configuration stays null.
 * Unload does nothing unless a subclass overrides it.
 */
using DaldaVia.Common.Modularity;
using System.Xaml;
using System.Windows.Controls;
using System.Windows.Threading;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Modularity
{
    public abstract class ApplicationModule : FrameworkModule
    {
        protected ApplicationModule()
        {
            // Modules built off the UI thread keep that other thread's dispatcher.
            this.Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public Control TaskAreaContent
        {
            get;
            protected set;
        }

        /// <summary>
        /// Closing needs no confirmation by default. Subclasses override this to ask.
        /// </summary>
        public virtual bool ClosingRequiresConfirm
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Only Load can assign this, so it is null before Load runs and whenever the metadata
        /// names no configuration type.
        /// </summary>
        public ConfigurationViewModel Configuration { get; private set; }

        protected Dispatcher Dispatcher { get; private set; }

        public virtual void Load(EntityObject module)
        {
            // Passing true also finds the attribute when it is declared on a base class. Only the
            // first attribute found is used.
            object[] customAttributes = this.GetType().GetCustomAttributes(typeof(ApplicationModuleMetadata), true);
            if (customAttributes != null && customAttributes.Length > 0)
            {
                ApplicationModuleMetadata metadata = customAttributes[0] as ApplicationModuleMetadata;
                if (metadata != null && metadata.ApplicationModuleConfigurationType != null)
                {
                    this.Configuration = ConfigurationViewModel.DeserializeUIModuleConfiguration(module, metadata.ApplicationModuleConfigurationType);
                }
            }
        }

        /// <summary>
        /// Empty by default, so overriding modules need not call the base.
        /// </summary>
        public virtual void Unload()
        { 
        }
    }

    public class SystemModule : ApplicationModule
    {
        public SystemModule()
            : base()
        {
        }
    }
}
