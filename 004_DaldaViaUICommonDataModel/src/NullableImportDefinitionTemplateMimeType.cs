/*
 * Makes the import definition's template MIME type property optional, so it may be left empty.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("0A645821-9ABD-4859-9340-FEDB9B6C43EE", "Nullable ImportDefinition.TemplateMimeType")]
    public class NullableImportDefinitionTemplateMimeType
    {
        [Batch("DDF3B364-A9E1-4E2F-866C-6E6F8077B5F7", BatchMode.UpdateAndInstall)]
        public static void SetNullable(BatchParameters parameters)
        {
            ModelEntityBase entity = null;

            // Both lookups use TryGetValue, so a model that lacks the entity or the property is
            // left unchanged instead of failing, and a second run only sets the same flag again.
            if (parameters.Model.Entities.TryGetValue("APP_ImportDefinition",out entity))
            {
                ModelProperty property = null;

                if (entity.Properties.TryGetValue("APP_TemplateMimeType", out property))
                {
                    property.IsNullable = true;
                }
            }


        }

        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            SetNullable,
        };

    }
}
