/*
 * Upgrades the culture lookup entity of the data model in the fixed order of batches that
 * CreateBatches returns. One batch adds IsSpecific and IsRelevant flags to the entity. It then
 * reconciles the stored culture rows with a hard-coded list of region-specific cultures and gives
 * every user without a culture a default that depends on the data model language. Another batch
 * adds a German or English culture to the model as its default. The permission batches first
 * remove the entity-level APP_WriteCultureInfo permission and its English and German texts, then
 * attach a permission of that name to single properties, and finally add back an entity-level one
 * limited to insert and delete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel {
    /// <summary>
    /// Marks the class as one feature with the given identifier and display name; its upgrade steps
    /// are handed out through CreateBatches.
    /// </summary>
    [FeatureAttribute("79716C5F-268A-4CA6-8EB1-B210BD20507F", "Data Model Internationalization", true)]
    public class DataModelI18N {

        /// <exclude />
        public static BatchDelegate[] CreateBatches() {
            // The array order is the run order, and the permission batches rely on it:
            // CultureInfoListAndInsertDeletePermission adds an entity-level APP_WriteCultureInfo
            // back only after the two earlier permission batches have removed it.
            return new BatchDelegate[]{ChangePermissionOnAppCultureInfo
                                            ,UpdateCultureInfoAndData
                                            ,AddCulture
                                            ,PerMemberCultureInfoPermission
                                            ,CultureInfoListAndInsertDeletePermission};
        }


        /// <summary>
        /// Removes the entity-level APP_WriteCultureInfo permission from APP_CultureInfo when it is
        /// present, together with its English and German texts, and then saves the model. When the
        /// permission is absent, no localization is loaded or changed.
        /// PerMemberCultureInfoPermission also calls this method directly, so it runs twice in one
        /// CreateBatches sequence, and the second run finds nothing to remove.
        /// </summary>
        [BatchAttribute("508057FC-0559-4B85-BA2B-69310228E376")]
        public static void ChangePermissionOnAppCultureInfo(BatchParameters parameters) {
            var model = parameters.Model;
            var context = parameters.DataContext;

            ModelEntityBase appCultureInfo = model.Entities["APP_CultureInfo"];

            if (appCultureInfo.Permissions.Contains("APP_WriteCultureInfo")) {
                appCultureInfo.Permissions.Remove("APP_WriteCultureInfo");
                // The localizations are loaded only when the permission was actually removed. The
                // four RemoveCulture calls drop the English and German error message and friendly
                // name of that permission, and SaveDirtyApplicationLocalizations then writes the
                // changed localizations back.
                DefaultLocalizer dataModelLocalizer = DefaultLocalizationManager.GetApplicationLocalizations(context);

                (dataModelLocalizer.Entities["APP_CultureInfo"] as PermissionedElementLocalizer).Permissions["APP_WriteCultureInfo"].ErrorMessage.RemoveCulture("en");
                (dataModelLocalizer.Entities["APP_CultureInfo"] as PermissionedElementLocalizer).Permissions["APP_WriteCultureInfo"].ErrorMessage.RemoveCulture("de");
                (dataModelLocalizer.Entities["APP_CultureInfo"] as PermissionedElementLocalizer).Permissions["APP_WriteCultureInfo"].FriendlyName.RemoveCulture("en");
                (dataModelLocalizer.Entities["APP_CultureInfo"] as PermissionedElementLocalizer).Permissions["APP_WriteCultureInfo"].FriendlyName.RemoveCulture("de");
                DefaultLocalizationManager.SaveDirtyApplicationLocalizations(context, dataModelLocalizer);

            }

            // This call sits outside the if, so the model is saved even when no permission was
            // found and nothing changed.
            context.SaveModel(model);
        }

        /// <summary>
        /// Replaces the entity-wide write permission with permissions on single properties. It
        /// first runs ChangePermissionOnAppCultureInfo, which removes the entity-level
        /// APP_WriteCultureInfo and saves the model. It then gives each of five culture properties
        /// its own permission of the same name, covering every access type.
        /// </summary>
        [BatchAttribute("F2A9DAD0-F375-4F4D-80B5-A3E7A8463645")]
        public static void PerMemberCultureInfoPermission(BatchParameters parameters) {
            var model = parameters.Model;
            var context = parameters.DataContext;


            ModelEntityBase appCultureInfo = model.Entities["APP_CultureInfo"];

            // wenn APP_WriteCultureInfo entfernt wird, muessen wir die Member anpassen

            ChangePermissionOnAppCultureInfo(parameters);




            // The message and condition are shared by every property permission created below.
            // CultureInfoListAndInsertDeletePermission uses the same pair again for its
            // entity-level permission.
            var error = "Cultures must not be changed.";
            var condition = ":GetIsInSystemMode()";

            // A listed property is skipped when the entity does not have it or when it already
            // holds a permission named APP_WriteCultureInfo. So running the batch again adds no
            // duplicates, and a missing property causes no error.
            foreach (var propertyName in new List<string> { "APP_CultureInfoEnglishName", "APP_CultureInfoName", "APP_IsRelevant", "APP_IsSpecific", "APP_PredefinedDataModelLocalization" }) {
                var newMemberPermission = "APP_WriteCultureInfo";

                if (appCultureInfo.Properties.Contains(propertyName) && !appCultureInfo.Properties[propertyName].Permissions.Contains(newMemberPermission)) {
                    // This permission covers Read, Insert, Update and Delete on a single property.
                    // The entity-level permission added by the last batch covers only Insert and
                    // Delete, so changes to these property values are governed here.
                    var perm = new Permission {
                        Ownership = Ownership.Application,
                        Name = newMemberPermission,
                        InvariantFriendlyName = newMemberPermission,
                        Message = error,
                        Condition = condition,
                        AccessType = PermissionType.Read | PermissionType.Insert | PermissionType.Update | PermissionType.Delete
                    };
                    appCultureInfo.Properties[propertyName].Permissions.Add(perm);
                }

            }
            // The model is saved a second time because the property permissions were added after
            // ChangePermissionOnAppCultureInfo had already saved it.
            context.SaveModel(model);


        }


        /// <summary>
        /// Makes APP_DefaultCultureInfoList the default list of APP_CultureInfo, adds an
        /// entity-level APP_WriteCultureInfo permission limited to Insert and Delete, and writes
        /// the entity's German and English localization.
        /// </summary>
        [BatchAttribute("E3F6F60B-D69E-4B96-AE4B-2D74229F01E2")]
        public static void CultureInfoListAndInsertDeletePermission(BatchParameters parameters) {
            var model = parameters.Model;
            var context = parameters.DataContext;


            ModelEntityBase appCultureInfo = model.Entities["APP_CultureInfo"];
            // This runs before DefaultListName is assigned, so any entity views missing from the
            // model are created first.
            EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);

            appCultureInfo.DefaultListName = "APP_DefaultCultureInfoList";

            var error = "Cultures must not be changed.";
            var condition = ":GetIsInSystemMode()";

            //APP_WriteCultureInfo
            var newPermission = new Permission {
                Ownership = Ownership.Application,
                Name = "APP_WriteCultureInfo",
                InvariantFriendlyName = "APP_WriteCultureInfo",
                Message = error,
                Condition = condition,
                AccessType = PermissionType.Delete | PermissionType.Insert
            };
            // In the CreateBatches order this runs last, after both earlier permission batches
            // have removed any entity-level APP_WriteCultureInfo. The entity therefore ends with
            // this insert-and-delete permission plus the property permissions, which also cover
            // read and update.
            appCultureInfo.Permissions.Add(newPermission);


            // Both localization setters fill the APP_CultureInfo entry of the same loaded
            // localizer, which is then saved once with all German and English changes.
            var appLocalization = DefaultLocalizationManager.GetApplicationLocalizations(context);
            Entities_de.SetCultureInfoLocalization(appLocalization.Entities["APP_CultureInfo"]);
            Entities_en.SetCultureInfoLocalization(appLocalization.Entities["APP_CultureInfo"]);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(context, appLocalization);

        }

        /// <summary>
        /// Adds a custom culture for the data model language and makes it the model's default
        /// culture, unless a culture with the checked name already exists.
        /// </summary>
        [BatchAttribute("2AEA1CF6-6ACC-4404-A90A-AF5454E299B9")]
        public static void AddCulture(BatchParameters parameters) {
            var model = parameters.Model;
            var dataModelLanguage = parameters.DataModelLanguage;

            // The language is compared after ToLower, so "DE" or "De" also selects German. A null
            // language throws a NullReferenceException before any culture is touched.
            if (dataModelLanguage.ToLower() == "de") {
                // The culture is added only when no model culture is named USR_de. Otherwise the
                // model's cultures and its default culture stay as they are.
                if (model.Cultures.Count(c => c.Name == "USR_de") == 0) {
                    var germanCulture = new Culture
                    {
                        Name = "de",
                        InvariantFriendlyName = "German",
                        Ownership = Ownership.Custom
                    };
                    model.Cultures.Add(germanCulture);
                    // The culture becomes the default right after it is added. An already existing
                    // USR_de culture is not made the default by this batch.
                    model.SetDefaultCulture(germanCulture);
                }
            }
            else if (dataModelLanguage.ToLower() == "en") {
                // Same rule as the German branch: the culture is added and made the default only
                // when no culture named USR_en exists.
                if (model.Cultures.Count(c => c.Name == "USR_en") == 0) {
                    var englishCulture = new Culture
                    {
                        Name = "en",
                        InvariantFriendlyName = "English",
                        Ownership = Ownership.Custom
                    };
                    model.Cultures.Add(englishCulture);
                    model.SetDefaultCulture(englishCulture);
                }
                
            }
            else {
                // Any other language, for example "fr", ends the batch with an
                // InvalidOperationException that names the value.
                throw new InvalidOperationException(string.Format("Culture '{0}' is not supported", dataModelLanguage));
            }
        }


        /// <summary>
        /// Makes sure APP_CultureInfo has the IsSpecific and IsRelevant flags, then reconciles the
        /// stored culture rows with GetRelevantCultureInfo and assigns a default culture to users
        /// that have none. Rows are created or have their flags updated; none are deleted.
        /// </summary>
        [BatchAttribute("4077050A-898F-4416-B368-5DD9B99162AD")]
        public static void UpdateCultureInfoAndData(BatchParameters parameters) {
            var model = parameters.Model;
            var context = parameters.DataContext;


            ModelEntityBase cultureInfoEntity = model.Entities["APP_CultureInfo"];

            // Boolean-Eigenschaften fuer kulturspezifisch bzw. relevant
            if (!cultureInfoEntity.Properties.Contains("APP_IsSpecific")) {
                // Only APP_IsSpecific is checked, yet both flags are added, so they are added
                // together or not at all. Both are nullable booleans whose default expression is
                // false.ToString(), which is "False", and each has a fixed element GUID.
                var bProperty = new BooleanProperty
                {
                    Name = "IsSpecific",
                    InvariantFriendlyName = "IsSpecific",
                    IsNullable = true,
                    DefaultValueExpression = false.ToString(),
                    Ownership = Ownership.Application,
                    ElementGuid = new Guid("ABFF39AD-FCF7-49FD-9F85-28D20F6217D5")
                };
                cultureInfoEntity.Properties.Add(bProperty);

                bProperty = new BooleanProperty
                {
                    Name = "IsRelevant",
                    InvariantFriendlyName = "IsRelevant",
                    IsNullable = true,
                    DefaultValueExpression = false.ToString(),
                    Ownership = Ownership.Application,
                    ElementGuid = new Guid("D42CFCB6-9C82-47F4-9A7C-010E396D3047")
                };
                cultureInfoEntity.Properties.Add(bProperty);

                // The model is saved inside the if, so the new flags are in place before the rows
                // below are read and given IsSpecific and IsRelevant values.
                context.SaveModel(model);
            }

            // The keys are the stored culture names. Two rows with the same name make ToDictionary
            // throw an ArgumentException, and a row with a null name throws an
            // ArgumentNullException. Keys compare ordinally and case-sensitively, so a stored
            // "de-de" does not match the list's "de-DE".
            var dbCultureList = context.Select("From C In APP_CultureInfo.Include(*) Select C").ToDictionary(ci => (string)ci.GetMember("APP_CultureInfoName"), ci => ci);
            var systemCultureList = GetRelevantCultureInfo();

            // Create culture info entries
            ModelEntityBase I18NCultureInfo = context.Model.Entities["APP_CultureInfo"];
            // These are names that are in the list but not in the database. For example, when the
            // table holds only "de-DE" and "fr-FR", every other list entry is inserted here, and
            // those two go to the update step below.
            var toCreateCultures = systemCultureList.Keys.Except(dbCultureList.Keys);
            foreach (var culture in toCreateCultures) {
                var cInternalInfo = systemCultureList[culture];
                dynamic entity = I18NCultureInfo.CreateEntityObject<dynamic>();
                entity.CultureInfoName = cInternalInfo.Name;
                entity.CultureInfoEnglishName = cInternalInfo.EnglishName;
                entity.IsSpecific = cInternalInfo.IsSpecific;
                // Every created row comes from the list, so it is always marked relevant, and it
                // copies the name, English name and IsSpecific from the list entry.
                entity.IsRelevant = true;
                context.SaveObject(entity);
            }

            // Update culture info settings
            var toUpdateCultures = dbCultureList.Keys.Intersect(systemCultureList.Keys);
            // Rows present in both places get IsSpecific from the list and IsRelevant true through
            // UpdateCultureInfo, which saves a row only when one of its flags differs.
            foreach (var culture in toUpdateCultures) {
                dynamic cultureInfo = dbCultureList[culture];
                var info = systemCultureList[culture];
                UpdateCultureInfo(context, cultureInfo, info.IsSpecific, true);
            }

            // Rows whose name is not in the list are kept but flagged as neither specific nor
            // relevant. For example, a neutral culture stored as "de" ends with IsSpecific false
            // and IsRelevant false.
            var toDeleteCultures = dbCultureList.Keys.Except(systemCultureList.Keys);
            foreach (var culture in toDeleteCultures) {
                dynamic cultureInfo = dbCultureList[culture];
                UpdateCultureInfo(context, cultureInfo, false, false);
            }

            // Update user culture
            var usersWithNullCulture = context.Select("From U In UserDetail Where U.CultureInfo = Null Select U");
            // Only users whose CultureInfo is null are changed; users that already have a culture
            // keep it.
            if (usersWithNullCulture.Any()) {
                // Unlike AddCulture, any language other than "de" falls back to "en-US" here
                // instead of throwing. Both names are in the list, so the create step above has
                // ensured a row for each before this query runs.
                var defaultCulture = parameters.DataModelLanguage.ToLower() == "de" ? "de-DE" : "en-US";
                // The culture row is looked up once and assigned to every affected user, so all of
                // them point to the same culture row.
                var cultureInfo = context.SelectSingle("From C In CultureInfo Where C.CultureInfoName = @DefaultCulture Select C", new[] { new QueryParameter("@DefaultCulture", defaultCulture) });
                foreach (dynamic user in usersWithNullCulture) {
                    user.CultureInfo = cultureInfo;
                    context.SaveObject(user);
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary from a fixed list of region-specific cultures, keyed by name, on
        /// each call. Every entry has IsSpecific true, so reconciling never marks a listed culture
        /// as neutral. A repeated name in the list would make ToDictionary throw.
        /// </summary>
        private static Dictionary<string, CultureInfoInternal> GetRelevantCultureInfo() {
            // The names are the keys matched against APP_CultureInfoName. The English names are
            // copied only when a row is created, so existing rows keep the English name they
            // already store.
            return new[] {
                new CultureInfoInternal("af-ZA", "Afrikaans (South Africa)", true),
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
                new CultureInfoInternal("arn-CL", "Mapudungun (Chile)", true),
                new CultureInfoInternal("ar-OM", "Arabic (Oman)", true),
                new CultureInfoInternal("ar-QA", "Arabic (Qatar)", true),
                new CultureInfoInternal("ar-SY", "Arabic (Syria)", true),
                new CultureInfoInternal("ar-TN", "Arabic (Tunisia)", true),
                new CultureInfoInternal("ar-YE", "Arabic (Yemen)", true),
                new CultureInfoInternal("as-IN", "Assamese (India)", true),
                new CultureInfoInternal("az-Cyrl-AZ", "Azerbaijani (Cyrillic, Azerbaijan)", true),
                new CultureInfoInternal("az-Latn-AZ", "Azerbaijani (Latin, Azerbaijan)", true),
                new CultureInfoInternal("ba-RU", "Bashkir (Russia)", true),
                new CultureInfoInternal("be-BY", "Belarusian (Belarus)", true),
                new CultureInfoInternal("bg-BG", "Bulgarian (Bulgaria)", true),
                new CultureInfoInternal("bn-BD", "Bangla (Bangladesh)", true),
                new CultureInfoInternal("bn-IN", "Bangla (India)", true),
                new CultureInfoInternal("bo-CN", "Tibetan (China)", true),
                new CultureInfoInternal("br-FR", "Breton (France)", true),
                new CultureInfoInternal("bs-Cyrl-BA", "Bosnian (Cyrillic, Bosnia and Herzegovina)", true),
                new CultureInfoInternal("bs-Latn-BA", "Bosnian (Latin, Bosnia and Herzegovina)", true),
                new CultureInfoInternal("ca-ES", "Catalan (Catalan)", true),
                new CultureInfoInternal("co-FR", "Corsican (France)", true),
                new CultureInfoInternal("cs-CZ", "Czech (Czech Republic)", true),
                new CultureInfoInternal("cy-GB", "Welsh (United Kingdom)", true),
                new CultureInfoInternal("da-DK", "Danish (Denmark)", true),
                new CultureInfoInternal("de-AT", "German (Austria)", true),
                new CultureInfoInternal("de-CH", "German (Switzerland)", true),
                new CultureInfoInternal("de-DE", "German (Germany)", true),
                new CultureInfoInternal("de-LI", "German (Liechtenstein)", true),
                new CultureInfoInternal("de-LU", "German (Luxembourg)", true),
                new CultureInfoInternal("dsb-DE", "Lower Sorbian (Germany)", true),
                new CultureInfoInternal("dv-MV", "Divehi (Maldives)", true),
                new CultureInfoInternal("el-GR", "Greek (Greece)", true),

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
                
                new CultureInfoInternal("et-EE", "Estonian (Estonia)", true),
                new CultureInfoInternal("eu-ES", "Basque (Basque)", true),
                new CultureInfoInternal("fa-IR", "Persian", true),
                new CultureInfoInternal("fi-FI", "Finnish (Finland)", true),
                new CultureInfoInternal("fil-PH", "Filipino (Philippines)", true),
                new CultureInfoInternal("fo-FO", "Faroese (Faroe Islands)", true),

                new CultureInfoInternal("fr-BE", "French (Belgium)", true),
                new CultureInfoInternal("fr-CA", "French (Canada)", true),
                new CultureInfoInternal("fr-CH", "French (Switzerland)", true),
                new CultureInfoInternal("fr-FR", "French (France)", true),
                new CultureInfoInternal("fr-LU", "French (Luxembourg)", true),
                new CultureInfoInternal("fr-MC", "French (Monaco)", true),

                new CultureInfoInternal("fy-NL", "Frisian (Netherlands)", true),
                new CultureInfoInternal("ga-IE", "Irish (Ireland)", true),
                new CultureInfoInternal("gd-GB", "Scottish Gaelic (United Kingdom)", true),
                new CultureInfoInternal("gl-ES", "Galician (Galician)", true),
                new CultureInfoInternal("gsw-FR", "Alsatian (France)", true),
                new CultureInfoInternal("gu-IN", "Gujarati (India)", true),
                new CultureInfoInternal("ha-Latn-NG", "Hausa (Latin, Nigeria)", true),
                new CultureInfoInternal("he-IL", "Hebrew (Israel)", true),
                new CultureInfoInternal("hi-IN", "Hindi (India)", true),
                new CultureInfoInternal("hr-BA", "Croatian (Latin, Bosnia and Herzegovina)", true),
                new CultureInfoInternal("hr-HR", "Croatian (Croatia)", true),
                new CultureInfoInternal("hsb-DE", "Upper Sorbian (Germany)", true),
                new CultureInfoInternal("hu-HU", "Hungarian (Hungary)", true),
                new CultureInfoInternal("hy-AM", "Armenian (Armenia)", true),
                new CultureInfoInternal("id-ID", "Indonesian (Indonesia)", true),
                new CultureInfoInternal("ig-NG", "Igbo (Nigeria)", true),
                new CultureInfoInternal("ii-CN", "Yi (China)", true),
                new CultureInfoInternal("is-IS", "Icelandic (Iceland)", true),
                
                new CultureInfoInternal("it-CH", "Italian (Switzerland)", true),
                new CultureInfoInternal("it-IT", "Italian (Italy)", true),
                new CultureInfoInternal("iu-Cans-CA", "Inuktitut (Syllabics, Canada)", true),
                new CultureInfoInternal("iu-Latn-CA", "Inuktitut (Latin, Canada)", true),
                new CultureInfoInternal("ja-JP", "Japanese (Japan)", true),
                new CultureInfoInternal("ka-GE", "Georgian (Georgia)", true),
                new CultureInfoInternal("kk-KZ", "Kazakh (Kazakhstan)", true),
                new CultureInfoInternal("kl-GL", "Greenlandic (Greenland)", true),
                new CultureInfoInternal("km-KH", "Khmer (Cambodia)", true),
                new CultureInfoInternal("kn-IN", "Kannada (India)", true),
                new CultureInfoInternal("kok-IN", "Konkani (India)", true),
                new CultureInfoInternal("ko-KR", "Korean (Korea)", true),
                new CultureInfoInternal("ky-KG", "Kyrgyz (Kyrgyzstan)", true),
                new CultureInfoInternal("lb-LU", "Luxembourgish (Luxembourg)", true),
                new CultureInfoInternal("lo-LA", "Lao (Lao PDR)", true),
                new CultureInfoInternal("lt-LT", "Lithuanian (Lithuania)", true),
                new CultureInfoInternal("lv-LV", "Latvian (Latvia)", true),
                new CultureInfoInternal("mi-NZ", "Maori (New Zealand)", true),
                new CultureInfoInternal("mk-MK", "Macedonian (Former Yugoslav Republic of Macedonia)", true),
                new CultureInfoInternal("ml-IN", "Malayalam (India)", true),
                new CultureInfoInternal("mn-MN", "Mongolian (Cyrillic, Mongolia)", true),
                new CultureInfoInternal("mn-Mong-CN", "Mongolian (Traditional Mongolian, China)", true),
                new CultureInfoInternal("moh-CA", "Mohawk (Mohawk)", true),
                new CultureInfoInternal("mr-IN", "Marathi (India)", true),
                new CultureInfoInternal("ms-BN", "Malay (Brunei Darussalam)", true),
                new CultureInfoInternal("ms-MY", "Malay (Malaysia)", true),
                new CultureInfoInternal("mt-MT", "Maltese (Malta)", true),
                new CultureInfoInternal("nb-NO", "Norwegian, Bokmål (Norway)", true),
                new CultureInfoInternal("ne-NP", "Nepali (Nepal)", true),
                new CultureInfoInternal("nl-BE", "Dutch (Belgium)", true),
                new CultureInfoInternal("nl-NL", "Dutch (Netherlands)", true),
                new CultureInfoInternal("nn-NO", "Norwegian, Nynorsk (Norway)", true),
                new CultureInfoInternal("nso-ZA", "Sesotho sa Leboa (South Africa)", true),
                new CultureInfoInternal("oc-FR", "Occitan (France)", true),
                new CultureInfoInternal("or-IN", "Odia (India)", true),
                new CultureInfoInternal("pa-IN", "Punjabi (India)", true),
                new CultureInfoInternal("pl-PL", "Polish (Poland)", true),
                new CultureInfoInternal("pt-BR", "Portuguese (Brazil)", true),
                new CultureInfoInternal("pt-PT", "Portuguese (Portugal)", true),
                new CultureInfoInternal("qut-GT", "K'iche' (Guatemala)", true),
                new CultureInfoInternal("quz-BO", "Quechua (Bolivia)", true),
                new CultureInfoInternal("quz-EC", "Quichua (Ecuador)", true),
                new CultureInfoInternal("quz-PE", "Quechua (Peru)", true),
                new CultureInfoInternal("rm-CH", "Romansh (Switzerland)", true),
                new CultureInfoInternal("ro-RO", "Romanian (Romania)", true),
                new CultureInfoInternal("ru-RU", "Russian (Russia)", true),
                new CultureInfoInternal("rw-RW", "Kinyarwanda (Rwanda)", true),
                new CultureInfoInternal("sah-RU", "Sakha (Russia)", true),
                new CultureInfoInternal("sa-IN", "Sanskrit (India)", true),
                new CultureInfoInternal("se-FI", "Sami, Northern (Finland)", true),
                new CultureInfoInternal("se-NO", "Sami, Northern (Norway)", true),
                new CultureInfoInternal("se-SE", "Sami, Northern (Sweden)", true),
                new CultureInfoInternal("si-LK", "Sinhala (Sri Lanka)", true),
                new CultureInfoInternal("sk-SK", "Slovak (Slovakia)", true),
                new CultureInfoInternal("sl-SI", "Slovenian (Slovenia)", true),
                new CultureInfoInternal("sma-NO", "Sami, Southern (Norway)", true),
                new CultureInfoInternal("sma-SE", "Sami, Southern (Sweden)", true),
                new CultureInfoInternal("smj-NO", "Sami, Lule (Norway)", true),
                new CultureInfoInternal("smj-SE", "Sami, Lule (Sweden)", true),
                new CultureInfoInternal("smn-FI", "Sami, Inari (Finland)", true),
                new CultureInfoInternal("sms-FI", "Sami, Skolt (Finland)", true),
                new CultureInfoInternal("sq-AL", "Albanian (Albania)", true),
                new CultureInfoInternal("sr-Cyrl-BA", "Serbian (Cyrillic, Bosnia and Herzegovina)", true),
                new CultureInfoInternal("sr-Cyrl-CS", "Serbian (Cyrillic, Serbia and Montenegro (Former))", true),
                new CultureInfoInternal("sr-Cyrl-ME", "Serbian (Cyrillic, Montenegro)", true),
                new CultureInfoInternal("sr-Cyrl-RS", "Serbian (Cyrillic, Serbia)", true),
                new CultureInfoInternal("sr-Latn-BA", "Serbian (Latin, Bosnia and Herzegovina)", true),
                new CultureInfoInternal("sr-Latn-CS", "Serbian (Latin, Serbia and Montenegro (Former))", true),
                new CultureInfoInternal("sr-Latn-ME", "Serbian (Latin, Montenegro)", true),
                new CultureInfoInternal("sr-Latn-RS", "Serbian (Latin, Serbia)", true),
                new CultureInfoInternal("sv-FI", "Swedish (Finland)", true),
                new CultureInfoInternal("sv-SE", "Swedish (Sweden)", true),
                new CultureInfoInternal("sw-KE", "Kiswahili (Kenya)", true),
                new CultureInfoInternal("syr-SY", "Syriac (Syria)", true),
                new CultureInfoInternal("ta-IN", "Tamil (India)", true),
                new CultureInfoInternal("te-IN", "Telugu (India)", true),
                new CultureInfoInternal("tg-Cyrl-TJ", "Tajik (Cyrillic, Tajikistan)", true),
                new CultureInfoInternal("tk-TM", "Turkmen (Turkmenistan)", true),
                new CultureInfoInternal("tn-ZA", "Setswana (South Africa)", true),
                new CultureInfoInternal("tr-TR", "Turkish (Turkey)", true),
                new CultureInfoInternal("tt-RU", "Tatar (Russia)", true),
                new CultureInfoInternal("tzm-Latn-DZ", "Central Atlas Tamazight (Latin, Algeria)", true),
                new CultureInfoInternal("ug-CN", "Uyghur (China)", true),
                new CultureInfoInternal("uk-UA", "Ukrainian (Ukraine)", true),
                new CultureInfoInternal("ur-PK", "Urdu (Pakistan)", true),
                new CultureInfoInternal("uz-Cyrl-UZ", "Uzbek (Cyrillic, Uzbekistan)", true),
                new CultureInfoInternal("uz-Latn-UZ", "Uzbek (Latin, Uzbekistan)", true),
                new CultureInfoInternal("vi-VN", "Vietnamese (Vietnam)", true),
                new CultureInfoInternal("wo-SN", "Wolof (Senegal)", true),
                new CultureInfoInternal("xh-ZA", "isiXhosa (South Africa)", true),
                new CultureInfoInternal("zh-CN", "Chinese (Simplified, China)", true),
                new CultureInfoInternal("zh-HK", "Chinese (Traditional, Hong Kong SAR)", true),
                new CultureInfoInternal("zh-MO", "Chinese (Traditional, Macao SAR)", true),
                new CultureInfoInternal("zh-SG", "Chinese (Simplified, Singapore)", true),
                new CultureInfoInternal("zh-TW", "Chinese (Traditional, Taiwan)", true),
                new CultureInfoInternal("zu-ZA", "isiZulu (South Africa)", true)
            }.ToDictionary(c => c.Name, c => c);
        }

        /// <summary>
        /// Writes the two flags onto a loaded culture row and saves it only when at least one value
        /// changed, so reconciling an up-to-date table issues no saves. For example, a row with
        /// IsSpecific true and IsRelevant true called with (true, true) is not saved, while a call
        /// with (false, false) sets both flags and saves once.
        /// </summary>
        private static void UpdateCultureInfo(DataContext context, dynamic cultureInfo, bool isSpecific, bool isRelevant) {
            // Tracks whether either flag changed, so that one or two assignments still lead to a
            // single SaveObject call.
            bool changed = false;

            if (cultureInfo.IsSpecific != isSpecific) {
                cultureInfo.IsSpecific = isSpecific;
                changed = true;
            }

            if (cultureInfo.IsRelevant != isRelevant) {
                cultureInfo.IsRelevant = isRelevant;
                changed = true;
            }


            if (changed) {
                context.SaveObject(cultureInfo);
            }
        }

        /// <summary>
        /// Holds one listed culture: its name, its English display name and whether it is specific.
        /// The values are set only through the constructor and are read-only afterwards.
        /// </summary>
        private class CultureInfoInternal {
            public CultureInfoInternal(string name, string englishName, bool specific) {
                this.Name = name;
                this.EnglishName = englishName;
                this.IsSpecific = specific;
            }

            /// <summary>
            /// Name is both the dictionary key in GetRelevantCultureInfo and the value compared
            /// with the stored APP_CultureInfoName.
            /// </summary>
            public string Name { get; private set; }
            public string EnglishName { get; private set; }
            public bool IsSpecific { get; private set; }
        }
    }
}
