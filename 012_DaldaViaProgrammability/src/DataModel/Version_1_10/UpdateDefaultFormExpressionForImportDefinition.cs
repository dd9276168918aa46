/*
 * Upgrade step that points the default form of APP_ImportDefinition at the import definition view
 * and saves the model. CreateBatches exposes that single batch.
 */
using System;
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("929426C5-3CFA-4429-8971-C086C6ABEE83",
             "Update default form expression for ImportDefinition.",
              true)]
    public class UpdateDefaultFormExpressionForImportDefinition
    {

        [Batch("A9891BF4-DC59-4AA7-B953-279B9AB8B076",
               BatchMode.Upgrade,
               true)]
        public static void UpdateDefaultFormExpression(BatchParameters parameters)
        {
            Model model = parameters.Model;
            var dataContext = parameters.DataContext;

            if (model.Entities.Contains("APP_ImportDefinition"))
            {
                // The value is written in expression form, an equals sign followed by a quoted
                // literal, so it yields the view's type name. The model is saved only when the
                // entity exists.
                model.Entities["APP_ImportDefinition"].DefaultFormName = "='DaldaVia.UI.Import.ImportDefinitionView'";
                dataContext.SaveModel(model);
            }
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateDefaultFormExpression };
        }
    }
}
