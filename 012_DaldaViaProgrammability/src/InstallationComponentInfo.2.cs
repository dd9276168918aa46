/*
 * Produces a JSON description of every installation component. It collects the components of all
 * features from both feature providers, using English data-model text, then adds the database
 * client's system objects and the data context's system entities. The result holds the given
 * version, the current UTC time and each component's UUID and Mandatory flag. Components are
 * sorted by the string form of their UUID, so the order does not depend on the order of the
 * sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.Programmability.DataModel;
using DaldaVia.UI.Version.Common;

namespace DaldaVia.Programmability
{
  public static class InstallationComponentInfo
  {

    public static string GetAllAsJSON(string version)
    {
      var featureProviders = new IFeatureProvider[] { new FeatureProvider(), new FeatureProviderNG() };
      var featureProviderParameters = new UI.Common.Version.FeatureProviderParameters { DataModelLanguage = "en" };

      var components = new List<InstallationComponent>();
      // The features are materialized once, and their InstallComponents are flattened below.
      var allFeatures = featureProviders.SelectMany(p => p.GetFeatures(featureProviderParameters)).ToList();

      components.AddRange(allFeatures.SelectMany(f => f.InstallComponents));
      components.AddRange(DbClient.GetSystemObjectsInstallationComponents());
      components.AddRange(DataContext.GetSystemEntitiesInstallationComponents());

      var infoObject = new JObject();
      infoObject.Add(new JProperty("Version", version));
      infoObject.Add(new JProperty("Timestamp", DateTime.UtcNow));

      var componentsArray = new JArray();
      foreach(var component in components.OrderBy(c => c.ComponentUuid.ToString()))
      {
        var componentObject = new JObject();
        componentObject.Add("ComponentUuid", component.ComponentUuid);
        componentObject.Add("Mandatory", component.Mandatory);
        componentsArray.Add(componentObject);
      }
      infoObject.Add("InstallationComponents", componentsArray);

      return infoObject.ToString();
    }
  }
}
