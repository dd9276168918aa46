/*
 * Adds a calculated property to the user detail role entity, built from its two references, and
 * makes it the default display property; CreateBatches returns this one batch.
 */
using System;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10 {  
  
  [Feature("3C044D29-B1F7-4706-BDE5-A9A3A2E84667", "Update UserDetailRole", true)]
  public class UserDetailRole {

    [Batch("C3C2ED21-F159-47C5-8598-983CC8AB6DAF", 0, true)]
    public static void CreateAndUseDefaultDisplayProperty(BatchParameters parameters) {
      Model model = parameters.Model;
      var context = parameters.DataContext;

      // Skips the add when the property already exists, so a second run does not add it twice.
      if (!model.Entities["APP_UserDetailRole"].Properties.Contains("APP_Fullname")) {
        // The formula joins the two display values with " - ", so a detail shown as "Smith" with a
        // role "Admin" gives "Smith - Admin".
        model.Entities["APP_UserDetailRole"].Properties.Add(
            new CalculatedProperty {
              Name = "Fullname",
              InvariantFriendlyName = "Fullname",
              Ownership = Ownership.ApplicationSpecific,
              ElementGuid = new Guid("CD311652-0740-4AAA-86C6-FC96CB88C223"),
              IsDefaultDisplayProperty = true,
              Formula = ":DisplayValue(Current.UserDetail) + ' - ' + :DisplayValue(Current.UserRole)"
            }
        );
      }
    }

    public static BatchDelegate[] CreateBatches() {
      return new BatchDelegate[] {
        CreateAndUseDefaultDisplayProperty
      };
    }

  }

}
