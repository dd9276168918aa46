/*
 * Makes sure a navigation command named ImportDefinitions exists under the Settings navigation
 * section and opens the APP_DefaultImportDefinitionList list. A missing command is created with
 * its name, caption expression, sort order, part type, configuration and section. When the command
 * already exists, only its configuration is rebuilt, so repeated runs keep any other edits to that
 * command.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Insert import definition hyperlink.
    /// </summary>
    [Feature("F9BCCE26-D5CB-4841-8E94-938B7B47577E", "Insert import definition hyperlink.", true)]
    public class ImportDefinitionsHyperlink
    {
        /// <summary>
        /// Create hyperlink.
        /// </summary>
        /// <param name="parameters">Feature parameters.</param>
        [Batch("0CB36CC0-BB0B-45F1-8CE3-2D8A60B4542B", BatchMode.ExecuteAlways, true)]
        public static void CreateHyperlink(BatchParameters parameters)
        {
            DataContext context = parameters.DataContext;
            // If no Settings section is found, the null result is what the new command receives as
            // its section.
            var settingsSection = context.SelectSingle(@"From X In NavigationSection Where X.NavigationSectionName = 'Settings' Select X");
            var commandObject = context.SelectSingle(@"From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'ImportDefinitions' Select U");
            if (commandObject == null)
            {
                // The object is dynamic, so the member names assigned below are resolved only at
                // run time, and a misspelled one is not caught when compiling.
                dynamic newCommandObject = context.Model.Entities["SYS_NavigationCommand"].CreateEntityObject<EntityObject>();
                newCommandObject.NavigationCommandName = "ImportDefinitions";
                newCommandObject.NavigationCommandInvariantFriendlyName = @"=:Translate('Navigation.BaseData.Settings.ImportDefinitions')";
                newCommandObject.SortOrder = 40;
                newCommandObject.ApplicationPartTypeName = "DaldaVia.Windows.Controls.ModelEntityControls.NamedList";
                newCommandObject.Configuration = NavigationCommandHelper.CreateConfigurationForListHyperlink(@"APP_DefaultImportDefinitionList");
                newCommandObject.NavigationSection = settingsSection;
                context.SaveObject(newCommandObject);
            }
            else
            {
                // The configuration is built with the same helper and list name as in the create
                // branch, so both paths end with the same configuration.
                commandObject.SetMember("Configuration", NavigationCommandHelper.CreateConfigurationForListHyperlink(@"APP_DefaultImportDefinitionList"));
                context.SaveObject(commandObject);
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { CreateHyperlink };
        }
    }
}
