/*
 * Routes installation components to InstallationManager by visitor dispatch: the Python script,
 * compiled, system-object and group overloads forward their component with the installation option
 * and feature GUID captured at construction.
 */
namespace DaldaVia.Data.Database {
    using DaldaVia.Common;
    using DaldaVia.Data.Install;
    using System;
    using System.Globalization;

    internal class InstallationManagerComponentInstaller : InstallationComponentVisitor {
        private InstallationManager manager;
        private ComponentInstallationOptions installationOption;
        private Guid? featureGuid;
        /// <summary>
        /// Only the installation-group path passes this on; the single-batch overloads ignore it.
        /// </summary>
        private Guid? guidOfLastBatchToBeExecuted;

        /// <summary>
        /// Both GUIDs may be null; they are stored and passed through unchanged, so their null
        /// meaning is decided by InstallationManager.
        /// </summary>
        internal InstallationManagerComponentInstaller(InstallationManager manager, ComponentInstallationOptions installationOption, Guid? guidOfLastBatchToBeExecuted, Guid? featureGuid) {
            this.manager = manager;
            this.installationOption = installationOption;
            this.guidOfLastBatchToBeExecuted = guidOfLastBatchToBeExecuted;
            this.featureGuid = featureGuid;
        }

        internal override void Visit(PythonInstallationScript pythonInstallationScript) {
            this.manager.InstallPythonBatch(pythonInstallationScript, this.installationOption, this.featureGuid);
        }

        internal override void Visit(CompiledInstallationComponent compiledInstallationComponent) {
            this.manager.InstallCompiledBatch(compiledInstallationComponent, this.installationOption, this.featureGuid);
        }

        /// <summary>
        /// A Feature reaching this visitor counts as an unsupported component: the error is logged
        /// before it is thrown, so the log keeps the type name even if a caller catches the
        /// exception.
        /// </summary>
        internal override void Visit(Feature feature) {
            var message = string.Format(CultureInfo.InvariantCulture, "Unknown installation component type {0}.", feature.GetType().FullName);
            Logger.Write(LogLevel.Error, message);
            throw new NotSupportedException(message);
        }

        internal override void Visit(SystemObjectInstall systemObjectInstall) {
            this.manager.InstallSystemObjectInstall(systemObjectInstall, this.installationOption, this.featureGuid);
        }

        internal override void Visit(InstallationGroup installationGroup) {
            this.manager.InstallInstallationGroup(installationGroup, this.installationOption, this.guidOfLastBatchToBeExecuted, this.featureGuid);
        }
    }

}
