/*
 * Builds a JSON snapshot of every installation component, gathered from the features of both
 * providers plus the database and data-context system components, and tags it with the caller's
 * version and the current UTC time.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.Install;
using DaldaVia.Programmability.DataModel;
using DaldaVia.UI.Version.Common;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Database;
using DaldaVia.Data;

namespace DaldaVia.Programmability {
    public static class InstallationComponentInfo {

        public static string GetAllAsJSON(string version) {

            var providers = new IFeatureProvider[] { new FeatureProvider(), new FeatureProviderNG() };

            // Features are requested with the English data-model language.
            var providerParams = new FeatureProviderParameters() {
                DataModelLanguage = "en"
            };

            List<InstallationComponent> comps = new List<InstallationComponent>();
            List<DaldaVia.Data.Install.Feature> features = providers.SelectMany(p => p.GetFeatures(providerParams)).ToList();
            comps.AddRange(features.SelectMany(f => f.InstallComponents));
            comps.AddRange(DbClient.GetSystemObjectsInstallationComponents());
            comps.AddRange(DataContext.GetSystemEntitiesInstallationComponents());

            var json = new JObject();
            json.Add(new JProperty("Version", version));
            // Because of this timestamp, the text of two calls usually differs even when the
            // components match.
            json.Add(new JProperty("Timestamp", DateTime.UtcNow));

            var jsonComps = new JArray();
            // Sorting by the Guid's string form keeps the array order stable between calls;
            // duplicates from different sources are kept, not merged.
            foreach (var c in comps.OrderBy(c => c.ComponentUuid.ToString())) {
                var jsonComp = new JObject();
                jsonComp.Add("ComponentUuid", c.ComponentUuid);
                jsonComp.Add("Mandatory", c.Mandatory);
                jsonComps.Add(jsonComp);
            }
            json.Add("InstallationComponents", jsonComps);

            return json.ToString();
        }
    }
}
