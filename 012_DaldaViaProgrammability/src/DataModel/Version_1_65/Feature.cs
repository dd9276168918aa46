/*
 * Adds two nullable boolean calendar switches, one for remaining vacations and one for overtime,
 * to both the APP_GlobalSettings and APP_UserDetail entities of the model. It then refreshes the
 * APP_SyncDeviceStatusList view definition and saves the model. The single batch is marked
 * BatchMode.NextPatch and is the only delegate CreateBatches returns.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common;

namespace DaldaVia.Programmability.DataModel.Version_1_65
{
    using System;
    using DaldaVia.Data;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Install;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.DataModel;
    using DaldaVia.UI.Common.DataModel.EntityViews;
    using DaldaVia.UI.Common.Version;
    
    
    [DaldaVia.UI.Common.Version.FeatureAttribute("15BAC503-A00D-4EF9-9305-C5477CAFF21F", "Features/Fixes for 1.65", false)]
    public class Feature
    {
        /// <summary>
        /// NextPatch mode is given explicitly here, unlike the 1.59 and 1.61 batches, which pass
        /// only an id.
        /// </summary>
        [DaldaVia.UI.Common.Version.BatchAttribute("34D815EB-6AAF-4267-86C0-9C361DFA3D43", DaldaVia.UI.Common.Version.BatchMode.NextPatch)]
        public static void AddCalendarSwitchesFromVacationAndOvertime(DaldaVia.Data.Install.BatchParameters parameters)
        {
    		DataContext db = parameters.DataContext;
    	    DaldaVia.Data.DataModel.Model model = parameters.Model;


            ModelEntityBase entity = model.Entities["APP_GlobalSettings"];

            // The added properties are application-specific, nullable and not default display
            // properties, so rows may hold no value for them.
            if (!entity.Properties.Contains("ShowRemainingVacationsInTimesheetCalendar"))
                entity.Properties.Add(new BooleanProperty()
                {
                    Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
                    Name = "APP_ShowRemainingVacationsInTimesheetCalendar",
                    InvariantFriendlyName = "APP_ShowRemainingVacationsInTimesheetCalendar",
                    IsNullable = true,
                    IsDefaultDisplayProperty = false,
                    ElementGuid = new Guid("AD80150C-C161-49C5-8153-505DE1CDF551"),
                }
            );

            if (!entity.Properties.Contains("ShowOvertimeInTimesheetCalendar"))
                entity.Properties.Add(new BooleanProperty()
                {
                    Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
                    Name = "APP_ShowOvertimeInTimesheetCalendar",
                    InvariantFriendlyName = "APP_ShowOvertimeInTimesheetCalendar",
                    IsNullable = true,
                    IsDefaultDisplayProperty = false,
                    ElementGuid = new Guid("2B7EF939-7D4F-492D-A45C-5744D559570F"),
                }
            );

            // The same entity variable is reused: it pointed at APP_GlobalSettings for the two
            // additions above and now points at APP_UserDetail. The order of these blocks
            // therefore decides which entity gets which property.
            entity = model.Entities["APP_UserDetail"];

            // APP_UserDetail receives properties with the same names as the settings entity but
            // different ElementGuid values, so all four added elements carry distinct identifiers.
            if (!entity.Properties.Contains("ShowRemainingVacationsInTimesheetCalendar"))
                entity.Properties.Add(new BooleanProperty()
                {
                    Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
                    Name = "APP_ShowRemainingVacationsInTimesheetCalendar",
                    InvariantFriendlyName = "APP_ShowRemainingVacationsInTimesheetCalendar",
                    IsNullable = true,
                    IsDefaultDisplayProperty = false,
                    ElementGuid = new Guid("BD071C9D-C303-479F-8E2A-AE46CA5E9E22"),
                }
            );

            if (!entity.Properties.Contains("ShowOvertimeInTimesheetCalendar"))
                entity.Properties.Add(new BooleanProperty()
                {
                    Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
                    Name = "APP_ShowOvertimeInTimesheetCalendar",
                    InvariantFriendlyName = "APP_ShowOvertimeInTimesheetCalendar",
                    IsNullable = true,
                    IsDefaultDisplayProperty = false,
                    ElementGuid = new Guid("C3A19D3E-5FE7-4C63-B909-CD3FE13E4251"),
                }
            );
			// The view refresh and the model save come after all four additions, so a single save
			// persists every property this batch adds.
			DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition( model, "APP_SyncDeviceStatusList" );
			db.SaveModel( model );
        }
            public static BatchDelegate[] CreateBatches()
            {
                // Returns the one batch of this feature, which the provider pairs with the Feature
                // type in its list.
                return new BatchDelegate[]{AddCalendarSwitchesFromVacationAndOvertime};
            }
    }
}
