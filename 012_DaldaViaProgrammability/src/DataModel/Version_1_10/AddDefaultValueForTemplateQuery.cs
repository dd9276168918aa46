/*
 * Runs as a batch that gives the APP_Query property of the APP_TemplateQuery entity a default
 * query expression when it has none, and marks APP_TemplateQueryInvariantFriendlyName as that
 * entity's default display property. The batch edits parameters.Model in place and then writes it
 * back through the DataContext, and CreateBatches hands this single method to the caller as a
 * BatchDelegate.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Add default value to APP_TemplateQuery.
    /// </summary>
    [Feature("15B8200E-880F-415E-AF42-35094F3E0B27", "Add default value to APP_TemplateQuery.", true)]
    public class AddDefaultValueForTemplateQuery
    {
        /// <summary>
        /// Add default value for APP_TemplateQuery.
        /// </summary>
        /// <param name="parameters"></param>
        [Batch("E9DB3EC8-102C-4885-8BD9-52EA5842EB5D", BatchMode.ExecuteAlways, true)]
        public static void AddDefaultValue(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext context = parameters.DataContext;

            // If the entity is absent nothing is touched and the model is not saved. If it is
            // present, the model is saved even when neither property exists.
            if (model.Entities.Contains("APP_TemplateQuery"))
            {
                var entity = model.Entities["APP_TemplateQuery"];
                if (entity.Properties.Contains("APP_Query"))
                {
                    var prop = entity.Properties["APP_Query"];
                    // An existing default is kept and only a null or empty one is filled, so a
                    // later run leaves the first value in place. The stored default is wrapped in
                    // single quotes, its inner quotes appear as \' and its CRLF line breaks are
                    // kept. It queries the current user's timesheet entries that begin within the
                    // last 15 days, ordered by project display value.
                    if (String.IsNullOrEmpty(prop.DefaultValueExpression))
                        prop.DefaultValueExpression = "'From T In APP_Timesheet.Include(\\'Task.Project.Customer\\').Include(\\'Project.Customer\\')\r\n" +
                            "Where T.APP_UserDetail.APP_UserDetailUuid = Environment.CurrentUser.UserDetailUuid And T.APP_BeginTime >= :AddDays(:Today(), -15)\r\n" +
                            "Order By :DisplayValue(T.APP_Project)\r\n" +
                            "Select New With\r\n" +
                            "{\r\n" +
                            " T.APP_Project,\r\n" +
                            " T.APP_Location,\r\n" +
                            " .NumberOfItems = Count(),\r\n" +
                            " .ResultTitle = :DisplayValue(T.APP_Project),\r\n" +
                            " .ResultSortOrder = :DisplayValue(T.APP_Project)\r\n" +
                            "}'";
                }
                if (entity.Properties.Contains("APP_TemplateQueryInvariantFriendlyName"))
                {
                    entity.Properties["APP_TemplateQueryInvariantFriendlyName"].IsDefaultDisplayProperty = true;
                }
                context.SaveModel(model);
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            // The method group converts to BatchDelegate, so AddDefaultValue must keep a signature
            // that matches that delegate.
            return new BatchDelegate[] { AddDefaultValue };
        }

    }
}
