/*
 * Contract for running an account configuration step and returning its result.
 */
namespace DaldaVia.UI.Shell
{
    public interface IAccountConfigurator
    {
        AccountConfigurationResult PerformConfiguration();
    }
}
