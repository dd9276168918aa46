/*
 * Extends APP_FormattingProfile so a profile can carry a key figure: a text expression, an
 * optional format pattern, and two flags for showing the figure in percent and basing it on
 * planned hours of work. It also adds read and write permissions tied to the profile's user
 * detail. Three validation rules make the pattern and both flags depend on an entered expression,
 * and default list and form views are added. Everything happens inside the one batch method
 * returned by CreateBatches, and only when the model already contains APP_FormattingProfile.
 */
using System;
using DaldaVia.Data;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xaml;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Security;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("71C065D8-83DB-4BC5-BEF3-AAB4F6DC5133", "Add properties to formatting profiles.", true)]
    public class AddPropertiesToFormattingProfile
    {
        /// <summary>
        /// Changes the model from the parameters in place. Properties come first, then permissions,
        /// validation rules and views, and the rules refer by name to the properties added here.
        /// Each element is guarded by a Contains check on its collection.
        /// </summary>
        [Batch("C95F5848-2348-4272-9BF8-BE571BD25604", BatchMode.ProcessModel, true)]
        public static void AddProperties(BatchParameters parameters)
        {
            Model model = parameters.Model;
            IDataContext context = parameters.DataContext;

             #region APP_FormattingProfile
            if (model.Entities.Contains("APP_FormattingProfile"))
            {
                var entity = model.Entities["APP_FormattingProfile"];
                #region APP_KeyFigureExpression
                if (entity.Properties.Contains("APP_KeyFigureExpression") == false)
                {
                    DaldaVia.Data.DataModel.TextProperty propertyKeyFigureExpression = new TextProperty();

                    propertyKeyFigureExpression.Name = "KeyFigureExpression";
                    propertyKeyFigureExpression.InvariantFriendlyName = "KeyFigureExpression";
                    propertyKeyFigureExpression.IsNullable = true;
                    // The expression gets a much larger storage limit (4000) than the format
                    // pattern below (100).
                    propertyKeyFigureExpression.MaxStorageSize = 4000;
                    propertyKeyFigureExpression.Ownership = Ownership.ApplicationSpecific;
                    propertyKeyFigureExpression.ElementGuid = new Guid("86DEFF21-C574-432E-82A7-D5CF8A3D9380");
                    
                    entity.Properties.Add(propertyKeyFigureExpression);
                    
                }
                #endregion
                #region KeyFigureFormatPattern
                if (entity.Properties.Contains("KeyFigureFormatPattern") == false)
                {
                    DaldaVia.Data.DataModel.TextProperty propertyKeyFigureFormatPattern = new TextProperty();
                    
                    propertyKeyFigureFormatPattern.Name = "KeyFigureFormatPattern";
                    propertyKeyFigureFormatPattern.InvariantFriendlyName = "KeyFigureFormatPattern";
                    propertyKeyFigureFormatPattern.IsNullable = true;
                    propertyKeyFigureFormatPattern.MaxStorageSize = 100;
                    propertyKeyFigureFormatPattern.Ownership = Ownership.ApplicationSpecific;
                    propertyKeyFigureFormatPattern.ElementGuid = new Guid("7F1539AA-6244-4F20-A31B-48C5FB96CDD2");
                    
                    entity.Properties.Add(propertyKeyFigureFormatPattern);
                }
                #endregion
                #region ShowKeyFigureInPercent
                // With the default of False, a new profile satisfies the percent rule below until
                // the flag is set to True.
                if (entity.Properties.Contains("ShowKeyFigureInPercent") == false)
                {
                    DaldaVia.Data.DataModel.BooleanProperty propertyShowKeyFigureInPercent = new DaldaVia.Data.DataModel.BooleanProperty();

                    propertyShowKeyFigureInPercent.Name = "ShowKeyFigureInPercent";
                    propertyShowKeyFigureInPercent.InvariantFriendlyName = "ShowKeyFigureInPercent";
                    propertyShowKeyFigureInPercent.IsNullable = true;
                    propertyShowKeyFigureInPercent.DefaultValueExpression = "False";
                    propertyShowKeyFigureInPercent.Ownership = Ownership.ApplicationSpecific;
                    propertyShowKeyFigureInPercent.ElementGuid = new Guid("693A7D8D-3596-45FE-80B5-5D65BA2A780F");
                    
                    entity.Properties.Add(propertyShowKeyFigureInPercent);
                }
                #endregion
                #region UsePlannedHoursOfWorkAsBaseForKeyFigure
                // This flag depends on the percent flag: the third validation rule requires
                // ShowKeyFigureInPercent to be True whenever this one is True.
                if (entity.Properties.Contains("UsePlannedHoursOfWorkAsBaseForKeyFigure") == false)
                {
                    DaldaVia.Data.DataModel.BooleanProperty propertyUsePlannedHoursOfWorkAsBaseForKeyFigure = new DaldaVia.Data.DataModel.BooleanProperty();

                    propertyUsePlannedHoursOfWorkAsBaseForKeyFigure.Name = "UsePlannedHoursOfWorkAsBaseForKeyFigure";
                    propertyUsePlannedHoursOfWorkAsBaseForKeyFigure.InvariantFriendlyName = "UsePlannedHoursOfWorkAsBaseForKeyFigure";
                    propertyUsePlannedHoursOfWorkAsBaseForKeyFigure.IsNullable = true;
                    propertyUsePlannedHoursOfWorkAsBaseForKeyFigure.DefaultValueExpression = "False";
                    propertyUsePlannedHoursOfWorkAsBaseForKeyFigure.Ownership = Ownership.ApplicationSpecific;
                    propertyUsePlannedHoursOfWorkAsBaseForKeyFigure.ElementGuid = new Guid("5FADBD44-8D97-420C-92E6-7799F3B1A5E1");

                    BooleanProperty propertyUsePlannedHoursOfWork = propertyUsePlannedHoursOfWorkAsBaseForKeyFigure;
                    entity.Properties.Add(propertyUsePlannedHoursOfWork);
                }
                #endregion
                #region Permissions
                #region ReadFormattingProfile
                if (entity.Permissions.Contains("ReadFormattingProfile") == false)
                {
                    Permission permissionReadFormattingProfile = new Permission();

                    permissionReadFormattingProfile.Name = "ReadFormattingProfile";
                    permissionReadFormattingProfile.InvariantFriendlyName = "ReadFormattingProfile";
                    permissionReadFormattingProfile.AccessType = PermissionType.Read;
                    permissionReadFormattingProfile.Message = "ReadFormattingProfile";
                    // A profile passes when it is linked to no user detail, or when its user
                    // detail's uuid equals the current user's. Example: a profile linked to user
                    // detail A fails the condition for every user whose detail is not A.
                    permissionReadFormattingProfile.Condition = "Current.APP_UserDetail = Null Or Current.APP_UserDetail.APP_UserDetailUuid = Environment.CurrentUser.APP_UserDetailUuid";
                    permissionReadFormattingProfile.Ownership = Ownership.ApplicationSpecific;
                    permissionReadFormattingProfile.ElementGuid = new Guid("75C53638-3373-4060-91E8-0406986A94AE");

                    entity.Permissions.Add(permissionReadFormattingProfile);

                }
                #endregion
                #region WriteFormattingProfile
                if (entity.Permissions.Contains("WriteFormattingProfile") == false)
                {
                    // Uses the same condition as the read permission, so reading and writing a
                    // profile are granted to the same users.
                    Permission permissionReadFormattingProfile = new Permission();

                    permissionReadFormattingProfile.Name = "WriteFormattingProfile";
                    permissionReadFormattingProfile.InvariantFriendlyName = "WriteFormattingProfile";
                    permissionReadFormattingProfile.AccessType = PermissionType.Write;
                    permissionReadFormattingProfile.Message = "WriteFormattingProfile";
                    permissionReadFormattingProfile.Condition = "Current.APP_UserDetail = Null Or Current.APP_UserDetail.APP_UserDetailUuid = Environment.CurrentUser.APP_UserDetailUuid";
                    permissionReadFormattingProfile.Ownership = Ownership.ApplicationSpecific;
                    permissionReadFormattingProfile.ElementGuid = new Guid("4BE2932B-9C7C-4395-8393-110154BDF369");

                    entity.Permissions.Add(permissionReadFormattingProfile);

                }
                #endregion

                #endregion
                #region Validation rules
                // These three rules chain together: planned hours requires percent, and percent
                // and the format pattern both require a key figure expression.
                if (entity.ValidationRules.Contains("ShowKeyFigureInPercentNotValid") == false)
                {
                        DaldaVia.Data.DataModel.ValidationRule validationRule = new ValidationRule();
                        validationRule.Name = "ShowKeyFigureInPercentNotValid";
                        validationRule.InvariantFriendlyName = "ShowKeyFigureInPercentNotValid";
                        // Example: ShowKeyFigureInPercent True with an empty KeyFigureExpression
                        // makes both sides false, so the rule fails. If the flag is False, or the
                        // expression is non-empty, the rule holds.
                        validationRule.Condition = "Current.ShowKeyFigureInPercent <> True Or :IsNullOrEmpty(Current.KeyFigureExpression) = False";
                        validationRule.Message = "You can only show the key figure in percent, if you have entered a key figure.";
                        validationRule.Ownership = Ownership.ApplicationSpecific;
                        validationRule.ElementGuid = new Guid("AEECC3F4-EA06-4EEA-B37B-19701E8FDBF5");
                        entity.ValidationRules.Add(validationRule);

                }
                if (entity.ValidationRules.Contains("KeyFigureFormatPatternNotValid") == false)
                {
                    ValidationRule validationRule = new ValidationRule();
                    validationRule.Name = "KeyFigureFormatPatternNotValid";
                    validationRule.InvariantFriendlyName = "KeyFigureFormatPatternNotValid";
                    // Example: a pattern with an empty expression fails. An empty pattern passes
                    // whatever the expression is.
                    validationRule.Condition = ":IsNullOrEmpty(Current.KeyFigureFormatPattern) = True Or :IsNullOrEmpty(Current.KeyFigureExpression) = False";
                    validationRule.Message = "You can only enter a format pattern for the key figure, if you have entered a key figure.";
                    validationRule.Ownership = Ownership.ApplicationSpecific;
                    validationRule.ElementGuid = new Guid("445A4FB4-AD65-4626-A43B-03A5CD0CE7A2"); 
                    entity.ValidationRules.Add(validationRule);
                }
                if (entity.ValidationRules.Contains("UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid") == false)
                {
                    ValidationRule validationRule = new ValidationRule();
                    validationRule.Name = "UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid";
                    validationRule.InvariantFriendlyName = "UsePlannedHoursOfWorkAsBaseForKeyFigureNotValid";
                    // Example: UsePlannedHoursOfWorkAsBaseForKeyFigure True with an expression set
                    // but ShowKeyFigureInPercent False makes the bracket false, so the rule fails.
                    // It passes once all three are set.
                    validationRule.Condition = "Current.UsePlannedHoursOfWorkAsBaseForKeyFigure <> True Or (:IsNullOrEmpty(Current.KeyFigureExpression) = False And Current.ShowKeyFigureInPercent = True)";
                    validationRule.Message = "You can only use the planned hours of work as base for the key figure, if you have entered a key figure and show it in percent.";
                    validationRule.Ownership = Ownership.ApplicationSpecific;
                    validationRule.ElementGuid = new Guid("5301444C-1B95-421A-957C-1F31A535B29E");
                    entity.ValidationRules.Add(validationRule);
                }
                #endregion

                #region Default views
                // Views are checked on the model-wide EntityViews collection, not on the entity.
                // Their configuration markup comes from EntityViewDefinitions under the same name
                // as the view.
                if (model.EntityViews.Contains("APP_DefaultFormattingProfileList") == false)
                {
                    DaldaVia.Data.DataModel.EntityView viewList = new DaldaVia.Data.DataModel.EntityView();
                    viewList.Name = "APP_DefaultFormattingProfileList";
                    viewList.TypeName = "DaldaVia.Data.DataModel.View.List";
                    // This looks the entity up again by name and finds the same entity held in the
                    // local variable. The outer Contains check guarantees it exists.
                    viewList.TargetEntity = model.Entities["APP_FormattingProfile"];
                    viewList.ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultFormattingProfileList");

                    EntityView view = viewList;
                    model.EntityViews.Add(view);
                }
                if (model.EntityViews.Contains("APP_FormattingProfileForm") == false)
                {
                    DaldaVia.Data.DataModel.EntityView viewForm = new DaldaVia.Data.DataModel.EntityView();
                    viewForm.Name = "APP_FormattingProfileForm";
                    viewForm.TypeName = "DaldaVia.Data.DataModel.View.Form";
                    viewForm.TargetEntity = model.Entities["APP_FormattingProfile"];
                    viewForm.ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_FormattingProfileForm");

                    EntityView view = viewForm;
                    model.EntityViews.Add(view);
                }

                // The default view names are only filled in when no default list is set, and list
                // and form are assigned together. If a default list already exists, the default
                // form is left unchanged too.
                if (string.IsNullOrEmpty(entity.DefaultListName))
                {
                    entity.DefaultListName = "APP_DefaultFormattingProfileList";
                    entity.DefaultFormName = "APP_FormattingProfileForm";
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Returns the batch method as a one-element delegate array.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { AddProperties };
        }
    }
}
