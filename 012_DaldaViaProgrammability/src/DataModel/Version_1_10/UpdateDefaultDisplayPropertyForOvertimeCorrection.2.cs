/*
 * Marks APP_EffectiveDate as the default display property of the APP_OvertimeCorrection entity and
 * saves the model.
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Update default display property for overtime correction.
    /// </summary>
    [Feature("B3ED883E-95A2-465C-A3FF-170C495313B7", "Update default display property for overtime correction.", true)]
    public class UpdateDefaultDisplayPropertyForOvertimeCorrection
    {
        /// <summary>
        /// Update default display property for overtime correction.
        /// </summary>
        /// <param name="parameters">Feature parameters.</param>
        [Batch("E73EF705-E301-477A-9166-0CD4127D6650", BatchMode.ExecuteAlways, true)]
        public static void UpdateDefaultDisplayProperty(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext context = parameters.DataContext;

            if (model.Entities.Contains("APP_OvertimeCorrection"))
            {
                var entity = model.Entities["APP_OvertimeCorrection"];
                // The model is saved only when both the entity and the property exist; otherwise
                // the batch returns without writing anything.
                if (entity.Properties.Contains("APP_EffectiveDate"))
                {
                    // The flag is set to true without reading it first, so a repeated run writes
                    // the same value again.
                    entity.Properties["APP_EffectiveDate"].IsDefaultDisplayProperty = true;
                    context.SaveModel(model);
                }
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            // The single delegate returned is the only batch this feature supplies.
            return new BatchDelegate[] { UpdateDefaultDisplayProperty };
        }

    }
}
