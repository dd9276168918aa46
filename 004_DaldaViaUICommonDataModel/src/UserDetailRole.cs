/*
 * Gives each user role assignment a calculated display name built from its user and its role, and
 * makes that name the default display property.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("3C044D29-B1F7-4706-BDE5-A9A3A2E84667", "Update UserDetailRole", true)]
    public class UserDetailRole
    {
        [Batch("C3C2ED21-F159-47C5-8598-983CC8AB6DAF", BatchMode.UpdateAndInstall, true)]
        public static void CreateAndUseDefaultDisplayProperty(BatchParameters parameters)
        {
            var model = parameters.Model;
            var dataContext = parameters.DataContext;

            // The check uses the prefixed name APP_Fullname while the property is created as
            // Fullname, the same pattern as other elements in these batches; if it is found,
            // nothing changes.
            if (!model.Entities["APP_UserDetailRole"].Properties.Contains("APP_Fullname"))
            {
                // The formula joins the two display values with ' - '. For example, a user shown
                // as jdoe with the role Admin gives 'jdoe - Admin'.
                CalculatedProperty prop = new CalculatedProperty()
                {
                    Name = "Fullname",
                    InvariantFriendlyName = "Fullname",
                    Ownership = Ownership.GlobalObject,
                    ElementGuid = new Guid("CD311652-0740-4AAA-86C6-FC96CB88C223"),
                    IsDefaultDisplayProperty = true,
                    Formula = ":DisplayValue(Current.UserDetail) + ' - ' + :DisplayValue(Current.UserRole)"
                };

                model.Entities["APP_UserDetailRole"].Properties.Add(prop);
            }
        }

        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            CreateAndUseDefaultDisplayProperty
        };

    }
}
