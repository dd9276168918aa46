/*
 * Declares the 1.59 feature, whose two batches each refresh one named entity view definition in
 * the model and then save the model. CreateBatches returns them for the provider list, projects
 * list first, then timesheet list.
 */
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common;

namespace DaldaVia.Programmability.DataModel.Version_1_59
{
	[Feature( "44AF8C5A-0703-4B7F-89BD-1D6D1C5781D1", "Features/Fixes for 1.59", false)]
	public class Feature
	{
	    [Batch( "7585EE37-90B5-4464-8107-F9EFA99FAD8F" )]
        public static void UpdateBudgetaryControlOfProjectsList( BatchParameters parameters ) 
	    {
	        EntityViews.EntityViewDefinitions.UpdateDefinition( parameters.Model, "APP_BudgetaryControlOfProjectsList" );
	        // Each batch saves on its own, so the first refresh is already persisted before the
	        // second batch runs.
	        parameters.DataContext.SaveModel( parameters.Model );
	    }
        [Batch( "D962F537-735A-43DA-9C06-DE11687E85C5" )]
        public static void UpdateTimesheetList( BatchParameters parameters ) 
	    {
	        EntityViews.EntityViewDefinitions.UpdateDefinition( parameters.Model, "APP_DefaultTimesheetList" );
	        parameters.DataContext.SaveModel( parameters.Model );
	    }

	    public static BatchDelegate[] CreateBatches()
	    {
	        return new BatchDelegate[]
	                   {
	                       UpdateBudgetaryControlOfProjectsList,
                           UpdateTimesheetList
	                   };
	    }
	}
}
