/*
 * Batch steps that adjust the data model and stored data around the APP_CultureInfo entity. They
 * add or remove a write permission named APP_WriteCultureInfo together with its English and German
 * texts, add a user culture to the model, and bring stored culture records in line with a fixed
 * reference list of culture names. Each step is a static method that reads the model, data context
 * and data model language from BatchParameters, and CreateBatches hands all five out as delegates.
 * PerMemberCultureInfoPermission calls ChangePermissionOnAppCultureInfo before its own work, and
 * UpdateCultureInfoAndData takes its reference list from GetRelevantCultureInfo and writes record
 * changes through UpdateCultureInfo. Model edits are handed to the data context only where a step
 * calls SaveModel, and localization edits only through SaveDirtyApplicationLocalizations.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;
using Culture = DaldaVia.Data.DataModel.Culture;

namespace DaldaVia.UI.Common.DataModel
{
  /// <summary>
  /// Contains methods to adopt the data model for internationalization.
  /// </summary>
  [Feature("79716C5F-268A-4CA6-8EB1-B210BD20507F", "Data Model Internationalization", isInternal: true)]
  public class DataModelI18N
  {
    /// <summary>
    /// Changes the permission of APP_CultureInfo so that it's readonly.
    /// </summary>
    /// <param name="parameters"></param>
    [Batch("508057FC-0559-4B85-BA2B-69310228E376")]
    public static void ChangePermissionOnAppCultureInfo(BatchParameters parameters)
    {
      var model = parameters.Model;
      var dataContext = parameters.DataContext;
      // The entity is read by the name 'APP_CultureInfo' and changed in place; only the SaveModel
      // call at the end hands the edited model to the data context.
      var appCultureInfoEntity = model.Entities["APP_CultureInfo"];

      // The removal is guarded, so on a model that no longer carries the entity-level permission
      // the whole block is skipped, including the localization edits, while the model is still
      // saved afterwards.
      if (appCultureInfoEntity.Permissions.Contains("APP_WriteCultureInfo"))
      {
        appCultureInfoEntity.Permissions.Remove("APP_WriteCultureInfo");

        // The permission's texts live in the application localizations, which are loaded through
        // the data context and edited separately from the model.
        var appLocalizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
        // The cast to PermissionedElementLocalizer is what gives access to the per-permission
        // texts; a stored localizer of another type makes this cast throw InvalidCastException.
        var appCultureInfoLocalizer = (PermissionedElementLocalizer)appLocalizations.Entities["APP_CultureInfo"];
        // Both the error message and the friendly name of the permission lose their 'en' and 'de'
        // entries, the same two languages whose helpers, Entities_en and Entities_de, are called
        // in CultureInfoListAndInsertDeletePermission.
        appCultureInfoLocalizer.Permissions["APP_WriteCultureInfo"].ErrorMessage.RemoveCulture("en");
        appCultureInfoLocalizer.Permissions["APP_WriteCultureInfo"].ErrorMessage.RemoveCulture("de");
        appCultureInfoLocalizer.Permissions["APP_WriteCultureInfo"].FriendlyName.RemoveCulture("en");
        appCultureInfoLocalizer.Permissions["APP_WriteCultureInfo"].FriendlyName.RemoveCulture("de");
        // The localizations are saved inside the guarded block, before the model save below, so
        // they are written only when a permission was actually removed.
        DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, appLocalizations);
      }
      // Runs whether or not anything was removed, so PerMemberCultureInfoPermission, which calls
      // this method first, always gets one model save before adding its own permissions.
      dataContext.SaveModel(model);
    }

    /// <summary>
    /// Puts permissions on APP_CultureInfo.
    /// </summary>
    /// <param name="parameters"></param>
    [Batch("F2A9DAD0-F375-4F4D-80B5-A3E7A8463645")]
    public static void PerMemberCultureInfoPermission(BatchParameters parameters)
    {
      var model = parameters.Model;
      var dataContext = parameters.DataContext;
      // The entity is fetched before the call below; ChangePermissionOnAppCultureInfo receives the
      // same parameters and reads its model from them.
      var appCultureInfoEntity = model.Entities["APP_CultureInfo"];

      // The entity-level APP_WriteCultureInfo permission and its English and German texts are
      // removed first, and that method saves the model once; the per-property permissions added
      // below reuse the same permission name.
      ChangePermissionOnAppCultureInfo(parameters);

      const string msg = "Cultures must not be changed.";
      // The message and condition are shared by all property permissions created in the loop; the
      // condition is only stored on each permission as a string, and this class never evaluates
      // it.
      const string condition = ":GetIsInSystemMode()";
      // The property keys carry the 'APP_' prefix; a key the entity does not contain is skipped by
      // the check in the loop rather than created.
      var appCultureInfoProperties = new[]
      {
        "APP_CultureInfoEnglishName",
        "APP_CultureInfoName",
        "APP_IsRelevant",
        "APP_IsSpecific",
        "APP_PredefinedDataModelLocalization"
      };

      foreach (var appCultureInfoProperty in appCultureInfoProperties)
      {
        // The permission name is also what the duplicate check tests for, so a property that
        // already has a permission of this name is left unchanged.
        const string permissionAccess = "APP_WriteCultureInfo";

        // Two guards keep the batch repeatable: a missing property is skipped, and a property
        // already holding an APP_WriteCultureInfo permission is left alone, so a second run adds
        // nothing. Example: if only APP_IsRelevant already has it and all five properties exist,
        // the other four each get one new permission.
        if (appCultureInfoEntity.Properties.Contains(appCultureInfoProperty)
            && !appCultureInfoEntity.Properties[appCultureInfoProperty].Permissions.Contains(permissionAccess))
        {
          // Each property gets its own new Permission object with system ownership. AccessType
          // combines Read, Insert, Update and Delete with bitwise OR, so this one permission
          // covers all four kinds of access, unlike the entity-level one in
          // CultureInfoListAndInsertDeletePermission, which combines only Insert and Delete.
          var permission = new Permission
          {
            Ownership = Ownership.System,
            Name = permissionAccess,
            InvariantFriendlyName = permissionAccess,
            Message = msg,
            Condition = condition,
            AccessType = PermissionType.Read | PermissionType.Insert | PermissionType.Update | PermissionType.Delete
          };
          appCultureInfoEntity.Properties[appCultureInfoProperty].Permissions.Add(permission);
        }
      }
      // Second model save of this batch, now carrying the property permissions; the first one
      // happened inside ChangePermissionOnAppCultureInfo.
      dataContext.SaveModel(model);
    }

    /// <summary>
    /// Sets DefaultListName property for APP_CultureInfo and creates permission for insert and delete operations.
    /// </summary>
    /// <param name="parameters"></param>
    [Batch("E3F6F60B-D69E-4B96-AE4B-2D74229F01E2")]
    public static void CultureInfoListAndInsertDeletePermission(BatchParameters parameters)
    {
      var model = parameters.Model;
      var dataContext = parameters.DataContext;
      var appCultureInfoEntity = model.Entities["APP_CultureInfo"];

      // Entity views missing from the model are created before DefaultListName is set, so the list
      // named 'APP_DefaultCultureInfoList' can be among the views when the entity starts referring
      // to it.
      EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
      appCultureInfoEntity.DefaultListName = "APP_DefaultCultureInfoList";

      // The entity-level permission covers only Insert and Delete. It is added without first
      // checking whether the entity already holds a permission of this name, unlike the
      // per-property loop in PerMemberCultureInfoPermission.
      var permission = new Permission
      {
        Ownership = Ownership.System,
        Name = "APP_WriteCultureInfo",
        InvariantFriendlyName = "APP_WriteCultureInfo",
        Message = "Cultures must not be changed.",
        Condition = ":GetIsInSystemMode()",
        AccessType = PermissionType.Insert | PermissionType.Delete
      };
      appCultureInfoEntity.Permissions.Add(permission);

      // German and English texts for the entity's localizer are set by the Entities_de and
      // Entities_en helpers and then saved through the data context. This method has no SaveModel
      // call of its own; only the localizations are saved here.
      var appLocalizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
      Entities_de.SetCultureInfoLocalization(appLocalizations.Entities["APP_CultureInfo"]);
      Entities_en.SetCultureInfoLocalization(appLocalizations.Entities["APP_CultureInfo"]);
      DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, appLocalizations);
    }

    /// <summary>
    /// Adds a culture (de-DE or en-US) to the model.
    /// </summary>
    /// <param name="parameters"></param>
    [Batch("2AEA1CF6-6ACC-4404-A90A-AF5454E299B9")]
    public static void AddCulture(BatchParameters parameters)
    {
      var model = parameters.Model;

      var language = parameters.DataModelLanguage;
      // ToLower uses the current culture, so 'DE' and 'de' both pick the German branch; a null
      // language throws NullReferenceException here. Any other value, for example 'fr', reaches
      // the exception at the end.
      if (language.ToLower() == "de")
      {
        // The presence check counts cultures named 'USR_de', while the culture created below gets
        // Name 'de' with Ownership.User. When no match is found, the culture is added and made the
        // default culture of the in-memory model; when one exists, the current default is left
        // unchanged. AddCulture itself calls no SaveModel.
        if (model.Cultures.Count(c => c.Name == "USR_de") == 0)
        {
          var cultureDe = new DaldaVia.Data.DataModel.Culture { Name = "de", InvariantFriendlyName = "German", Ownership = Ownership.User };
          model.Cultures.Add(cultureDe);
          model.SetDefaultCulture(cultureDe);
        }
      }
      else if (language.ToLower() == "en")
      {
        // The English branch mirrors the German one, checking for 'USR_en' and creating a
        // user-owned culture named 'en' with friendly name 'English'.
        if (model.Cultures.Count(c => c.Name == "USR_en") == 0)
        {
          var cultureEn = new DaldaVia.Data.DataModel.Culture { Name = "en", InvariantFriendlyName = "English", Ownership = Ownership.User };
          model.Cultures.Add(cultureEn);
          model.SetDefaultCulture(cultureEn);
        }
      }
      else
      {
        // Unsupported languages stop the batch before any model change; the message embeds the
        // language as given, before lowering.
        throw new System.InvalidOperationException(string.Format("Culture '{0}' is not supported", language));
      }
    }

    /// <summary>
    /// Update the cultureInfo property and the existing data.
    /// </summary>
    /// <param name="parameters"></param>
    [Batch("4077050A-898F-4416-B368-5DD9B99162AD")]
    public static void UpdateCultureInfoAndData(BatchParameters parameters)
    {
      var model = parameters.Model;
      var dataContext = parameters.DataContext;
      var appCultureInfoEntity = model.Entities["APP_CultureInfo"];

      #region add additional properties to the model
      // The presence of 'APP_IsSpecific' alone decides whether both Boolean properties are added;
      // if that key exists, IsRelevant is not added here even when it is missing. The new
      // properties get the names 'IsSpecific' and 'IsRelevant' with system ownership, while this
      // check and PerMemberCultureInfoPermission look them up under the 'APP_' keys.
      if (!appCultureInfoEntity.Properties.Contains("APP_IsSpecific"))
      {
        // Both new properties are nullable, have the default value expression 'False' and carry
        // fixed element GUIDs, so every run creates them with the same element identity.
        var isSpecific = new BooleanProperty
        {
          Name = "IsSpecific",
          InvariantFriendlyName = "IsSpecific",
          IsNullable = true,
          DefaultValueExpression = "False",
          Ownership = Ownership.System,
          ElementGuid = new System.Guid("ABFF39AD-FCF7-49FD-9F85-28D20F6217D5")
        };
        appCultureInfoEntity.Properties.Add(isSpecific);

        var isRelevant = new BooleanProperty
        {
          Name = "IsRelevant",
          InvariantFriendlyName = "IsRelevant",
          IsNullable = true,
          DefaultValueExpression = "False",
          Ownership = Ownership.System,
          ElementGuid = new System.Guid("D42CFCB6-9C82-47F4-9A7C-010E396D3047")
        };
        appCultureInfoEntity.Properties.Add(isRelevant);

        // The model is saved only when the properties were just added, and before the record
        // queries below, which then set IsSpecific and IsRelevant on culture records.
        dataContext.SaveModel(model);
      }
      #endregion

      #region ensure all normative relevant cultureInfos are available
      // Loads every APP_CultureInfo record with all members included and indexes it by its
      // APP_CultureInfoName value. ToDictionary throws if two records share a name or a name is
      // null, which stops the batch before any record is created or changed.
      var existingCultureInfos = dataContext.Select("From C In APP_CultureInfo.Include(*) Select C")
        .ToDictionary(ci => (string)ci.GetMember("APP_CultureInfoName"), ci => ci);

      // Both dictionaries use the default string comparer, and Except and Intersect below do too,
      // so name matching is exact and case-sensitive: a stored 'de-de' does not match 'de-DE' and
      // is treated as not relevant.
      var relevantCultureInfos = GetRelevantCultureInfo();
      // The entity is read again from the data context's model instead of reusing the local
      // variable before new records are created from it.
      appCultureInfoEntity = dataContext.Model.Entities["APP_CultureInfo"];
      // Creates each reference culture that has no stored record. Example: with stored names
      // 'en-US' and 'zz-ZZ', the difference holds every reference name except 'en-US', and each
      // becomes a new relevant record, with IsSpecific true for 'de-DE' and false for 'de'.
      foreach (var key in relevantCultureInfos.Keys.Except(existingCultureInfos.Keys))
      {
        var relevantCulture = relevantCultureInfos[key];
        // The new record is a dynamic object whose members are set by name through runtime
        // binding; each record is saved on its own rather than in one batch.
        dynamic cultureInfo = appCultureInfoEntity.CreateEntityObject<dynamic>();
        cultureInfo.CultureInfoName = relevantCulture.Name;
        cultureInfo.CultureInfoEnglishName = relevantCulture.EnglishName;
        cultureInfo.IsSpecific = relevantCulture.IsSpecific;
        cultureInfo.IsRelevant = true;
        dataContext.SaveObject(cultureInfo);
      }
      #endregion

      #region update the relevance of existing cultureInfos
      // Records found in both sets are marked relevant and get IsSpecific from the reference list.
      // UpdateCultureInfo saves only when a value differs, so rerunning the batch writes nothing
      // for records that already match.
      foreach (var key in existingCultureInfos.Keys.Intersect(relevantCultureInfos.Keys))
      {
        var existingCulture = existingCultureInfos[key];
        var relevantCulture = relevantCultureInfos[key];
        UpdateCultureInfo(dataContext, existingCulture, relevantCulture.IsSpecific, true);
      }

      // Stored records missing from the reference list are marked neither specific nor relevant,
      // under the same save-only-on-change rule. Example: the stored 'zz-ZZ' ends with IsSpecific
      // false and IsRelevant false and is kept, not deleted.
      foreach (var key in existingCultureInfos.Keys.Except(relevantCultureInfos.Keys))
      {
        var existingCulture = existingCultureInfos[key];
        UpdateCultureInfo(dataContext, existingCulture, false, false);
      }
      #endregion

      #region update culture info of all users (not ins system mode) without one
      // Only users whose CultureInfo is null are selected, so users that already have a culture
      // keep it; with no such users, the culture lookup is skipped.
      var users = dataContext.Select("From U In UserDetail Where U.CultureInfo = Null Select U");
      if (users.Any())
      {
        // The fallback depends on the data model language: 'de' in any casing gives 'de-DE', every
        // other value gives 'en-US'. Both names are in the reference list, so the creation step
        // above has ensured a record exists for them.
        var defaultCulture = "en-US";
        if (parameters.DataModelLanguage.ToLower() == "de")
        {
          defaultCulture = "de-DE";
        }

        // The culture name is passed as the query parameter @DefaultCulture rather than joined
        // into the query text; the single record found is shared by all users updated below.
        var cultureInfoEntity = dataContext.SelectSingle(
          "From C In CultureInfo Where C.CultureInfoName = @DefaultCulture Select C",
          new[] { new QueryParameter("@DefaultCulture", defaultCulture) });

        foreach (dynamic user in users)
        {
          // Every selected user gets the same culture record and is saved one at a time.
          user.CultureInfo = cultureInfoEntity;
          dataContext.SaveObject(user);
        }
      }
      #endregion
    }

    /// <summary>
    /// Creates the batches of this feature.
    /// </summary>
    /// <returns></returns>
    public static BatchDelegate[] CreateBatches()
    {
      // Returns the five batch methods as delegates in this order; converting the method groups to
      // BatchDelegate requires each of them to match that delegate's signature.
      return new BatchDelegate[]
      {
        ChangePermissionOnAppCultureInfo,
        UpdateCultureInfoAndData,
        AddCulture,
        PerMemberCultureInfoPermission,
        CultureInfoListAndInsertDeletePermission
      };
    }

    /// <summary>
    /// Gets all relevant cultureInfos from https://msdn.microsoft.com/en-us/library/ee825488.aspx .
    /// </summary>
    /// <returns></returns>
    private static Dictionary<string, CultureInfoInternal> GetRelevantCultureInfo()
    {
      // Create an array with the relevant culture within DaldaVia
      var relevantCultures = new[]
      {
        new CultureInfoInternal("af", "Afrikaans", false),
        new CultureInfoInternal("af-ZA", "Afrikaans (South Africa)", true),
        new CultureInfoInternal("am", "Amharic", false),
        new CultureInfoInternal("am-ET", "Amharic (Ethiopia)", true),
        new CultureInfoInternal("ar-AE", "Arabic (U.A.E.)", true),
        new CultureInfoInternal("ar-BH", "Arabic (Bahrain)", true),
        new CultureInfoInternal("ar-DZ", "Arabic (Algeria)", true),
        new CultureInfoInternal("ar-EG", "Arabic (Egypt)", true),
        new CultureInfoInternal("ar-IQ", "Arabic (Iraq)", true),
        new CultureInfoInternal("ar-JO", "Arabic (Jordan)", true),
        new CultureInfoInternal("ar-KW", "Arabic (Kuwait)", true),
        new CultureInfoInternal("ar-LB", "Arabic (Lebanon)", true),
        new CultureInfoInternal("ar-LY", "Arabic (Libya)", true),
        new CultureInfoInternal("ar-MA", "Arabic (Morocco)", true),
        new CultureInfoInternal("arn", "Mapudungun", false),
        new CultureInfoInternal("arn-CL", "Mapudungun (Chile)", true),
        new CultureInfoInternal("ar-OM", "Arabic (Oman)", true),
        new CultureInfoInternal("ar-QA", "Arabic (Qatar)", true),
        new CultureInfoInternal("ar-SY", "Arabic (Syria)", true),
        new CultureInfoInternal("ar-TN", "Arabic (Tunisia)", true),
        new CultureInfoInternal("ar-YE", "Arabic (Yemen)", true),
        new CultureInfoInternal("as", "Assamese", false),
        new CultureInfoInternal("as-IN", "Assamese (India)", true),
        new CultureInfoInternal("az", "Azerbaijani", false),
        new CultureInfoInternal("az-Cyrl", "Azerbaijani (Cyrillic)", false),
        new CultureInfoInternal("az-Cyrl-AZ", "Azerbaijani (Cyrillic, Azerbaijan)", true),
        new CultureInfoInternal("az-Latn", "Azerbaijani (Latin)", false),
        new CultureInfoInternal("az-Latn-AZ", "Azerbaijani (Latin, Azerbaijan)", true),
        new CultureInfoInternal("ba", "Bashkir", false),
        new CultureInfoInternal("ba-RU", "Bashkir (Russia)", true),
        new CultureInfoInternal("be", "Belarusian", false),
        new CultureInfoInternal("be-BY", "Belarusian (Belarus)", true),
        new CultureInfoInternal("bg", "Bulgarian", false),
        new CultureInfoInternal("bg-BG", "Bulgarian (Bulgaria)", true),
        new CultureInfoInternal("bn", "Bangla", false),
        new CultureInfoInternal("bn-BD", "Bangla (Bangladesh)", true),
        new CultureInfoInternal("bn-IN", "Bangla (India)", true),
        new CultureInfoInternal("bo", "Tibetan", false),
        new CultureInfoInternal("bo-CN", "Tibetan (China)", true),
        new CultureInfoInternal("br", "Breton", false),
        new CultureInfoInternal("br-FR", "Breton (France)", true),
        new CultureInfoInternal("bs", "Bosnian", false),
        new CultureInfoInternal("bs-Cyrl", "Bosnian (Cyrillic)", false),
        new CultureInfoInternal("bs-Cyrl-BA", "Bosnian (Cyrillic, Bosnia and Herzegovina)", true),
        new CultureInfoInternal("bs-Latn", "Bosnian (Latin)", false),
        new CultureInfoInternal("bs-Latn-BA", "Bosnian (Latin, Bosnia and Herzegovina)", true),
        new CultureInfoInternal("ca", "Catalan", false),
        new CultureInfoInternal("ca-ES", "Catalan (Catalan)", true),
        new CultureInfoInternal("co", "Corsican", false),
        new CultureInfoInternal("co-FR", "Corsican (France)", true),
        new CultureInfoInternal("cs", "Czech", false),
        new CultureInfoInternal("cs-CZ", "Czech (Czech Republic)", true),
        new CultureInfoInternal("cy", "Welsh", false),
        new CultureInfoInternal("cy-GB", "Welsh (United Kingdom)", true),
        new CultureInfoInternal("da", "Danish", false),
        new CultureInfoInternal("da-DK", "Danish (Denmark)", true),
        new CultureInfoInternal("de", "German", false),
        new CultureInfoInternal("de-AT", "German (Austria)", true),
        new CultureInfoInternal("de-CH", "German (Switzerland)", true),
        new CultureInfoInternal("de-DE", "German (Germany)", true),
        new CultureInfoInternal("de-LI", "German (Liechtenstein)", true),
        new CultureInfoInternal("de-LU", "German (Luxembourg)", true),
        new CultureInfoInternal("dsb", "Lower Sorbian", false),
        new CultureInfoInternal("dsb-DE", "Lower Sorbian (Germany)", true),
        new CultureInfoInternal("dv", "Divehi", false),
        new CultureInfoInternal("dv-MV", "Divehi (Maldives)", true),
        new CultureInfoInternal("el", "Greek", false),
        new CultureInfoInternal("el-GR", "Greek (Greece)", true),
        new CultureInfoInternal("en", "English", false),
        new CultureInfoInternal("en-029", "English (Caribbean)", true),
        new CultureInfoInternal("en-AU", "English (Australia)", true),
        new CultureInfoInternal("en-BZ", "English (Belize)", true),
        new CultureInfoInternal("en-CA", "English (Canada)", true),
        new CultureInfoInternal("en-GB", "English (United Kingdom)", true),
        new CultureInfoInternal("en-IE", "English (Ireland)", true),
        new CultureInfoInternal("en-IN", "English (India)", true),
        new CultureInfoInternal("en-JM", "English (Jamaica)", true),
        new CultureInfoInternal("en-MY", "English (Malaysia)", true),
        new CultureInfoInternal("en-NZ", "English (New Zealand)", true),
        new CultureInfoInternal("en-PH", "English (Philippines)", true),
        new CultureInfoInternal("en-SG", "English (Singapore)", true),
        new CultureInfoInternal("en-TT", "English (Trinidad and Tobago)", true),
        new CultureInfoInternal("en-US", "English (United States)", true),
        new CultureInfoInternal("en-ZA", "English (South Africa)", true),
        new CultureInfoInternal("en-ZW", "English (Zimbabwe)", true),
        new CultureInfoInternal("es", "Spanish", false),
        new CultureInfoInternal("es-AR", "Spanish (Argentina)", true),
        new CultureInfoInternal("es-BO", "Spanish (Bolivia)", true),
        new CultureInfoInternal("es-CL", "Spanish (Chile)", true),
        new CultureInfoInternal("es-CO", "Spanish (Colombia)", true),
        new CultureInfoInternal("es-CR", "Spanish (Costa Rica)", true),
        new CultureInfoInternal("es-DO", "Spanish (Dominican Republic)", true),
        new CultureInfoInternal("es-EC", "Spanish (Ecuador)", true),
        new CultureInfoInternal("es-ES", "Spanish (Spain, International Sort)", true),
        new CultureInfoInternal("es-GT", "Spanish (Guatemala)", true),
        new CultureInfoInternal("es-HN", "Spanish (Honduras)", true),
        new CultureInfoInternal("es-MX", "Spanish (Mexico)", true),
        new CultureInfoInternal("es-NI", "Spanish (Nicaragua)", true),
        new CultureInfoInternal("es-PA", "Spanish (Panama)", true),
        new CultureInfoInternal("es-PE", "Spanish (Peru)", true),
        new CultureInfoInternal("es-PR", "Spanish (Puerto Rico)", true),
        new CultureInfoInternal("es-PY", "Spanish (Paraguay)", true),
        new CultureInfoInternal("es-SV", "Spanish (El Salvador)", true),
        new CultureInfoInternal("es-US", "Spanish (United States)", true),
        new CultureInfoInternal("es-UY", "Spanish (Uruguay)", true),
        new CultureInfoInternal("es-VE", "Spanish (Bolivarian Republic of Venezuela)", true),
        new CultureInfoInternal("et", "Estonian", false),
        new CultureInfoInternal("et-EE", "Estonian (Estonia)", true),
        new CultureInfoInternal("eu", "Basque", false),
        new CultureInfoInternal("eu-ES", "Basque (Basque)", true),
        new CultureInfoInternal("fa", "Persian", false),
        new CultureInfoInternal("fa-IR", "Persian", true),
        new CultureInfoInternal("fi", "Finnish", false),
        new CultureInfoInternal("fi-FI", "Finnish (Finland)", true),
        new CultureInfoInternal("fil", "Filipino", false),
        new CultureInfoInternal("fil-PH", "Filipino (Philippines)", true),
        new CultureInfoInternal("fo", "Faroese", false),
        new CultureInfoInternal("fo-FO", "Faroese (Faroe Islands)", true),
        new CultureInfoInternal("fr", "French", false),
        new CultureInfoInternal("fr-BE", "French (Belgium)", true),
        new CultureInfoInternal("fr-CA", "French (Canada)", true),
        new CultureInfoInternal("fr-CH", "French (Switzerland)", true),
        new CultureInfoInternal("fr-FR", "French (France)", true),
        new CultureInfoInternal("fr-LU", "French (Luxembourg)", true),
        new CultureInfoInternal("fr-MC", "French (Monaco)", true),
        new CultureInfoInternal("fy", "Frisian", false),
        new CultureInfoInternal("fy-NL", "Frisian (Netherlands)", true),
        new CultureInfoInternal("ga", "Irish", false),
        new CultureInfoInternal("ga-IE", "Irish (Ireland)", true),
        new CultureInfoInternal("gd", "Scottish Gaelic", false),
        new CultureInfoInternal("gd-GB", "Scottish Gaelic (United Kingdom)", true),
        new CultureInfoInternal("gl", "Galician", false),
        new CultureInfoInternal("gl-ES", "Galician (Galician)", true),
        new CultureInfoInternal("gsw", "Alsatian", false),
        new CultureInfoInternal("gsw-FR", "Alsatian (France)", true),
        new CultureInfoInternal("gu", "Gujarati", false),
        new CultureInfoInternal("gu-IN", "Gujarati (India)", true),
        new CultureInfoInternal("ha", "Hausa", false),
        new CultureInfoInternal("ha-Latn", "Hausa (Latin)", false),
        new CultureInfoInternal("ha-Latn-NG", "Hausa (Latin, Nigeria)", true),
        new CultureInfoInternal("he", "Hebrew", false),
        new CultureInfoInternal("he-IL", "Hebrew (Israel)", true),
        new CultureInfoInternal("hi", "Hindi", false),
        new CultureInfoInternal("hi-IN", "Hindi (India)", true),
        new CultureInfoInternal("hr", "Croatian", false),
        new CultureInfoInternal("hr-BA", "Croatian (Latin, Bosnia and Herzegovina)", true),
        new CultureInfoInternal("hr-HR", "Croatian (Croatia)", true),
        new CultureInfoInternal("hsb", "Upper Sorbian", false),
        new CultureInfoInternal("hsb-DE", "Upper Sorbian (Germany)", true),
        new CultureInfoInternal("hu", "Hungarian", false),
        new CultureInfoInternal("hu-HU", "Hungarian (Hungary)", true),
        new CultureInfoInternal("hy", "Armenian", false),
        new CultureInfoInternal("hy-AM", "Armenian (Armenia)", true),
        new CultureInfoInternal("id", "Indonesian", false),
        new CultureInfoInternal("id-ID", "Indonesian (Indonesia)", true),
        new CultureInfoInternal("ig", "Igbo", false),
        new CultureInfoInternal("ig-NG", "Igbo (Nigeria)", true),
        new CultureInfoInternal("ii", "Yi", false),
        new CultureInfoInternal("ii-CN", "Yi (China)", true),
        new CultureInfoInternal("is", "Icelandic", false),
        new CultureInfoInternal("is-IS", "Icelandic (Iceland)", true),
        new CultureInfoInternal("it", "Italian", false),
        new CultureInfoInternal("it-CH", "Italian (Switzerland)", true),
        new CultureInfoInternal("it-IT", "Italian (Italy)", true),
        new CultureInfoInternal("iu", "Inuktitut", false),
        new CultureInfoInternal("iu-Cans", "Inuktitut (Syllabics)", false),
        new CultureInfoInternal("iu-Cans-CA", "Inuktitut (Syllabics, Canada)", true),
        new CultureInfoInternal("iu-Latn", "Inuktitut (Latin)", false),
        new CultureInfoInternal("iu-Latn-CA", "Inuktitut (Latin, Canada)", true),
        new CultureInfoInternal("ja", "Japanese", false),
        new CultureInfoInternal("ja-JP", "Japanese (Japan)", true),
        new CultureInfoInternal("ka", "Georgian", false),
        new CultureInfoInternal("ka-GE", "Georgian (Georgia)", true),
        new CultureInfoInternal("kk", "Kazakh", false),
        new CultureInfoInternal("kk-KZ", "Kazakh (Kazakhstan)", true),
        new CultureInfoInternal("kl", "Greenlandic", false),
        new CultureInfoInternal("kl-GL", "Greenlandic (Greenland)", true),
        new CultureInfoInternal("km", "Khmer", false),
        new CultureInfoInternal("km-KH", "Khmer (Cambodia)", true),
        new CultureInfoInternal("kn", "Kannada", false),
        new CultureInfoInternal("kn-IN", "Kannada (India)", true),
        new CultureInfoInternal("ko", "Korean", false),
        new CultureInfoInternal("kok", "Konkani", false),
        new CultureInfoInternal("kok-IN", "Konkani (India)", true),
        new CultureInfoInternal("ko-KR", "Korean (Korea)", true),
        new CultureInfoInternal("ky", "Kyrgyz", false),
        new CultureInfoInternal("ky-KG", "Kyrgyz (Kyrgyzstan)", true),
        new CultureInfoInternal("lb", "Luxembourgish", false),
        new CultureInfoInternal("lb-LU", "Luxembourgish (Luxembourg)", true),
        new CultureInfoInternal("lo", "Lao", false),
        new CultureInfoInternal("lo-LA", "Lao (Lao PDR)", true),
        new CultureInfoInternal("lt", "Lithuanian", false),
        new CultureInfoInternal("lt-LT", "Lithuanian (Lithuania)", true),
        new CultureInfoInternal("lv", "Latvian", false),
        new CultureInfoInternal("lv-LV", "Latvian (Latvia)", true),
        new CultureInfoInternal("mi", "Maori", false),
        new CultureInfoInternal("mi-NZ", "Maori (New Zealand)", true),
        new CultureInfoInternal("mk", "Macedonian (Former Yugoslav Republic of Macedonia)", false),
        new CultureInfoInternal("mk-MK", "Macedonian (Former Yugoslav Republic of Macedonia)", true),
        new CultureInfoInternal("ml", "Malayalam", false),
        new CultureInfoInternal("ml-IN", "Malayalam (India)", true),
        new CultureInfoInternal("mn", "Mongolian", false),
        new CultureInfoInternal("mn-Cyrl", "Mongolian (Cyrillic)", false),
        new CultureInfoInternal("mn-MN", "Mongolian (Cyrillic, Mongolia)", true),
        new CultureInfoInternal("mn-Mong", "Mongolian (Traditional Mongolian)", false),
        new CultureInfoInternal("mn-Mong-CN", "Mongolian (Traditional Mongolian, China)", true),
        new CultureInfoInternal("moh", "Mohawk", false),
        new CultureInfoInternal("moh-CA", "Mohawk (Mohawk)", true),
        new CultureInfoInternal("mr", "Marathi", false),
        new CultureInfoInternal("mr-IN", "Marathi (India)", true),
        new CultureInfoInternal("ms", "Malay", false),
        new CultureInfoInternal("ms-BN", "Malay (Brunei Darussalam)", true),
        new CultureInfoInternal("ms-MY", "Malay (Malaysia)", true),
        new CultureInfoInternal("mt", "Maltese", false),
        new CultureInfoInternal("mt-MT", "Maltese (Malta)", true),
        new CultureInfoInternal("nb", "Norwegian (Bokmål)", false),
        new CultureInfoInternal("nb-NO", "Norwegian, Bokmål (Norway)", true),
        new CultureInfoInternal("ne", "Nepali", false),
        new CultureInfoInternal("ne-NP", "Nepali (Nepal)", true),
        new CultureInfoInternal("nl", "Dutch", false),
        new CultureInfoInternal("nl-BE", "Dutch (Belgium)", true),
        new CultureInfoInternal("nl-NL", "Dutch (Netherlands)", true),
        new CultureInfoInternal("nn", "Norwegian (Nynorsk)", false),
        new CultureInfoInternal("nn-NO", "Norwegian, Nynorsk (Norway)", true),
        new CultureInfoInternal("no", "Norwegian", false),
        new CultureInfoInternal("nso", "Sesotho sa Leboa", false),
        new CultureInfoInternal("nso-ZA", "Sesotho sa Leboa (South Africa)", true),
        new CultureInfoInternal("oc", "Occitan", false),
        new CultureInfoInternal("oc-FR", "Occitan (France)", true),
        new CultureInfoInternal("or", "Odia", false),
        new CultureInfoInternal("or-IN", "Odia (India)", true),
        new CultureInfoInternal("pa", "Punjabi", false),
        new CultureInfoInternal("pa-IN", "Punjabi (India)", true),
        new CultureInfoInternal("pl", "Polish", false),
        new CultureInfoInternal("pl-PL", "Polish (Poland)", true),
        new CultureInfoInternal("pt", "Portuguese", false),
        new CultureInfoInternal("pt-BR", "Portuguese (Brazil)", true),
        new CultureInfoInternal("pt-PT", "Portuguese (Portugal)", true),
        new CultureInfoInternal("qut", "K'iche'", false),
        new CultureInfoInternal("qut-GT", "K'iche' (Guatemala)", true),
        new CultureInfoInternal("quz", "Quechua", false),
        new CultureInfoInternal("quz-BO", "Quechua (Bolivia)", true),
        new CultureInfoInternal("quz-EC", "Quichua (Ecuador)", true),
        new CultureInfoInternal("quz-PE", "Quechua (Peru)", true),
        new CultureInfoInternal("rm", "Romansh", false),
        new CultureInfoInternal("rm-CH", "Romansh (Switzerland)", true),
        new CultureInfoInternal("ro", "Romanian", false),
        new CultureInfoInternal("ro-RO", "Romanian (Romania)", true),
        new CultureInfoInternal("ru", "Russian", false),
        new CultureInfoInternal("ru-RU", "Russian (Russia)", true),
        new CultureInfoInternal("rw", "Kinyarwanda", false),
        new CultureInfoInternal("rw-RW", "Kinyarwanda (Rwanda)", true),
        new CultureInfoInternal("sa", "Sanskrit", false),
        new CultureInfoInternal("sah", "Sakha", false),
        new CultureInfoInternal("sah-RU", "Sakha (Russia)", true),
        new CultureInfoInternal("sa-IN", "Sanskrit (India)", true),
        new CultureInfoInternal("se", "Sami (Northern)", false),
        new CultureInfoInternal("se-FI", "Sami, Northern (Finland)", true),
        new CultureInfoInternal("se-NO", "Sami, Northern (Norway)", true),
        new CultureInfoInternal("se-SE", "Sami, Northern (Sweden)", true),
        new CultureInfoInternal("si", "Sinhala", false),
        new CultureInfoInternal("si-LK", "Sinhala (Sri Lanka)", true),
        new CultureInfoInternal("sk", "Slovak", false),
        new CultureInfoInternal("sk-SK", "Slovak (Slovakia)", true),
        new CultureInfoInternal("sl", "Slovenian", false),
        new CultureInfoInternal("sl-SI", "Slovenian (Slovenia)", true),
        new CultureInfoInternal("sma", "Sami (Southern)", false),
        new CultureInfoInternal("sma-NO", "Sami, Southern (Norway)", true),
        new CultureInfoInternal("sma-SE", "Sami, Southern (Sweden)", true),
        new CultureInfoInternal("smj", "Sami (Lule)", false),
        new CultureInfoInternal("smj-NO", "Sami, Lule (Norway)", true),
        new CultureInfoInternal("smj-SE", "Sami, Lule (Sweden)", true),
        new CultureInfoInternal("smn", "Sami (Inari)", false),
        new CultureInfoInternal("smn-FI", "Sami, Inari (Finland)", true),
        new CultureInfoInternal("sms", "Sami (Skolt)", false),
        new CultureInfoInternal("sms-FI", "Sami, Skolt (Finland)", true),
        new CultureInfoInternal("sq", "Albanian", false),
        new CultureInfoInternal("sq-AL", "Albanian (Albania)", true),
        new CultureInfoInternal("sr", "Serbian", false),
        new CultureInfoInternal("sr-Cyrl", "Serbian (Cyrillic)", false),
        new CultureInfoInternal("sr-Cyrl-BA", "Serbian (Cyrillic, Bosnia and Herzegovina)", true),
        new CultureInfoInternal("sr-Cyrl-CS", "Serbian (Cyrillic, Serbia and Montenegro (Former))", true),
        new CultureInfoInternal("sr-Cyrl-ME", "Serbian (Cyrillic, Montenegro)", true),
        new CultureInfoInternal("sr-Cyrl-RS", "Serbian (Cyrillic, Serbia)", true),
        new CultureInfoInternal("sr-Latn", "Serbian (Latin)", false),
        new CultureInfoInternal("sr-Latn-BA", "Serbian (Latin, Bosnia and Herzegovina)", true),
        new CultureInfoInternal("sr-Latn-CS", "Serbian (Latin, Serbia and Montenegro (Former))", true),
        new CultureInfoInternal("sr-Latn-ME", "Serbian (Latin, Montenegro)", true),
        new CultureInfoInternal("sr-Latn-RS", "Serbian (Latin, Serbia)", true),
        new CultureInfoInternal("sv", "Swedish", false),
        new CultureInfoInternal("sv-FI", "Swedish (Finland)", true),
        new CultureInfoInternal("sv-SE", "Swedish (Sweden)", true),
        new CultureInfoInternal("sw", "Kiswahili", false),
        new CultureInfoInternal("sw-KE", "Kiswahili (Kenya)", true),
        new CultureInfoInternal("syr", "Syriac", false),
        new CultureInfoInternal("syr-SY", "Syriac (Syria)", true),
        new CultureInfoInternal("ta", "Tamil", false),
        new CultureInfoInternal("ta-IN", "Tamil (India)", true),
        new CultureInfoInternal("te", "Telugu", false),
        new CultureInfoInternal("te-IN", "Telugu (India)", true),
        new CultureInfoInternal("tg", "Tajik", false),
        new CultureInfoInternal("tg-Cyrl", "Tajik (Cyrillic)", false),
        new CultureInfoInternal("tg-Cyrl-TJ", "Tajik (Cyrillic, Tajikistan)", true),
        new CultureInfoInternal("tk", "Turkmen", false),
        new CultureInfoInternal("tk-TM", "Turkmen (Turkmenistan)", true),
        new CultureInfoInternal("tn", "Setswana", false),
        new CultureInfoInternal("tn-ZA", "Setswana (South Africa)", true),
        new CultureInfoInternal("tr", "Turkish", false),
        new CultureInfoInternal("tr-TR", "Turkish (Turkey)", true),
        new CultureInfoInternal("tt", "Tatar", false),
        new CultureInfoInternal("tt-RU", "Tatar (Russia)", true),
        new CultureInfoInternal("tzm", "Tamazight", false),
        new CultureInfoInternal("tzm-Latn", "Central Atlas Tamazight (Latin)", false),
        new CultureInfoInternal("tzm-Latn-DZ", "Central Atlas Tamazight (Latin, Algeria)", true),
        new CultureInfoInternal("ug", "Uyghur", false),
        new CultureInfoInternal("ug-CN", "Uyghur (China)", true),
        new CultureInfoInternal("uk", "Ukrainian", false),
        new CultureInfoInternal("uk-UA", "Ukrainian (Ukraine)", true),
        new CultureInfoInternal("ur", "Urdu", false),
        new CultureInfoInternal("ur-PK", "Urdu (Pakistan)", true),
        new CultureInfoInternal("uz", "Uzbek", false),
        new CultureInfoInternal("uz-Cyrl", "Uzbek (Cyrillic)", false),
        new CultureInfoInternal("uz-Cyrl-UZ", "Uzbek (Cyrillic, Uzbekistan)", true),
        new CultureInfoInternal("uz-Latn", "Uzbek (Latin)", false),
        new CultureInfoInternal("uz-Latn-UZ", "Uzbek (Latin, Uzbekistan)", true),
        new CultureInfoInternal("vi", "Vietnamese", false),
        new CultureInfoInternal("vi-VN", "Vietnamese (Vietnam)", true),
        new CultureInfoInternal("wo", "Wolof", false),
        new CultureInfoInternal("wo-SN", "Wolof (Senegal)", true),
        new CultureInfoInternal("xh", "isiXhosa", false),
        new CultureInfoInternal("xh-ZA", "isiXhosa (South Africa)", true),
        new CultureInfoInternal("zh", "Chinese", false),
        new CultureInfoInternal("zh-CHS", "Chinese (Simplified) Legacy", false),
        new CultureInfoInternal("zh-CHT", "Chinese (Traditional) Legacy", false),
        new CultureInfoInternal("zh-CN", "Chinese (Simplified, China)", true),
        new CultureInfoInternal("zh-Hans", "Chinese (Simplified)", false),
        new CultureInfoInternal("zh-Hant", "Chinese (Traditional)", false),
        new CultureInfoInternal("zh-HK", "Chinese (Traditional, Hong Kong SAR)", true),
        new CultureInfoInternal("zh-MO", "Chinese (Traditional, Macao SAR)", true),
        new CultureInfoInternal("zh-SG", "Chinese (Simplified, Singapore)", true),
        new CultureInfoInternal("zh-TW", "Chinese (Traditional, Taiwan)", true),
        new CultureInfoInternal("zu", "isiZulu", false),
        new CultureInfoInternal("zu-ZA", "isiZulu (South Africa)", true)
      };

      // Keys the entries by Name; ToDictionary throws ArgumentException if a name is listed twice,
      // so a new entry must use a name not yet present. A fresh array and dictionary are built on
      // every call, so callers cannot change shared state through the result.
      return relevantCultures.ToDictionary(c => c.Name, c => c);
    }

    /// <summary>
    /// Updates an existing cultureInfo.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="cultureInfo"></param>
    /// <param name="isSpecific">value that's used for IsSpecific</param>
    /// <param name="isRelevant">value that's used for IsRelevant</param>
    private static void UpdateCultureInfo(DataContext context, dynamic cultureInfo, bool isSpecific, bool isRelevant)
    {
      // Compares each stored flag with the wanted value through dynamic binding and remembers
      // whether anything changed, so the record is written at most once. Example: stored
      // IsSpecific true and IsRelevant true, called with false and false, changes both and saves
      // once; called with true and true, it saves nothing.
      var save = false;
      if (cultureInfo.IsSpecific != isSpecific)
      {
        cultureInfo.IsSpecific = isSpecific;
        save = true;
      }
      if (cultureInfo.IsRelevant != isRelevant)
      {
        cultureInfo.IsRelevant = isRelevant;
        save = true;
      }

      // Skipping the save for unchanged records keeps repeated runs of UpdateCultureInfoAndData
      // from writing every culture record again.
      if (save)
      {
        context.SaveObject(cultureInfo);
      }
    }

    /// <summary>
    /// Describes a culture of the reference list.
    /// </summary>
    private class CultureInfoInternal
    {
      /// <summary>
      /// Immutable entry of the reference list: the three values are set only here and the setters
      /// are private. In the list, IsSpecific is true for names with a region part such as 'de-DE'
      /// and false for neutral or script-only names such as 'de' or 'az-Cyrl'.
      /// </summary>
      public CultureInfoInternal(string name, string englishName, bool specific)
      {
        Name = name;
        EnglishName = englishName;
        IsSpecific = specific;
      }

      /// <summary>
      /// The name serves as the dictionary key in GetRelevantCultureInfo and as the CultureInfoName
      /// value of records created from this entry.
      /// </summary>
      public string Name { get; private set; }

      /// <summary>
      /// Written as CultureInfoEnglishName only when UpdateCultureInfoAndData creates a missing
      /// record; existing records never have their English name updated from it.
      /// </summary>
      public string EnglishName { get; private set; }

      /// <summary>
      /// Copied to newly created records and used by UpdateCultureInfo to correct IsSpecific on
      /// stored records that are in the reference list.
      /// </summary>
      public bool IsSpecific { get; private set; }
    }
  }
}
