/*
 * Moves the built-in Austrian working time limit to a new version. The record coded
 * DefaultAustriaValidFrom201601 is renamed to mark it valid until 2018/08, and a record coded
 * DefaultAustriaValidFrom201809 is created if none exists yet. Both steps look up by code before
 * writing. A second run therefore finds no record with the old code and an existing new record,
 * and writes no records. View definitions are refreshed and the model saved at the end.
 */
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common;

namespace DaldaVia.Programmability.DataModel.Version_1_61
{
	[Feature( "C443F54B-B83A-4A0B-A575-8F1A7299FB22", "Features/Fixes for 1.61", false)]
	public class Feature
	{
	    [Batch( "6DFBEB55-FA6F-4F09-9B8B-A2520AE404A2" )]
        public static void AddNewWorkingTimeLimit( BatchParameters parameters ) 
	    {
	        var model = parameters.Model;
	        var db = parameters.DataContext;
            var oldData = db.SelectSingle("From WTL In WorkingTimeLimit Where WTL.Code = 'DefaultAustriaValidFrom201601' Select WTL ");
            if (oldData != null)
            {
                oldData.SetMember("APP_Code", "DefaultAustriaValidUntil201808");
                oldData.SetMember("APP_WorkingTimeLimitName", "Default Working Time Limit Austria Valid Until 2018/08");
                db.SaveObject(oldData);
            }

            var newData = db.SelectSingle("From WTL In WorkingTimeLimit Where WTL.Code = 'DefaultAustriaValidFrom201809' Select WTL ");
            if (newData == null)
            {

                // If no country has ISO code AT, country is null and that null is what gets stored
                // in APP_Country.
                var country = db.SelectSingle("From C In Country Where C.APP_IsoCode = 'AT' Select C");

                var workingtimeLimit = model.Entities["APP_WorkingTimeLimit"].NewInstance();

                workingtimeLimit.SetMember("APP_Code", "DefaultAustriaValidFrom201809");
                workingtimeLimit.SetMember("APP_WorkingTimeLimitName", "Default Working Time Limit Austria Valid From 2018/09");
                // The hour limits set here are repeated as text in APP_Description, so changing 12
                // or 60 means changing the description too.
                workingtimeLimit.SetMember("APP_MaxDailyWorkingHours", 12);
                workingtimeLimit.SetMember("APP_MaxDailyWorkingHoursIncludingActiveTravelTime", 12);
                workingtimeLimit.SetMember("APP_MaxWeeklyWorkingHours", 60);
                workingtimeLimit.SetMember("APP_Description", "- Max Working Time Per Day Excluding Travel Time [h]: 12h\n- Max. Daily Working Time Including Active Travel Time: 12h\n- Max. Daily Working Time Including Active And Passive Travel Time: -\n- Max working time per week including active travel time [h]: 60h\n- Max working time per week including active and passive travel time [h]: -\n- Breaks: 30m after 6h, split options: 2x15m/3x10m");
                workingtimeLimit.SetMember("APP_Country", country);
                workingtimeLimit.SetMember("APP_IsPreConfigured", true);
                workingtimeLimit.SetMember("APP_InfoUrl1", "https://www.wko.at/service/arbeitsrecht-sozialrecht/arbeitszeit-regelungen-alt-neu-vergleich.html");
                workingtimeLimit.SetMember("APP_InfoUrl2", "https://www.wko.at/Content.Node/Service/Arbeitsrecht-und-Sozialrecht/Arbeitsrecht/Arbeitszeit/Ruhepause.html");

                db.SaveObject(workingtimeLimit);
            }

	        // Runs after the record writes, and the model save follows so that anything this call
	        // changes in the model is persisted.
	        Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateAllChanged(model);
	        db.SaveModel( model );
	    }

	    public static BatchDelegate[] CreateBatches()
	    {
	        return new BatchDelegate[]
	                   {
	                       AddNewWorkingTimeLimit
	                   };
	    }
	}
}
