// Plain stand-in of Squirrel's UpdateManager: there is no update server or installer here, so no release is ever found or applied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Squirrel.SimpleSplat;

namespace Squirrel
{
    [Flags]
    public enum ShortcutLocation
    {
        StartMenu = 1,
    }

    public enum UpdaterIntention
    {
        Install,
        Update,
    }

    public class ReleaseEntry
    {
        public Version Version { get; set; }
    }

    public class UpdateInfo
    {
        public ReleaseEntry CurrentlyInstalledVersion { get; set; }

        public ReleaseEntry FutureReleaseEntry { get; set; }

        public List<ReleaseEntry> ReleasesToApply { get; } = new List<ReleaseEntry>();
    }

    public class UpdateManager : IDisposable
    {
        private readonly string updateUrl;

        public UpdateManager(string updateUrl)
        {
            this.updateUrl = updateUrl;
        }

        /// <summary>
        /// The installed version is the running program's; nothing newer is offered.
        /// </summary>
        public Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false, Action<int> progress = null, UpdaterIntention updaterIntention = UpdaterIntention.Update)
        {
            Log(LogLevel.Info, "No update server to ask at " + this.updateUrl + ".");
            var installed = new ReleaseEntry { Version = (Assembly.GetEntryAssembly() ?? typeof(UpdateManager).Assembly).GetName().Version };
            progress?.Invoke(100);
            // The current and future release are the same entry and ReleasesToApply stays empty,
            // so no update is ever offered; the real call fetches the release list from the update
            // URL.
            return Task.FromResult(new UpdateInfo { CurrentlyInstalledVersion = installed, FutureReleaseEntry = installed });
        }

        public Task DownloadReleases(IEnumerable<ReleaseEntry> releasesToDownload, Action<int> progress = null)
        {
            return Apply(releasesToDownload, progress);
        }

        /// <summary>
        /// Returns the folder of the applied version, here the running program's.
        /// </summary>
        public async Task<string> ApplyReleases(UpdateInfo updateInfo, Action<int> progress = null)
        {
            await Apply(updateInfo.ReleasesToApply, progress);
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public async Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
        {
            var updateInfo = await this.CheckForUpdate(false, progress);
            await this.ApplyReleases(updateInfo, progress);
            return updateInfo.ReleasesToApply.LastOrDefault();
        }

        /// <summary>
        /// Logs only; Squirrel would create the shortcuts.
        /// </summary>
        public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly, string programArguments = null, string icon = null)
        {
            Log(LogLevel.Info, "No installer here: no shortcut for " + exeName + ".");
        }

        /// <summary>
        /// Does nothing here.
        /// </summary>
        public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
        }

        public Task CreateUninstallerRegistryEntry()
        {
            Log(LogLevel.Info, "No installer here: no uninstaller entry.");
            return Task.FromResult(0);
        }

        public void RemoveUninstallerRegistryEntry()
        {
        }

        public void Dispose()
        {
        }

        private static Task Apply(IEnumerable<ReleaseEntry> releases, Action<int> progress)
        {
            // Any release throws here, since nothing can be downloaded; with none it reports 100
            // and completes.
            if (releases.Any())
            {
                throw new InvalidOperationException("There is no update server to fetch releases from.");
            }

            progress?.Invoke(100);
            return Task.FromResult(0);
        }

        private static void Log(LogLevel level, string message)
        {
            (SquirrelLocator.Current.GetService(typeof(ILogger)) as ILogger)?.Write(message, level);
        }
    }
}
