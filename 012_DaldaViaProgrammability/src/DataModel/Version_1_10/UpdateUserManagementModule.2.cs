/*
 * Sets the icon key of the UserManagement UI module to User when such a module exists.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Update user management module.
    /// </summary>
    [Feature("DCFC772B-B6F6-4BC2-A502-A185053748A1", "Update user management module.", true)]
    public class UpdateUserManagementModule
    {
        /// <summary>
        /// Update user management module.
        /// </summary>
        /// <param name="parameters"></param>
        [Batch("F48C02F4-3638-44C5-BBF0-8FC8493F138B", BatchMode.ExecuteAlways, true)]
        public static void UpdateModule(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext context = parameters.DataContext;
            // SelectSingle gives one module or null; when no UserManagement module is found,
            // nothing is written.
            var module = context.SelectSingle(@"From U In SYS_UIModule Where U.SYS_UIModuleName = 'UserManagement' Select U");
            if (module != null)
            {
                // The key is overwritten without a check, so any icon set before is replaced on
                // every run.
                module.SetMember("UIModuleIconKey", "User");
                context.SaveObject(module);
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            // The single delegate returned is the only batch this feature supplies.
            return new BatchDelegate[] { UpdateModule };
        }

    }
}
