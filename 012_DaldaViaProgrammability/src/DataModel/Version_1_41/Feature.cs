using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_41
{
    /// <summary>
    /// Feature description.
    /// </summary>
    [Feature("32DB31A8-AD62-4201-A5EF-74F2364354AB", "Features/Fixes for 1.41", false)]
    public class Feature
    {
        /// <summary>
        /// Intentionally empty batch.
        /// </summary>
        /// <param name="parameters">Batch parameters.</param>
        [Batch("F9C66B69-9226-40F3-8F2B-0A4F2D653E84")]
        public static void FixDefaultTimeReportList(Data.Install.BatchParameters parameters)
        {
        }

        /// <summary>
        /// Updates the definition of the default time report list.
        /// </summary>
        /// <param name="parameters">Batch parameters.</param>
        [Batch("A9DD4145-36FE-497C-9028-ACE0E29D9C00")]
        public static void FixDefaultTimeReportList2(Data.Install.BatchParameters parameters)
        {
            // Runs after FixDefaultTimeReportList, which does nothing, so this batch alone carries
            // the list update.
            var model = parameters.Model;

            // Replaces the stored definition of APP_DefaultTimeReportList in the in-memory model;
            // nothing is persisted until SaveModel below.
            DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimeReportList");

            parameters.DataContext.SaveModel(model);
        }

        /// <summary>
        /// Creates set of batches
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            // The order of this array is the order in which the batches are listed and run.
            return new BatchDelegate[] {
                                            FixDefaultTimeReportList,
                                            FixDefaultTimeReportList2
                                        };
        }
    }
}
