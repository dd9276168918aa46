/*
 * Marks a class as a feature with its GUID, invariant name and mandatory flag.
 * FeatureProviderHelper.CreateFeatureFromType copies these three values onto the Feature it
 * builds, and it requires exactly one such attribute on the type.
 */
namespace DaldaVia.UI.Common.Version
{
   using System;

   /// <summary>
   /// Attribute that can be applied to classes containing version batches identifying them as "features".
   /// Features must include at least one "version batch", see <see cref="BatchAttribute"/> for details.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
   public sealed class FeatureAttribute : Attribute
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="FeatureAttribute"/> class.
      /// </summary>
      /// <param name="featureGuid">The unique GUID of the feature.</param>
      /// <param name="invariantFriendlyName">The name of the feature.</param>
      /// <param name="mandatory"><c>True</c> if it is mandatory to install this feature.</param>
      /// <param name="isInternal"><c>True</c> if the feature belongs to the framework itself.</param>
      /// <param name="migrationsOnly"><c>True</c> if the feature only migrates existing data.</param>
      public FeatureAttribute(string featureGuid, string invariantFriendlyName, bool mandatory = true, bool isInternal = false, bool migrationsOnly = false)
      {
         this.IsInternal = isInternal;
         this.MigrationsOnly = migrationsOnly;
         // A null or malformed string makes Guid.Parse throw when reflection creates the
         // attribute. The parsed value becomes the feature's ComponentUuid, which the next feature
         // in a chain lists as its prerequisite.
         this.FeatureGuid = Guid.Parse(featureGuid);
         this.InvariantFriendlyName = invariantFriendlyName;
         this.Mandatory = mandatory;
      }

      /// <summary>
      /// Gets the unique GUID of the feature.
      /// </summary>
      public Guid FeatureGuid { get; private set; }

      /// <summary>
      /// Gets the name of the feature.
      /// </summary>
      public string InvariantFriendlyName { get; private set; }

      /// <summary>
      /// Gets a value indicating whether it is mandatory to install this feature.
      /// </summary>
      public bool Mandatory { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the feature belongs to the framework itself (e.g. DataModelI18N).
      /// </summary>
      public bool IsInternal { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the feature only migrates existing data.
      /// </summary>
      public bool MigrationsOnly { get; private set; }
   }
}
