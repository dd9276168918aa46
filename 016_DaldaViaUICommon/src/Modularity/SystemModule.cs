/*
 * Declares a concrete ApplicationModule subclass that adds nothing beyond the base constructor.
 */
namespace DaldaVia.UI.Common.Modularity
{
    public class SystemModule : ApplicationModule
    {
        public SystemModule() : base()
        {
        }
    }
}
