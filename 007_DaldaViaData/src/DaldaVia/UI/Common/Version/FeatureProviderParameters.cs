namespace DaldaVia.UI.Common.Version
{
   using System;

   /// <summary>
   /// Configuration parameters of feature providers.
   /// </summary>
   public class FeatureProviderParameters
   {
      /// <summary>
      /// Gets or sets the data-model language.
      /// </summary>
      public string DataModelLanguage { get; set; }
   }
}
