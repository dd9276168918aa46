/*
 * Carries the data model language that is passed to each feature provider's GetFeatures.
 */
using System;

namespace DaldaVia.UI.Common.Version
{
	public class FeatureProviderParameters
	{
		public string DataModelLanguage { get; set; }
	}
}
