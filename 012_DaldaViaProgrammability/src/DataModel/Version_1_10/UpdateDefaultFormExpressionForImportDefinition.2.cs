/*
 * Points the default form of the APP_ImportDefinition entity at the ImportDefinitionView type and
 * saves the model.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Update default form expression for ImportDefinition.
    /// </summary>
    [Feature("929426C5-3CFA-4429-8971-C086C6ABEE83", "Update default form expression for ImportDefinition.", true)]
    public class UpdateDefaultFormExpressionForImportDefinition
    {
        /// <summary>
        /// Update default form expression for ImportDefinition.
        /// </summary>
        /// <param name="parameters">Feature parameters.</param>
        [Batch("A9891BF4-DC59-4AA7-B953-279B9AB8B076", BatchMode.ExecuteAlways, true)]
        public static void UpdateDefaultFormExpression(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext context = parameters.DataContext;

            if (model.Entities.Contains("APP_ImportDefinition"))
            {
                var entity = model.Entities["APP_ImportDefinition"];
                // The value is an expression made of a leading = and a quoted type name, the same
                // leading-= form as the =:Translate values in the other batches. It overwrites any
                // existing default form without checking, so a customized form is replaced on
                // every run.
                entity.DefaultFormName = "='DaldaVia.UI.Import.ImportDefinitionView'";
                context.SaveModel(model);
            }

        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            // The single delegate returned is the only batch this feature supplies.
            return new BatchDelegate[] { UpdateDefaultFormExpression };
        }
    }
}
