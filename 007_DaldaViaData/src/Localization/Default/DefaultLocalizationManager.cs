/*
 * Holds a business data model's translations in memory and answers display-name,
 * back-reference-name, permission-message, validation-message and generic-text lookups.
 * PrepareLocalizations or PrepareLocalizationsAsync must run first: it builds the
 * culture-to-fallback map, sets the default culture from the model, and loads the application and
 * user translation columns of every APP_CultureInfo row into one DefaultLocalizer. Each lookup
 * walks the fallback map from the requested culture, then tries the default culture, then defers
 * to the base NameLocalizer. The static methods read and write the two JSON columns for a data
 * context, and each is guarded by the same model check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Localization.Default
{
    public class DefaultLocalizationManager : NameLocalizer
    {
        /// <summary>
        /// Loaded translations; PrepareLocalizations replaces the whole object rather than merging
        /// into it.
        /// </summary>
        private DefaultLocalizer localizer;
        /// <summary>
        /// Maps a culture name to the culture to try next, for example "de-AT" to "de"; a culture
        /// with no key ends the chain.
        /// </summary>
        private Dictionary<string, string> fallbackCultures;
        /// <summary>
        /// Used only when the whole fallback chain fails; SetFallbackCultures overwrites it when
        /// the model defines a default culture.
        /// </summary>
        private string defaultCulture = "en"; // Initialize with default culture

        /// <summary>
        /// Starts with no translations and an empty fallback map, so every lookup goes to the base
        /// class until translations are loaded.
        /// </summary>
        public DefaultLocalizationManager()
        {
            localizer = new DefaultLocalizer();
            fallbackCultures = new Dictionary<string, string>();
        }

        /// <summary>
        /// Takes an already built localizer and fallback map, keeping both objects by reference
        /// without loading anything from a database.
        /// </summary>
        public DefaultLocalizationManager(DefaultLocalizer localizer, Dictionary<string, string> fallbackCultures)
        {
            this.localizer = localizer;
            this.fallbackCultures = fallbackCultures;
        }

        /// <summary>
        /// Names of the two APP_CultureInfo properties that hold the UTF-8 JSON payloads; the user
        /// column is written by the user save methods and the predefined column by the application
        /// save methods.
        /// </summary>
        private static readonly string UserLocalizations = "APP_UserDefinedDataModelLocalization";
        private static readonly string ApplicationLocalizations = "APP_PredefinedDataModelLocalization";

        /// <summary>
        /// Persists user translations, rewriting the stored column only for cultures the visitor
        /// reports as dirty.
        /// </summary>
        public static void SaveDirtyUserLocalizations(IDataContext dataContext, DefaultLocalizer localizations)
        {
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                // The translations already stored are merged into the passed localizer first, so
                // the per-culture JSON written below comes from the merged content of that
                // localizer.
                DefaultLocalizer oldLocalizations = GetUserLocalizations(dataContext);
                localizations.MergeFrom(oldLocalizations);

                CollectDirtyCulturesVisitor dirtyCultureCollector = new CollectDirtyCulturesVisitor();
                localizations.Accept(dirtyCultureCollector);

                // Each dirty culture is written separately, because each APP_CultureInfo row
                // stores the translations of only its own culture.
                foreach (string culture in dirtyCultureCollector.DirtyCultures)
                {
                    SaveUserLocalization(dataContext, culture, localizations);
                }
            }
            else
            {
                Logger.Write(LogLevel.Warning, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Empties the user translation column by writing an empty localizer for each culture. When
        /// cultures is null, it clears every culture that currently has stored user translations;
        /// an empty sequence clears nothing.
        /// </summary>
        public static void ClearUserLocalizations(IDataContext dataContext, IEnumerable<string> cultures = null)
        {
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                cultures = cultures ?? GetUserLocalizations(dataContext).Cultures;
                foreach (string culture in cultures)
                {
                    SaveUserLocalization(dataContext, culture, new DefaultLocalizer());
                }
            }
            else
            {
                Logger.Write(LogLevel.Warning, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Same flow as SaveDirtyUserLocalizations, applied to the predefined application column.
        /// </summary>
        public static void SaveDirtyApplicationLocalizations(IDataContext dataContext, DefaultLocalizer localizations)
        {
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                DefaultLocalizer oldLocalizations = GetApplicationLocalizations(dataContext);
                localizations.MergeFrom(oldLocalizations);

                CollectDirtyCulturesVisitor dirtyCultureCollector = new CollectDirtyCulturesVisitor();
                localizations.Accept(dirtyCultureCollector);

                foreach (string culture in dirtyCultureCollector.DirtyCultures)
                {
                    SaveApplicationLocalization(dataContext, culture, localizations);
                }
            }
            else
            {
                Logger.Write(LogLevel.Warning, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Blocks on the async loader and reads only the application column; it returns an empty
        /// localizer when the model lacks the localization properties.
        /// </summary>
        public static DefaultLocalizer GetApplicationLocalizations(IDataContext dataContext)
        {
            return DaldaVia.Common.TaskExtensions.RunSync(() => GetLocalizationsAsync(dataContext, new[] { ApplicationLocalizations }));
        }

        /// <summary>
        /// Blocks on the async loader and reads only the user column.
        /// </summary>
        public static DefaultLocalizer GetUserLocalizations(IDataContext dataContext)
        {
            return DaldaVia.Common.TaskExtensions.RunSync(() => GetLocalizationsAsync(dataContext, new[] { UserLocalizations }));
        }

        /// <summary>
        /// Completes the map with entries derived from the platform's culture list. It mutates and
        /// returns the passed dictionary, and entries that are already present are never
        /// overwritten.
        /// </summary>
        public static Dictionary<string, string> BuildFallbackChain(Dictionary<string, string> fallbackCultures, HashSet<string> allRelevantCultures, string mainFallback)
        {
            // The map contains:
            // Key: specific culture
            // Value: its parent culture

            foreach (CultureInfo defaultCulture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                // Culture Fallback key/value for specific cultures with a known/relevant parent cultures
                if (defaultCulture.Parent != null &&
                    allRelevantCultures.Contains(defaultCulture.Parent.Name) &&
                    !fallbackCultures.ContainsKey(defaultCulture.Name))
                {
                    // For example, when "de" is relevant and the map has no "de-AT", it adds
                    // "de-AT" → "de"; a model-defined "de-AT" → "en" is kept.
                    fallbackCultures.Add(defaultCulture.Name, defaultCulture.Parent.Name);
                }
            }

            return fallbackCultures;
        }

        [Obsolete()]
        public static Tuple<string, IEnumerable<QueryParameter>> BuildCultureFilterAndParams(IEnumerable<string> cultures)
        {
            List<string> filter = new List<string>();
            List<QueryParameter> parameters = new List<QueryParameter>();
            int i = 0;
            foreach (string culture in cultures)
            {
                string paramName = "@ShortName" + i;
                filter.Add($"C.APP_CultureInfoName = {paramName}");
                parameters.Add(new QueryParameter(paramName, culture));
                i++;
            }
            return new Tuple<string, IEnumerable<QueryParameter>>($"From C In APP_CultureInfo Where {string.Join(" Or ", filter)} Select C", parameters);
        }

        public override string GetLocalizedFriendlyName(ModelElement elementToTranslate, CultureInfo targetCulture)
        {
            // The visitor finds the StringLocalizer for the element in the loaded translations; a
            // null FriendlyName means no entry exists for it.
            LocalizationVisitor visitor = new LocalizationVisitor(localizer);
            elementToTranslate.Accept(visitor);
            if (visitor.FriendlyName != null)
            {
                string result;
                if (TryGetValueAlongFallbackChain(visitor.FriendlyName, out result, targetCulture.Name))
                {
                    return result;
                }
                else
                {
                    // No translation available for targetculture, nor for fallback cultures
                    // Return translation for default culture
                    LocalizedString defaultLocalization;
                    // Second attempt with the model's default culture, for cultures whose chain
                    // never reaches it.
                    if (visitor.FriendlyName.TryGetLocalization(defaultCulture, out defaultLocalization))
                    {
                        return defaultLocalization.Text;
                    }
                }
            }
            // Reached when there is no entry, or when neither the chain nor the default culture
            // has text.
            return base.GetLocalizedFriendlyName(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Back-reference names are looked up by path: the name of the owning entity, then the
        /// relation name, within the entity's relation localizers.
        /// </summary>
        public override string GetLocalizedBackReferenceFriendlyName(Relation elementToTranslate, CultureInfo targetCulture)
        {
            ModelEntityBase parentEntityType = elementToTranslate.Parent as ModelEntityBase;
            // A relation whose parent is not a ModelEntityBase has no path to its translations and
            // goes straight to the base class.
            if (parentEntityType != null)
            {
                EntityLocalizer parentEntityLocalizer;
                if (localizer.Entities.TryGetLocalizer(parentEntityType.Name, out parentEntityLocalizer))
                {
                    RelationLocalizer relationLocalizer;
                    if (parentEntityLocalizer.Relations.TryGetLocalizer(elementToTranslate.Name, out relationLocalizer))
                    {
                        string result;
                        if (TryGetValueAlongFallbackChain(relationLocalizer.BackReferenceFriendlyName, out result, targetCulture.Name))
                        {
                            return result;
                        }
                        else
                        {
                            // No translation available for targetculture, nor for fallback cultures
                            // Return translation for default culture
                            LocalizedString defaultLocalization;
                            if (relationLocalizer.BackReferenceFriendlyName.TryGetLocalization(defaultCulture, out defaultLocalization))
                            {
                                return defaultLocalization.Text;
                            }
                        }
                    }
                }
            }

            return base.GetLocalizedBackReferenceFriendlyName(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Same three-step resolution as the friendly-name lookup, using the permission's Message
        /// localizer found by the visitor.
        /// </summary>
        public override string GetLocalizedMessage(Permission elementToTranslate, CultureInfo targetCulture)
        {
            LocalizationVisitor visitor = new LocalizationVisitor(localizer);
            elementToTranslate.Accept(visitor);
            if (visitor.Message != null)
            {
                string result;
                if (TryGetValueAlongFallbackChain(visitor.Message, out result, targetCulture.Name))
                {
                    return result;
                }
                else
                {
                    // No translation available for targetculture, nor for fallback cultures
                    // Return translation for default culture
                    LocalizedString defaultLocalization;
                    if (visitor.Message.TryGetLocalization(defaultCulture, out defaultLocalization))
                    {
                        return defaultLocalization.Text;
                    }
                }
            }

            return base.GetLocalizedMessage(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Validation messages are found by entity name, then rule name, like back-reference names,
        /// and resolve through the chain, then the default culture, then the base class.
        /// </summary>
        public override string GetLocalizedMessage(ValidationRule elementToTranslate, CultureInfo targetCulture)
        {
            ModelEntityBase parentEntityType = elementToTranslate.Parent as ModelEntityBase;
            if (parentEntityType != null)
            {
                EntityLocalizer parentEntityLocalizer;
                if (localizer.Entities.TryGetLocalizer(parentEntityType.Name, out parentEntityLocalizer))
                {
                    ValidationRuleLocalizer validationRuleLocalizer;
                    if (parentEntityLocalizer.ValidationRules.TryGetLocalizer(elementToTranslate.Name, out validationRuleLocalizer))
                    {
                        string result;
                        if (TryGetValueAlongFallbackChain(validationRuleLocalizer.ErrorMessage, out result, targetCulture.Name))
                        {
                            return result;
                        }
                        else
                        {
                            // No translation available for targetculture, nor for fallback cultures
                            // Return translation for default culture
                            LocalizedString defaultLocalization;
                            if (validationRuleLocalizer.ErrorMessage.TryGetLocalization(defaultCulture, out defaultLocalization))
                            {
                                return defaultLocalization.Text;
                            }
                        }
                    }
                }
            }

            return base.GetLocalizedMessage(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Generic texts are keyed by the constant identifier alone; defaultText is only forwarded
        /// to the base class.
        /// </summary>
        public override string GetLocalizedText(string textConstantIdentifier, CultureInfo targetCulture, string defaultText = null)
        {
            StringLocalizer loc;
            if (localizer.GenericKeys.TryGetLocalizer(textConstantIdentifier, out loc))
            {
                string result;
                if (TryGetValueAlongFallbackChain(loc, out result, targetCulture.Name))
                {
                    return result;
                }
                else
                {
                    // No translation available for targetculture, nor for fallback cultures
                    // Return translation for default culture
                    LocalizedString defaultLocalization;
                    if (loc.TryGetLocalization(defaultCulture, out defaultLocalization))
                    {
                        return defaultLocalization.Text;
                    }
                }
            }

            return base.GetLocalizedText(textConstantIdentifier, targetCulture, defaultText);
        }

        /// <summary>
        /// The fallback map and default culture must be set before the translations are swapped in,
        /// so lookups made afterwards use both. This synchronous variant blocks on the async
        /// loader.
        /// </summary>
        public override void PrepareLocalizations(IDataContext dataContext)
        {
            SetFallbackCultures(dataContext);
            // Both columns are read into one localizer, the application column first and then the
            // user column for each row.
            localizer = DaldaVia.Common.TaskExtensions.RunSync(() => GetLocalizationsAsync(dataContext, new[] { ApplicationLocalizations, UserLocalizations }));
        }

        public async override Task PrepareLocalizationsAsync(IDataContext dataContext)
        {
            SetFallbackCultures(dataContext);
            localizer = await GetLocalizationsAsync(dataContext, new[] { ApplicationLocalizations, UserLocalizations });
        }

        /// <summary>
        /// Builds the fallback map from the model: each culture that declares a FallbackCulture
        /// maps to it, and every model culture counts as relevant for the platform-derived parent
        /// entries.
        /// </summary>
        public void SetFallbackCultures(IDataContext dataContext)
        {
            Dictionary<string, string> mapping = null;
            HashSet<string> allRelevantCultures = new HashSet<string>();

            // Without the localization properties the map stays empty and the relevant set stays
            // empty, so BuildFallbackChain adds nothing and every chain stops at the requested
            // culture.
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                Culture defaultModelCulture = dataContext.Model.GetDefaultCulture();
                if (defaultModelCulture != null)
                {
                    this.defaultCulture = defaultModelCulture.NonPrefixedName;
                }

                // ToDictionary throws if two cultures share a NonPrefixedName.
                mapping = dataContext.Model.Cultures.Where(x => x.FallbackCulture != null)
                                                    .ToDictionary(x => x.NonPrefixedName, x => x.FallbackCulture.NonPrefixedName);
                foreach (string culture in dataContext.Model.Cultures.Select(x => x.NonPrefixedName))
                {
                    allRelevantCultures.Add(culture);
                }
            }

            fallbackCultures = BuildFallbackChain(mapping ?? new Dictionary<string, string>(), allRelevantCultures, defaultCulture);
        }

        /// <summary>
        /// Replaces the fallback map as given, without BuildFallbackChain and without changing
        /// defaultCulture, then reloads both translation columns.
        /// </summary>
        internal void SetFallbackCultures(IDataContext context, Dictionary<string, string> fb)
        {
            fallbackCultures = fb;
            localizer = DaldaVia.Common.TaskExtensions.RunSync(() => GetLocalizationsAsync(context, new[] { ApplicationLocalizations, UserLocalizations }));
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by the caller affect later lookups.
        /// </summary>
        internal Dictionary<string, string> GetFallbackCultures()
        {
            return fallbackCultures;
        }

        /// <summary>
        /// Every load and save depends on this: the model must have an APP_CultureInfo entity
        /// carrying both JSON properties.
        /// </summary>
        private static bool CheckDataModelLocalizationPropertyIsAvailable(Model model)
        {
            ModelEntityBase entity = null;
            return model.Entities.TryGetValue("APP_CultureInfo", out entity) &&
                   (entity.Properties.Contains(ApplicationLocalizations) && entity.Properties.Contains(UserLocalizations));
        }

        private static void SaveApplicationLocalization(IDataContext dataContext, string culture, DefaultLocalizer localizer)
        {
            SaveLocalization(dataContext, culture, localizer, ApplicationLocalizations);
        }
        private static void SaveUserLocalization(IDataContext dataContext, string culture, DefaultLocalizer localizer)
        {
            SaveLocalization(dataContext, culture, localizer, UserLocalizations);
        }

        /// <summary>
        /// Runs one query for the rows where at least one requested column is set. For both names
        /// the filter is "C.APP_PredefinedDataModelLocalization &lt;&gt; Null Or
        /// C.APP_UserDefinedDataModelLocalization &lt;&gt; Null". Every requested column of each
        /// row is then deserialized into the same localizer. If the check fails or no names are
        /// given, an empty localizer is returned.
        /// </summary>
        private static async Task<DefaultLocalizer> GetLocalizationsAsync(IDataContext dataContext, IEnumerable<string> propertyNames)
        {
            DefaultLocalizer localizer = new DefaultLocalizer();

            //only do this, if the cultureinfo entity is available.
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                // check if not empty
                if (propertyNames.Any())
                {
                    //create filter
                    string filter = string.Join(" Or ", propertyNames.Select(p => string.Format("C.{0} <> Null", p)));

                    //select all APP_CultureInfo's with one of the properties set
                    string query = $"From C In APP_CultureInfo Where {filter} Select C";
                    var cultureInfos = await dataContext.SelectAsync(query).ToList();

                    //deserialize each culture and add it to the localizer
                    foreach (EntityObject cultureInfo in cultureInfos)
                    {
                        foreach (string propertyName in propertyNames)
                        {
                            FetchLocalizationFromCultureInfo(cultureInfo, localizer, propertyName);
                        }
                    }
                }
            }

            // Texts read are stored, not changed: a merge into them takes the source's texts (StringLocalizer.MergeFrom).
            localizer.ClearDirtyFlag();
            return localizer;
        }

        /// <summary>
        /// Skips a column whose value is not a byte array, such as a null one in a row matched only
        /// through the other column; otherwise it decodes UTF-8 JSON and tags it with the row's
        /// APP_CultureInfoName.
        /// </summary>
        private static void FetchLocalizationFromCultureInfo(EntityObject cultureInfo, DefaultLocalizer target, string propertyName)
        {
            //get payload
            byte[] content = cultureInfo.GetMember(propertyName) as byte[];
            if (content != null)
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(content, 0, content.Length));
                DefaultLocalizerJsonSerializer.FromJson(target, json, (string)cultureInfo.GetMember("APP_CultureInfoName"));
            }
        }

        /// <summary>
        /// Finds the APP_CultureInfo row by culture name and overwrites the property with only that
        /// culture's part of the localizer, as UTF-8 JSON. A missing row is logged and skipped, so
        /// saving continues for the other cultures.
        /// </summary>
        private static void SaveLocalization(IDataContext dataContext, string culture, DefaultLocalizer localizer, string propertyName)
        {
            //only do this, if the cultureinfo entity is available.
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                //get entity object
                var entity = dataContext.Select("From C In APP_CultureInfo Where C.APP_CultureInfoName = @ShortName Select C", new[] { new QueryParameter("ShortName", culture) }).FirstOrDefault();
                if (entity != null)
                {
                    //set payload & persist
                    var json = DefaultLocalizerJsonSerializer.ToJson(localizer, culture);
                    entity.SetMember(propertyName, System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(json)));
                    dataContext.SaveObject(entity);
                }
                else
                {
                    var message = "Culture with culture short name '{0}' not found. Not saving localization for that culture.";
                    Logger.Write(LogLevel.Warning, message, culture);
                }
            }
            else
            {
                Logger.Write(LogLevel.Warning, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Retrieves a translation for the given culture (targetCulture), along a fallback chain.
        /// Consists of the target culture and fallback chain cultures going up to main fallback culture
        /// </summary>
        /// <param name="localizer">String localizer containing all translations for at least one main fallback culture</param>
        /// <param name="result">Resulting translation if present in fallback chain</param>
        /// <param name="targetCulture">Culture for which we need a translated value</param>
        /// <returns>True if translation was found along the chain.</returns>
        private bool TryGetValueAlongFallbackChain(StringLocalizer localizer, out string result, string targetCulture)
        {
            // Example: with "de-AT" → "de" and "de" → "en", a request for "de-AT" tries "de-AT",
            // then "de", then "en", and stops when the map has no key for the current culture.
            LocalizedString loc = null;
            string current = targetCulture;
            // A key that maps back to an earlier culture in the chain keeps this loop running, so
            // the map must be acyclic.
            while (!localizer.TryGetLocalization(current, out loc))
            {
                if (!this.fallbackCultures.TryGetValue(current, out current))
                {
                    break;
                }
            }

            // Success is decided by loc being set after the loop, not by the last
            // TryGetLocalization call.
            if (loc != null)
            {
                result = loc.Text;
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
    }
}
