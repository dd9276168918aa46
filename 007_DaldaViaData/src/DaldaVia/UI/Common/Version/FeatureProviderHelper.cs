/*
 * Turns attributed feature classes and their batch methods into Feature metadata, and links a list
 * of features into a chain. CreateFeatureFromType reads the FeatureAttribute of a type and the
 * BatchAttribute of each delegate's method, then sorts the resulting components into install and
 * uninstall lists. FixFeatureDependencies works through a list of built features in its given
 * order and gives each one a prerequisite.
 */
namespace DaldaVia.UI.Common.Version
{
   using System;
   using System.Collections.Generic;
   using System.Linq;

   using DaldaVia.Data.Install;

   /// <summary>
   /// Helper methods for manipulating and preparing features.
   /// </summary>
   public static class FeatureProviderHelper
   {
      /// <summary>
      /// Creates feature prerequisites from the given set of features.
      /// The first feature only requires the XAML feature currently installed, all other features require the feature before them.
      /// </summary>
      /// <param name="features">The list of features to generate prerequisites for.</param>
      /// <param name="lastXamlFeatureGuid">The GUID of the last XAML feature installed.</param>
      public static void FixFeatureDependencies(List<Feature> features, Guid lastXamlFeatureGuid)
      {
         // An empty list is left untouched, so lastXamlFeatureGuid is used only when there is a
         // first feature.
         if (features.Any())
         {
            features[0].FeaturePrerequisites.Add(lastXamlFeatureGuid);

            for (int i = 1; i < features.Count; i++)
            {
               // Example: for features A, B and C, A gets lastXamlFeatureGuid, B gets A's
               // ComponentUuid and C gets B's. The order of the list alone decides the chain.
               features[i].FeaturePrerequisites.Add(features[i - 1].ComponentUuid);
            }
         }
      }

      /// <summary>
      /// Creates a <see cref="Feature"/> from the given feature type and batches.
      /// </summary>
      /// <param name="featureType">The type of the feature.</param>
      /// <param name="batches">Array of batch methods that should be included in the feature.</param>
      /// <returns>An instance of the <see cref="Feature"/> class representing the metadata of the feature.</returns>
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

         // Single throws if the type carries no FeatureAttribute. Attributes on base classes are
         // not searched, because the second argument is false.
         var featureMetaData = featureType.GetCustomAttributes(typeof(FeatureAttribute), false).Single() as FeatureAttribute;

         var feature = new Feature();
         feature.ComponentUuid = featureMetaData.FeatureGuid;
         feature.InvariantFriendlyName = featureMetaData.InvariantFriendlyName;
         feature.Mandatory = featureMetaData.Mandatory;

         foreach (var batch in batches)
         {
            // Each delegate's target method must carry exactly one BatchAttribute, or Single
            // throws. The component then locates the method by assembly, type and method name.
            var batchMetaData = batch.Method.GetCustomAttributes(typeof(BatchAttribute), false).Single() as BatchAttribute;

            var ic = new CompiledInstallationComponent();
            ic.AssemblyName = batch.Method.DeclaringType.Assembly.FullName;
            ic.TypeName = batch.Method.DeclaringType.FullName;
            ic.MethodName = batch.Method.Name;
            ic.ComponentUuid = batchMetaData.BatchGuid;
            ic.Mandatory = batchMetaData.Mandatory;

            // Uninstall batches go to the uninstall list; every other mode is an install batch.
            if (batchMetaData.BatchMode == BatchMode.Uninstall)
            {
               feature.UninstallComponents.Add(ic);
            }
            else
            {
               feature.InstallComponents.Add(ic);
            }
         }

         return feature;
      }
   }
}
