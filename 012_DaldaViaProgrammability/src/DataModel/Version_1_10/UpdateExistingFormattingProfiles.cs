/*
 * Upgrade step for formatting profiles that works on two levels. It first edits the
 * APP_FormattingProfile definition in the model: the text of one validation rule and the default
 * values of the key figure expression and format pattern. It then loads every stored profile,
 * fills those two members where they are empty, and saves each object. Nothing happens when the
 * model has no such entity.
 */
using System;
using System.ComponentModel.Composition;

using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Install;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("6BE18029-463D-4771-8C10-5024E5383148",
             "Update existing formatting profiles.",
              true)]
    public class UpdateExistingFormattingProfiles
    {

        [Batch("73312170-8995-49CD-9B0B-D6B110E43543",
               BatchMode.Upgrade,
               true)]
        public static void UpdateProfiles(BatchParameters parameters)
        {
            Model model = parameters.Model;
            var dataContext = parameters.DataContext;

            if (model.Entities.Contains("APP_FormattingProfile"))
            {

                var formattingProfileEntity = model.Entities["APP_FormattingProfile"];

                #region Model

                // The new condition holds when the planned-hours flag is not True or the key
                // figure expression is not empty. The rule therefore fails only for a profile that
                // sets the flag without a key figure, and the message states the same requirement.
                if (formattingProfileEntity.ValidationRules.Contains("UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"))
                {
                    var validationRule = formattingProfileEntity.ValidationRules["UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid"];

                    validationRule.Condition = "Current.UsePlannedHoursOfWorkAsBaseForKeyFigure <> True Or :IsNullOrEmpty(Current.KeyFigureExpression) = False";
                    validationRule.Message = "You can only use the planned hours of work as base for the key figure, if you have entered a key figure.";
                }

                if (formattingProfileEntity.Properties.Contains("APP_KeyFigureExpression"))
                {
                    var keyFigureExpressionProperty = formattingProfileEntity.Properties["APP_KeyFigureExpression"];
                    // The outer single quotes make each default a string literal, so a new profile
                    // gets the plain text inside them as its value.
                    keyFigureExpressionProperty.DefaultValueExpression = "'Current.APP_DurationInHours'";
                }

                if (formattingProfileEntity.Properties.Contains("APP_KeyFigureFormatPattern"))
                {
                    var keyFigureFormatPatternProperty = formattingProfileEntity.Properties["APP_KeyFigureFormatPattern"];
                    keyFigureFormatPatternProperty.DefaultValueExpression = "'#,##0.00 h'";
                }


                #endregion

                #region Entity

                var query = @"From F In APP_FormattingProfile Select F";

                var formattingProfileEntityObjects = dataContext.Select(query);

                // A member that is null, empty or not a string (the as cast gives null) counts as
                // empty and is overwritten, while set values stay. For example, a profile with no
                // expression and pattern "0.0" gets expression Current.APP_DurationInHours and
                // keeps "0.0".
                foreach (EntityObject formattingProfileEntityObject in formattingProfileEntityObjects)
                {
                    if (string.IsNullOrEmpty(formattingProfileEntityObject.GetMember("APP_KeyFigureExpression") as string))
                    {
                        formattingProfileEntityObject.SetMember("APP_KeyFigureExpression", "Current.APP_DurationInHours");
                    }

                    if (string.IsNullOrEmpty(formattingProfileEntityObject.GetMember("APP_KeyFigureFormatPattern") as string))
                    {
                        formattingProfileEntityObject.SetMember("APP_KeyFigureFormatPattern", "#,##0.00 h");
                    }

                    // Every profile is saved, whether or not either member was filled.
                    dataContext.SaveObject(formattingProfileEntityObject);
                }

                #endregion

            }
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { UpdateProfiles };
        }
    }
}
