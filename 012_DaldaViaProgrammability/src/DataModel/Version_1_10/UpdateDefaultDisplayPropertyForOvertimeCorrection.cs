/*
 * Upgrade step that makes APP_EffectiveDate the default display property of the
 * APP_OvertimeCorrection entity and saves the model. CreateBatches exposes the batch as a
 * one-element delegate array.
 */
using System;
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("B3ED883E-95A2-465C-A3FF-170C495313B7",
             "Update default display property for overtime correction.",
              true)]
    public class UpdateDefaultDisplayPropertyForOvertimeCorrection
    {

        [Batch("E73EF705-E301-477A-9166-0CD4127D6650",
               BatchMode.Upgrade,
               true)]
        public static void UpdateDefaultDisplayProperty(BatchParameters parameters)
        {
            Model model = parameters.Model;
            var dataContext = parameters.DataContext;

            // The model is saved only when both the entity and the property exist. Otherwise the
            // batch sets nothing and writes nothing.
            if (model.Entities.Contains("APP_OvertimeCorrection"))
            {
                var entity = model.Entities["APP_OvertimeCorrection"];

                if (entity.Properties.Contains("APP_EffectiveDate"))
                {
                    entity.Properties["APP_EffectiveDate"].IsDefaultDisplayProperty = true;

                    dataContext.SaveModel(model);
                }
            }
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateDefaultDisplayProperty };
        }
    }
}
