/*
 * Requires the culture info of a user to be a specific culture (a language with a region, such as
 * de-AT), so that dates and numbers have one format. Adds the rule APP_OnlySpecificLanguage to
 * APP_UserDetail and refreshes the entity localizations that carry its message.
 */
namespace DaldaVia.UI.Common.DataModel
{
    using System;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.UI.Common.DataModel.Localization;
    using DaldaVia.UI.Common.Version;

    [Feature("5D2E7A14-0C6B-4B8F-9E31-6A2F0B7C4D19", "CultureInfoSpecificRequired")]
    public class CultureInfoSpecificRequired
    {
        [Batch("8B6C1F02-3E4D-4A5B-9C7E-1F2A3B4C5D60", BatchMode.Install)]
        public static void AddOnlySpecificLanguageRule(BatchParameters parameters)
        {
            var userDetail = parameters.Model.Entities["APP_UserDetail"];
            if (!userDetail.ValidationRules.Contains("APP_OnlySpecificLanguage"))
            {
                userDetail.ValidationRules.Add(new ValidationRule
                {
                    ElementGuid = new Guid("2F8A4C61-7B3D-4E9A-8C15-0D6E2B9F7A43"),
                    Name = "APP_OnlySpecificLanguage",
                    InvariantFriendlyName = "Only Specific Language",
                    Condition = "Current.CultureInfo = Null Or Current.CultureInfo.IsSpecific = True",
                    Message = "The selected culture info is not allowed. Only specific languages are valid.",
                    Ownership = Ownership.ApplicationSpecific
                });
            }

            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Entities.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { AddOnlySpecificLanguageRule };
        }
    }
}
