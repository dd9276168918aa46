/*
 * Widens the stored user name of a user detail to 254 characters.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("6CAE0DB3-E667-42BE-BA89-21101E0D3057", "Update UserDetail")]
    public class UserDetail
    {
        /// <summary>
        /// Assigns a fixed value, so running it again leaves the model the same. The property is
        /// cast to TextProperty because MaxStorageSize is set on that type.
        /// </summary>
        [Batch("E0A2331B-CF24-4C4F-A830-2C57A7B7A664", BatchMode.Install)]
        public static void UpdateUsernameLength(BatchParameters parameters)
        {
            (parameters.Model.Entities["APP_UserDetail"].Properties["APP_Username"] as TextProperty).MaxStorageSize = 254;
        }

        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            UpdateUsernameLength
        };

    }
}
