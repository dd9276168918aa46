/*
 * Makes APP_ImportDefinition's APP_TemplateMimeType property nullable. Both the entity and the
 * property are looked up with TryGetValue, so if either is missing the model is left unchanged. No
 * localization or view update follows.
 */
namespace DaldaVia.UI.Common.DataModel {
    using DaldaVia.Data.Install;
    using DaldaVia.UI.Common.Version;
    
    
    [Feature("0A645821-9ABD-4859-9340-FEDB9B6C43EE", "Nullable ImportDefinition.TemplateMimeType", false)]
    public class NullableImportDefinitionTemplateMimeType {
        
        [Batch("DDF3B364-A9E1-4E2F-866C-6E6F8077B5F7", BatchMode.Install, false)]
        public static void SetNullable(BatchParameters parameters) {
            DaldaVia.Data.DataModel.Model model = parameters.Model;
            DaldaVia.Data.DataModel.ModelEntityBase modelEntityBase = null;
            if (model.Entities.TryGetValue("APP_ImportDefinition", out modelEntityBase)) {
                DaldaVia.Data.DataModel.ModelProperty property = null;
                if (modelEntityBase.Properties.TryGetValue("APP_TemplateMimeType", out property)) {
                    // Applied even when the property is already nullable, so repeated runs give
                    // the same result.
                    property.IsNullable = true;
                }
            }
        }

        public static BatchDelegate[] CreateBatches()
        {
          return new BatchDelegate[]
                 {
                   SetNullable
                 };
        }
    }
}
