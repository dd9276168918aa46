/*
 * Marks a method as one installation step and records the step's GUID, whether it runs on install
 * or on uninstall, and whether it is mandatory. FeatureProviderHelper.CreateFeatureFromType reads
 * these values through reflection to build the step's installation component.
 */
namespace DaldaVia.UI.Common.Version
{
   using System;

   /// <summary>
   /// Attribute that can be applied to methods identifying them as "version batch".
   /// A "version batch" is a method containing one atomic piece of installation logic.
   /// </summary>
   [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
   public sealed class BatchAttribute : Attribute
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="BatchAttribute"/> class.
      /// </summary>
      /// <param name="batchGuid">The unique GUID of the version batch which this method implements.</param>
      /// <param name="mode">The installation mode of this version batch.</param>
      /// <param name="mandatory"><c>True</c> if it is mandatory to execute this version batch.</param>
      /// <param name="installApplicationBatch"><c>True</c> if the batch belongs to the application installation.</param>
      /// <param name="identifier">The GUID of the version batch, when it is not given as <paramref name="batchGuid"/>.</param>
      /// <param name="runOnce"><c>True</c> if the version batch is meant to run only once.</param>
      public BatchAttribute(string batchGuid = null, BatchMode mode = BatchMode.Install, bool mandatory = true, bool installApplicationBatch = true, string identifier = null, bool runOnce = true)
      {
         // Guid.Parse throws on a null or malformed string. Attribute constructors run when
         // reflection reads the attribute, so the error appears at the GetCustomAttributes call
         // rather than at compile time.
         this.BatchGuid = Guid.Parse(batchGuid ?? identifier);
         this.BatchMode = mode;
         this.Mandatory = mandatory;
         this.InstallApplicationBatch = installApplicationBatch;
         this.RunOnce = runOnce;
      }

      /// <summary>
      /// Gets the unique GUID of the version batch which this method implements.
      /// </summary>
      public Guid BatchGuid { get; private set; }

      /// <summary>
      /// Gets the installation mode of this version batch.
      /// </summary>
      public BatchMode BatchMode { get; private set; }

      /// <summary>
      /// Gets a value indicating whether it is mandatory to execute this version batch.
      /// </summary>
      public bool Mandatory { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the version batch belongs to the application installation.
      /// </summary>
      public bool InstallApplicationBatch { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the version batch is meant to run only once.
      /// </summary>
      public bool RunOnce { get; private set; }
   }
}
