/*
 * Detects whether Team Explorer 2010 is registered in the local machine registry and, on request,
 * loads the Team Foundation client assemblies from the Visual Studio install directory into the
 * process. A lazily created singleton holds a TFSLoaded flag. Load checks availability, and
 * LoadInternal picks the newest installed version, reads its install directory and loads that
 * version's file list. The flag is set only after every file loads, and the syncRoot lock guards
 * both instance creation and loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Microsoft.Win32;

using DaldaVia.Windows.Controls;

namespace DaldaVia.SignalTracker.Core.TFS {
    public sealed class TFSAssemblyManager {
        public enum TFSVersion {
            TFS2010,
        }
        
        private const string TeamExplorer2010Key  = @"Microsoft\VisualStudio\10.0\InstalledProducts\Team Explorer";
        private const string VisualStudio2010Key = @"Microsoft\VisualStudio\10.0";
        
        private static readonly string[] VisualStudio2010RequiredAssemblies = new[] {
            "Microsoft.TeamFoundation.dll", 
            "Microsoft.TeamFoundation.Client.dll", 
            "Microsoft.TeamFoundation.Common.dll", 
            "Microsoft.TeamFoundation.VersionControl.Client.dll",
            "Microsoft.TeamFoundation.WorkItemTracking.Client.dll"
        }; 
		
        /// <summary>
        /// Volatile so the unlocked null check in Instance sees a fully constructed object.
        /// </summary>
        private static volatile TFSAssemblyManager instance;
		private static readonly object syncRoot = new object();

        private TFSAssemblyManager() {
            this.TFSLoaded = false;
        }

		public static TFSAssemblyManager Instance {
			get {
				if (instance == null) {
					lock (syncRoot) {
						// The second check inside the lock stops two threads that both saw null
						// from each creating an instance.
						if (instance == null) {
							instance = new TFSAssemblyManager();
						}
					}
				}
				return instance;
			}
		}
		
        public bool TFSAvailable {
            get {
                // The list is rebuilt on every access, so each call queries the registry again.
                return InstalledTFSVersions.Count() > 0;
            }
        }

        public IEnumerable<TFSVersion> InstalledTFSVersions {
            get {
                var installed = new List<TFSVersion>();

                // different install keys for different TFS/VS versions
                if (RegistryHelper.LocalMachineSoftwareKeyExists(TeamExplorer2010Key)) {
                    installed.Add(TFSVersion.TFS2010);
                }                
                
                return installed;
            }
        }

        public bool TFSLoaded { get; private set; }
        
        public void Load() {
            if (!TFSLoaded) {
                lock (syncRoot) {
	                // Rechecked under the lock so only one thread loads; if LoadInternal throws,
	                // the flag stays false and a later Load tries again.
	                if (TFSAvailable && !TFSLoaded) {
                        this.LoadInternal();

                        this.TFSLoaded = true;
	                }
	            }
            }
        }

        private void LoadInternal() {            
            // Enum values sort numerically, so the last-declared installed version wins; First
            // throws on an empty list, which Load avoids by checking TFSAvailable.
            var tfsVersion = InstalledTFSVersions.OrderByDescending(v => v).First();
            string[] tfsRequiredAssemblies = null;
            
            string vsInstallDir = null;
            switch (tfsVersion) {
                case TFSVersion.TFS2010:
                    // different approaches for different VS/TFS versions
                    vsInstallDir = RegistryHelper.LocalMachineSoftwareKeyValue(VisualStudio2010Key, "InstallDir") as string;
                    tfsRequiredAssemblies = VisualStudio2010RequiredAssemblies;
                    break;    
            }

            if (vsInstallDir != null) {
                var references = Path.Combine(vsInstallDir, @"ReferenceAssemblies\v2.0");
                foreach (string assemblyName in tfsRequiredAssemblies) {
                    // LoadFile loads by full path; a missing file throws and ends the loop,
                    // leaving earlier assemblies loaded while TFSLoaded stays false.
                    Assembly.LoadFile(Path.Combine(references, assemblyName)); 
                }
            } else {
                throw new InvalidOperationException("Visual Studio/Team Explorer 2010 installation seems broken.");
            }
        }
    }
}
