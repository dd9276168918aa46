/*
 * Contract for a source that builds the Feature list from the given parameters.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Version.Common
{
    public interface IFeatureProvider
    {
        IList<Feature> GetFeatures(FeatureProviderParameters parameters);
    }
}
