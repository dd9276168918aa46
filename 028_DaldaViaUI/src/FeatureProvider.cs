/*
 * Reads a language-specific XAML installation model embedded in this assembly and returns the
 * Feature entries among its components, exported through MEF as one shared instance. The resource
 * file is chosen from the application's data model language before the stream is loaded.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Xaml;
using DaldaVia.UI.Common;
using DaldaVia.UI.Version.Common;
using DaldaVia.Data.Install;
using System.Collections.Generic;
using System.Reflection;

namespace DaldaVia.UI
{
    [Export(typeof(IFeatureProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class FeatureProvider : IFeatureProvider
    {
        public IList<Feature> GetFeatures()
        {
            // The assembly is used to build resource names prefixed with its simple name.
            var name = this.GetType().Assembly;
            System.IO.Stream md;

            // localize data:
            var lang = DaldaViaApplication.Current.DataModelLanguage?.ToLower();
            // A null language stays null after the conditional ToLower and falls to default, as
            // does any value other than "de".
            switch (lang)
            {
                case "de":
                    md = name.GetManifestResourceStream($"{name.GetName().Name}.ReleaseCandidateModel.xaml");
                    break;
                default:
                    md = name.GetManifestResourceStream($"{name.GetName().Name}.ReleaseCandidateModel_en.xaml");
                    break;
            }

            using (md)
            {
                var fofd = XamlServices.Load(md) as InstallationGroup;
                // OfType keeps only Feature components and skips every other kind in the group.
                return fofd.Components.OfType<Feature>().ToList();
            }
        }
    }
}
