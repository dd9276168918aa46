/*
 * Upgrade step that rewrites the website configuration of two navigation commands, the homepage
 * entry and the help entry. For each, it looks up the command by name, builds an XML
 * WebSiteConfiguration element holding the target address in its Uri attribute, stores that XML in
 * the Configuration member and saves the record. The two lookups are independent, so a missing
 * command skips only its own update.
 */
using System;
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("2F2F7A12-C032-4EA8-AB92-6FE57644D7E4",
             "Update web site menu items.",
             true)]
    public class UpdateWebSiteMenuItems
    {

        [Batch("76735526-7613-46E9-8688-E7FB3044E926",
               BatchMode.Upgrade,
               true)]
        public static void UpdateMenuItems(BatchParameters parameters)
        {
            Model model = parameters.Model;
            var dataContext = parameters.DataContext;

            var query = @"From N In NavigationCommand Where N.NavigationCommandName = 'DaldaViaHomepage' Select N";

            var navigationCommandEntityObject = dataContext.SelectSingle(query);

            if (navigationCommandEntityObject != null)
            {
                // The query separators in the address are written as &amp; because the string goes
                // inside an XML attribute, where a bare ampersand would make the configuration
                // malformed.
                var daldaViaUri = "http://www.product.example/?utm_source=tcapp&amp;utm_medium=tcapp&amp;utm_campaign=tcapp";

                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                stringBuilder.Append("<WebSiteConfiguration Uri=\"" + daldaViaUri + "\" xmlns=\"http://www.daldavia.com/2009/ui/controls\" />");

                navigationCommandEntityObject.SetMember("Configuration", stringBuilder.ToString());

                dataContext.SaveObject(navigationCommandEntityObject);
            }

            // The query variable is reused for the second command. The help lookup runs even when
            // the homepage command was not found.
            query = @"From N In NavigationCommand Where N.NavigationCommandName = 'DaldaViaHelp' Select N";

            var helpCommandEntityObject = dataContext.SelectSingle(query);

            if (helpCommandEntityObject != null)
            {
                var helpCockpitUri = "http://help.product.example/?utm_source=tcapp&amp;utm_medium=tcapp&amp;utm_campaign=tcapp";

                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                stringBuilder.Append("<WebSiteConfiguration Uri=\"" + helpCockpitUri + "\" xmlns=\"http://www.daldavia.com/2009/ui/controls\" />");

                helpCommandEntityObject.SetMember("Configuration", stringBuilder.ToString());

                dataContext.SaveObject(helpCommandEntityObject);
            }

        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateMenuItems };
        }
    }
}
