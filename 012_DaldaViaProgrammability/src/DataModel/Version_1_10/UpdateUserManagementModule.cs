/*
 * Upgrade step that gives the user management module the icon key User. It looks up the single
 * SYS_UIModule named UserManagement, sets its UIModuleIconKey member and saves that record.
 * CreateBatches exposes the batch.
 */
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("DCFC772B-B6F6-4BC2-A502-A185053748A1",
             "Update user management module.",
             true)]
    public class UpdateUserManagementModule
    {

        [Batch("F48C02F4-3638-44C5-BBF0-8FC8493F138B",
               BatchMode.Upgrade,
               true)]
        public static void UpdateModule(BatchParameters parameters)
        {
            Model model = parameters.Model;
            var dataContext = parameters.DataContext;

            var query = @"From U In SYS_UIModule Where U.SYS_UIModuleName = 'UserManagement' Select U";

            var userManagementModuleEntityObject = dataContext.SelectSingle(query);

            // A null lookup leaves the data unchanged, so the step also completes where that
            // module record is missing.
            if (userManagementModuleEntityObject != null)
            {
                userManagementModuleEntityObject.SetMember("UIModuleIconKey", "User");
                dataContext.SaveObject(userManagementModuleEntityObject);
            }

        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateModule };
        }
    }
}
