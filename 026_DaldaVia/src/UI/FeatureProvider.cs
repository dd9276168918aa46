/*
 * Loads this version's feature list from an embedded XAML resource picked by the application's
 * data-model language, and is exported through MEF as one shared IFeatureProvider instance. The
 * resource deserializes to an InstallationGroup whose components are filtered down to Feature
 * entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Xaml;
using DaldaVia.Data.Install;

namespace DaldaVia.UI
{
    [Export(typeof(UI.Version.Common.IFeatureProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FeatureProvider : UI.Version.Common.IFeatureProvider
    {
        /// <summary>
        /// Returns an IList containing the features of this version
        /// </summary>
        public IList<Feature> GetFeatures()
        {
            Assembly assembly = this.GetType().Assembly;

            String resourceName;
            // A null language falls to default, as does anything but "de" in any letter case: "DE"
            // selects the German model, "fr" the English one.
            switch (Common.DaldaViaApplication.Current.DataModelLanguage?.ToLower())
            {
                case "de":
                    resourceName = assembly.GetName().Name + ".ReleaseCandidateModel.xaml";
                    break;
                default:
                    resourceName = assembly.GetName().Name + ".ReleaseCandidateModel_en.xaml";
                    break;
            }

            using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
            {
                // Components that are not Feature are dropped, and ToList finishes reading before
                // the stream is disposed.
                return ((XamlServices.Load(resourceStream) as InstallationGroup).Components.OfType<Feature>()).ToList();
            }
        }
    }
}
