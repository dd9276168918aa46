/*
 * Sets up double dispatch over the installation component kinds. Each concrete component's
 * DispatchVisitor calls the Visit overload for its own type, so a subclass handles every kind in a
 * separate method.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Data.Install
{
    abstract class InstallationComponentVisitor
    {
        internal abstract void Visit(PythonInstallationScript pythonInstallationScript);
        internal abstract void Visit(CompiledInstallationComponent compiledInstallationComponent);
        internal abstract void Visit(Feature feature);
        internal abstract void Visit(InstallationGroup installationGroup);
        internal abstract void Visit(SystemObjectInstall systemObjectInstall);

    }
}
