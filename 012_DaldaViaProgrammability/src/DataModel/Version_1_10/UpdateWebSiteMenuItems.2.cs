/*
 * Points two navigation commands at new web addresses by overwriting their stored XML
 * configuration. Each command is found by name, and a missing one is skipped without being
 * created, so the batch does nothing on a database that lacks them.
 */
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Linq;
using DaldaVia.Reporting;
using DaldaVia.Programmability.DataModel.Version_1_10;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using System.Data.Common;
using System.Transactions;
using DaldaVia.Common.Services;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("2F2F7A12-C032-4EA8-AB92-6FE57644D7E4", "Update web site menu items.", true)]
    public class UpdateWebSiteMenuItems
    {
        [Batch("76735526-7613-46E9-8688-E7FB3044E926", BatchMode.PerDatabase, true)]
        public static void UpdateMenuItems(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext dataContext = parameters.DataContext;

            // Commands are matched by their NavigationCommandName, not by id.
            EntityObject daldaViaHomepageCommand = dataContext.SelectSingle("From N In NavigationCommand Where N.NavigationCommandName = 'DaldaViaHomepage' Select N");
            if (daldaViaHomepageCommand != null)
            {
                // The value is stored as XML, so each "&" in the query string is written as
                // "&amp;". The root namespace must stay the one that WebSiteConfiguration is read
                // with.
                daldaViaHomepageCommand.SetMember("Configuration", @"<WebSiteConfiguration Uri=""http://www.vendor.example/?utm_source=desktopapp&amp;utm_medium=desktopapp&amp;utm_campaign=desktopapp"" xmlns=""http://www.daldavia.com/2009/ui/controls"" />");
                dataContext.SaveObject(daldaViaHomepageCommand);
            }

            // This command is looked up separately, so it is updated even when the homepage
            // command is absent.
            EntityObject daldaViaHelpCommand = dataContext.SelectSingle("From N In NavigationCommand Where N.NavigationCommandName = 'DaldaViaHelp' Select N");
            if (daldaViaHelpCommand != null)
            {
                // The XML shape and tracking parameters are the same as for the homepage command,
                // and only the host differs. The whole value is replaced rather than edited, so
                // any other attributes it held are dropped.
                daldaViaHelpCommand.SetMember("Configuration", @"<WebSiteConfiguration Uri=""http://help.vendor.example/?utm_source=desktopapp&amp;utm_medium=desktopapp&amp;utm_campaign=desktopapp"" xmlns=""http://www.daldavia.com/2009/ui/controls"" />");
                dataContext.SaveObject(daldaViaHelpCommand);
            }
        }

        /// <summary>
        /// Returns this feature's single batch.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[]
            {
                UpdateWebSiteMenuItems.UpdateMenuItems
            };
        }
    }
}
