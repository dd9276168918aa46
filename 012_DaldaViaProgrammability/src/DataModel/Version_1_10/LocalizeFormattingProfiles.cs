/*
 * Rewrites the stored names of three standard formatting profiles, and the captions and colors of
 * two formatting colors, into :Translate expressions. Each lookup accepts either of two stored
 * names, and a record is changed only when SelectSingle finds one. The color lookups run last
 * because they match only colors whose profile name already starts with =:Translate, which the
 * profile steps above have just saved.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Localize formatting profiles
    /// Replace the names of the standard profiles and their colors with translation expressions
    /// </summary>
    [Feature("D903B441-5618-463D-AFCA-E6EF142A1D09", "Localize formatting profiles", true)]
    public class LocalizeFormattingProfiles
    {
        /// <summary>
        /// Localize formatting profiles.
        /// </summary>
        /// <param name="parameters">Feature parameters.</param>
        [Batch("D8946D0A-119A-48E1-B49C-D28889AC9C9C", BatchMode.ExecuteAlways, true)]
        public static void LocalizeProfiles(BatchParameters parameters)
        {
            var profile = parameters.DataContext.SelectSingle(@"From F In APP_FormattingProfile Where F.APP_Name = 'Standard' Select F");
            if (profile != null)
            {
                // Once renamed, the profile no longer matches 'Standard', so a second run finds
                // nothing and changes nothing. The same holds for each later step, since the
                // captions are replaced as well.
                profile.SetMember("APP_Name", "=:Translate('FormattingProfile.Standard')");
                parameters.DataContext.SaveObject(profile);
            }

            profile = parameters.DataContext.SelectSingle(@"From F In APP_FormattingProfile Where F.APP_Name = 'Customer' Or F.APP_Name = 'Nach Kunden' Select F");
            if (profile != null)
            {
                profile.SetMember("APP_Name", "=:Translate('FormattingProfile.Customer')");
                parameters.DataContext.SaveObject(profile);
            }

            profile = parameters.DataContext.SelectSingle(@"From F In APP_FormattingProfile Where F.APP_Name = 'Billable' Or F.APP_Name = 'Verrechenbarkeit' Select F");
            if (profile != null)
            {
                profile.SetMember("APP_Name", "=:Translate('FormattingProfile.Billable')");
                // The background expression returns the same two translation keys that the color
                // captions below receive, so its results line up with those captions.
                profile.SetMember("APP_BackgroundExpression", ":Iif(Current.Billable=True, :Translate('FormattingProfile.Billable.Billable'), :Translate('FormattingProfile.Billable.NotBillable'))");
                parameters.DataContext.SaveObject(profile);
            }

            // The Like '=:Translate%' filter limits the match to colors whose profile has already
            // been renamed, so a color under a profile that kept its old name is left alone.
            var color = parameters.DataContext.SelectSingle(@"From F In APP_FormattingProfileColor Where (F.APP_Caption = 'Billable' Or F.APP_Caption = 'Verrechenbar') And F.APP_FormattingProfile.APP_Name Like '=:Translate%' Select F");
            if (color != null)
            {
                color.SetMember("APP_Caption", "=:Translate('FormattingProfile.Billable.Billable')");
                color.SetMember("APP_Color", "#FF50A5DC");
                parameters.DataContext.SaveObject(color);
            }

            color = parameters.DataContext.SelectSingle(@"From F In APP_FormattingProfileColor Where (F.APP_Caption = 'Not Billable' Or F.APP_Caption = 'Nicht Verrechenbar') And F.APP_FormattingProfile.APP_Name Like '=:Translate%' Select F");
            if (color != null)
            {
                color.SetMember("APP_Caption", "=:Translate('FormattingProfile.Billable.NotBillable')");
                color.SetMember("APP_Color", "#FFFF9000");
                parameters.DataContext.SaveObject(color);
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { LocalizeProfiles };
        }

    }
}
