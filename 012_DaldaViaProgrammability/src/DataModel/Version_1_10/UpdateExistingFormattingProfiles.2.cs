/*
 * Changes the key-figure validation rule on APP_FormattingProfile, gives the key figure expression
 * and format pattern model defaults, and fills both values in every stored profile that lacks
 * them. Each model edit is guarded by its own existence check. The data pass runs whenever the
 * entity is in the model.
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Update existing formatting profiles.
    /// </summary>
    [Feature("6BE18029-463D-4771-8C10-5024E5383148", "Update existing formatting profiles.", true)]
    public class UpdateExistingFormattingProfiles
    {

        /// <summary>
        /// Update existing formatting profiles.
        /// </summary>
        /// <param name="parameters"></param>
        [Batch("73312170-8995-49CD-9B0B-D6B110E43543", BatchMode.ExecuteAlways, true)]
        public static void UpdateProfiles(BatchParameters parameters)
        {
            Model model = parameters.Model;
            DataContext context = parameters.DataContext;

            if (model.Entities.Contains("APP_FormattingProfile"))
            {
                var entity = model.Entities["APP_FormattingProfile"];
                if (entity.ValidationRules.Contains("UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"))
                {
                    var rule = entity.ValidationRules["UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"];
                    // The condition is False only when the flag is True and the key figure
                    // expression is empty. For example, a True flag with the expression
                    // 'Current.APP_DurationInHours' gives False Or True, which is True.
                    rule.Condition = @"Current.UsePlannedHoursOfWorkAsBaseForKeyFigure <> True Or :IsNullOrEmpty(Current.KeyFigureExpression) = False";
                    rule.Message = "You can only use the planned hours of work as base for the key figure, if you have entered a key figure.";
                }

                if (entity.Properties.Contains("APP_KeyFigureExpression"))
                {
                    // Model defaults are written as quoted text, while the per-profile values set
                    // below are stored without the quotes.
                    entity.Properties["APP_KeyFigureExpression"].DefaultValueExpression = "'Current.APP_DurationInHours'";
                }
                if (entity.Properties.Contains("APP_KeyFigureFormatPattern"))
                {
                    // The check and the indexer both use APP_KeyFigureFormatPattern.
                    entity.Properties["APP_KeyFigureFormatPattern"].DefaultValueExpression = "'#,##0.00 h'";
                }

                foreach (var profile in context.Select(@"From F In APP_FormattingProfile Select F"))
                {
                    // A null, empty or non-string value makes the as cast give null or empty, so
                    // it is replaced; a filled value is kept.
                    if (String.IsNullOrEmpty(profile.GetMember("APP_KeyFigureExpression") as String))
                        profile.SetMember("APP_KeyFigureExpression", "Current.APP_DurationInHours");
                    if (String.IsNullOrEmpty(profile.GetMember("APP_KeyFigureFormatPattern") as String))
                        profile.SetMember("APP_KeyFigureFormatPattern", "#,##0.00 h");
                    // Each profile is saved, even one that needed no change.
                    context.SaveObject(profile);
                }
            }
        }

        /// <summary>
        /// Create batches.
        /// </summary>
        /// <returns></returns>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateProfiles };
        }

    }
}
