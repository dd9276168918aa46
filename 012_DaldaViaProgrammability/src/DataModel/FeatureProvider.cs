using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xaml;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Version.Common;

namespace DaldaVia.Programmability.DataModel
{
    /// <summary>
    /// The feature provider class defines the data model, styles and plugins used in the client.
    /// </summary>
    /// <remarks>
    /// This implementation of the feature provider interface uses a XAML installation file.
    /// </remarks>
    [Export(typeof(IFeatureProvider))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public class FeatureProvider : IFeatureProvider
    {
        /// <summary>
        /// Defines the features used in the client.
        /// </summary>
        /// <param name="parameters">Parameters used in loading the client features, such as server variables.
        /// </param>
        /// <returns>A list of features.</returns>
        /// <seealso cref="DaldaVia.Data.Install.Feature"/>
        /// <seealso cref="DaldaVia.UI.Common.Version.FeatureProviderParameters"/>
        public IList<Feature> GetFeatures(FeatureProviderParameters parameters)
        {
            var assembly = this.GetType().Assembly;

            string uri;

            // Only "de" and "en" are supported; the language selects which embedded model file is
            // read.
            switch (parameters.DataModelLanguage)
            {
                case "de":
                    // Manifest resource names take the form of the assembly name followed by the
                    // folder path with dots, so the file must be embedded under DataModel.
                    uri = assembly.GetName().Name + ".DataModel.ReleaseCandidateModel.xaml";
                    break;
                case "en":
                    uri = assembly.GetName().Name + ".DataModel.ReleaseCandidateModel_en.xaml";
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Invalid data model language {0}.", parameters.DataModelLanguage));
            }

            // GetManifestResourceStream returns null for a missing resource, so the resource name
            // must match the embedded file exactly.
            using (var xamlStream = assembly.GetManifestResourceStream(uri))
            {
                // The root element of the file must be an InstallationGroup; items of any other
                // type in Components are ignored.
                var group = XamlServices.Load(xamlStream) as InstallationGroup;

                return group.Components.OfType<Feature>().ToList();
            }
        }
    }

}
