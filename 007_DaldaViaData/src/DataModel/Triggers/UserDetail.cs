/*
 * Trigger method for user detail objects: when the inserted object is the current user and its
 * culture relation refers to an entity object, the data context's environment is refreshed.
 */
namespace DaldaVia.Data.DataModel.Triggers
{
    using System;
    using System.Linq;

    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel.Triggers;
    using DaldaVia.Data.DataModel.Actions;

    /// <summary>
    /// Trigger methods for user details.
    /// </summary>
    [ModelEntityTrigger]
    public class UserDetail
    {
        /// <summary>
        /// Method to set the current culture of the user
        /// </summary>
        [TriggerMethod]
        public static void SetCurrentCulture(ExecutionContext context)
        {
            DataContext dbContext = context.DataContext;

            // Runs only when the model has both entities and the user detail entity has the
            // culture relation; otherwise it does nothing.
            if (dbContext.Model.Entities.Contains("APP_UserDetail")
                && dbContext.Model.Entities.Contains("APP_CultureInfo")
                && dbContext.Model.Entities["APP_UserDetail"].Relations.Contains("APP_CultureInfo"))
            {
                // First() throws if Inserted is empty, so at least one inserted object is
                // required.
                EntityObject currentUserDetailObject = context.Inserted.First();
                if (currentUserDetailObject != null
                    && dbContext.Environment.CurrentUser != null
                    && currentUserDetailObject.ObjectUuid == dbContext.Environment.CurrentUser.ObjectUuid
                    && currentUserDetailObject.GetMember("APP_CultureInfo") is EntityObject)
                {
                    // Reached only when the first inserted object's Uuid equals the current user's
                    // Uuid.
                    dbContext.RefreshEnvironment();
                }
            }
        }
    }
}
