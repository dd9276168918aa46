/*
 * Builds installation features from attributed types and batch delegates, and chains a list of
 * features into a strict install order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DaldaVia.Data.Install;
using DaldaVia.Common;

namespace DaldaVia.UI.Common.Version
{
	public static class FeatureProviderHelper
	{
		/// <summary>
		/// Chains the prerequisites. For features A, B and C, A requires lastXamlFeatureGuid, B
		/// requires A's ComponentUuid and C requires B's. An empty list is left unchanged.
		/// </summary>
		public static void FixFeatureDependencies(List<Feature> features, Guid lastXamlFeatureGuid)
		{
			if (features.Any())
			{
				features[0].FeaturePrerequisites.Add(lastXamlFeatureGuid);

				for (int i = 1; i < features.Count; i++)
				{
					features[i].FeaturePrerequisites.Add(features[i - 1].ComponentUuid);
				}
			}
		}

		public static Feature CreateFeatureFromType(Type featureType, BatchDelegate[] batches)
		{
			if (batches == null || batches.Length == 0)
			{
				throw new ArgumentException("batches");
			}

			if (featureType == null)
			{
				throw new ArgumentException("featureType");
			}

			// Single throws unless the type declares exactly one FeatureAttribute directly;
			// inherited attributes are not considered.
			FeatureAttribute fa = featureType.GetCustomAttributes(typeof(FeatureAttribute), false).Single() as FeatureAttribute;

			Feature feature = new Feature();
			feature.ComponentUuid = fa.FeatureGuid;
			feature.InvariantFriendlyName = fa.InvariantFriendlyName;
			feature.Mandatory = fa.Mandatory;

			foreach (BatchDelegate batch in batches)
			{
				BatchAttribute ba = batch.Method.GetCustomAttributes(typeof(BatchAttribute), false).Single() as BatchAttribute;

				CompiledInstallationComponent ic = new CompiledInstallationComponent();
				ic.AssemblyName = batch.Method.DeclaringType.Assembly.FullName;
				ic.TypeName = batch.Method.DeclaringType.FullName;
				ic.MethodName = batch.Method.Name;
				ic.ComponentUuid = ba.BatchGuid;
				ic.Mandatory = ba.Mandatory;

				// A batch whose mode is neither Install nor Uninstall goes into neither list,
				// although its attribute is still read and checked by Single.
				if (ba.BatchMode == BatchMode.Install)
				{
					feature.InstallComponents.Add(ic);
				}
				else if (ba.BatchMode == BatchMode.Uninstall)
				{
					feature.UninstallComponents.Add(ic);
				}
			}

			return feature;
		}
	}
}
