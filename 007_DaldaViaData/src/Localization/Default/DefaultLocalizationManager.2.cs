using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaskExtensions = DaldaVia.Common.TaskExtensions;

namespace DaldaVia.Data.Localization.Default
{
    public class DefaultLocalizationManager : NameLocalizer
    {
        #region Public

        /// <summary>
        /// Save user localization dirty cultures.
        /// </summary>
        /// <param name="dataContext">Data context.</param>
        /// <param name="localizations">Localization.</param>
        /// <remarks>Save changed localized culture and even culture without localization.</remarks>
        public static void SaveDirtyUserLocalizations(IDataContext dataContext, DefaultLocalizer localizations)
        {
            // Without the APP_CultureInfo localization properties nothing is saved; the error is
            // only logged.
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                // Loading and merging the stored cultures first keeps entries in those records
                // that this localizer does not hold, since each save rewrites the whole culture
                // record.
                var storedCultures = GetUserLocalizations(dataContext, localizations.Cultures);
                localizations.MergeFrom(storedCultures);

                // Only cultures with dirty or deleted strings are written back.
                var tempDirty = new CollectDirtyCulturesVisitor();
                localizations.Accept(tempDirty);
                foreach (string culture in tempDirty.DirtyCultures)
                {
                    SaveUserLocalization(dataContext, culture, localizations);
                }
            }
            else
            {
                Logger.Write(LogLevel.Error, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Clear user localization of specific cultures.
        /// </summary>
        /// <param name="dataContext">Data context.</param>
        /// <param name="cultures">If not set, all user localizations culture are clear.</param>
        public static void ClearUserLocalizations(IDataContext dataContext, IEnumerable<string> cultures = null)
        {
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                // Null means every culture present in stored user localizations; each is
                // overwritten with an empty localizer's JSON.
                cultures = cultures ?? GetUserLocalizations(dataContext).Cultures;
                foreach (var culture in cultures)
                {
                    SaveUserLocalization(dataContext, culture, new DefaultLocalizer());
                }
            }
            else
            {
                Logger.Write(LogLevel.Error, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Save application localization dirty cultures.
        /// </summary>
        /// <param name="dataContext">Data context.</param>
        /// <param name="localizations">Localization.</param>
        /// <remarks>Save changed localized culture and even culture without localization.</remarks>
        public static void SaveDirtyApplicationLocalizations(IDataContext dataContext, DefaultLocalizer localizations)
        {
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                var storedCultures = GetApplicationLocalizations(dataContext, localizations.Cultures);
                localizations.MergeFrom(storedCultures);

                var tempDirty = new CollectDirtyCulturesVisitor();
                localizations.Accept(tempDirty);
                foreach (string culture in tempDirty.DirtyCultures)
                {
                    SaveApplicationLocalization(dataContext, culture, localizations);
                }
            }
            else
            {
                Logger.Write(LogLevel.Error, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Get the application localization of specific cultures.
        /// </summary>
        /// <param name="dataContext">Data context.</param>
        /// <param name="cultures">Cultures to get.</param>
        /// <returns>A localizer with the cultures localization.</returns>
        public static DefaultLocalizer GetApplicationLocalizations(IDataContext dataContext, IEnumerable<string> cultures)
        {
            return TaskExtensions.RunSync(() => GetLocalizationsAsync(dataContext, cultures, new[] { APPLICATION_LOCALIZATIONS_PROPERTY }));
        }

        /// <summary>
        /// Get application localizations.
        /// </summary>
        /// <param name="dataContext">Datacontext</param>
        /// <returns>Localizer with localizations</returns>
        public static DefaultLocalizer GetApplicationLocalizations(IDataContext dataContext)
        {
            // Loads every culture defined in the model.
            return GetApplicationLocalizations(dataContext, dataContext.Model.Cultures.Select(x => x.NonPrefixedName));
        }

        /// <summary>
        /// Get user localization of specific cultures.
        /// </summary>
        /// <param name="dataContext">Data context.</param>
        /// <param name="cultures">Cultures to get.</param>
        /// <returns>A localizer with the cultures localization.</returns>
        public static DefaultLocalizer GetUserLocalizations(IDataContext dataContext, IEnumerable<string> cultures)
        {
            return TaskExtensions.RunSync(() => GetLocalizationsAsync(dataContext, cultures, new[] { USER_LOCALIZATIONS_PROPERTY }));
        }

        /// <summary>
        /// Get User localizations
        /// </summary>
        /// <param name="dataContext">Datacontext</param>
        /// <returns>Return user localziations</returns>
        public static DefaultLocalizer GetUserLocalizations(IDataContext dataContext)
        {
            return GetUserLocalizations(dataContext, dataContext.Model.Cultures.Select(x => x.NonPrefixedName));
        }

        /// <summary>
        /// Build fallback chain of specific culture.
        /// </summary>
        /// <param name="culture">Specific culture.</param>
        /// <param name="mainFallback">Main fallback culture.</param>
        /// <returns>Fallback chain of culture with their fallback culture.</returns>
        public static Dictionary<string, string> BuildFallbackChain(string culture, Dictionary<string, string> fallbackCultures, string mainFallback)
        {
            var cultures = new List<string>();
            // CreateSpecificCulture turns a neutral name such as "de" into a specific one such as
            // "de-DE", so the chain starts at the most specific culture.
            var cultureToPrepare = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            // Walks up parents until a culture has a configured fallback or the invariant root is
            // reached (the invariant culture is its own parent). Example: "de-AT" adds "de-AT",
            // then stops at "de" if "de" has a fallback.
            while (cultureToPrepare != null && cultureToPrepare != cultureToPrepare.Parent && !fallbackCultures.ContainsKey(cultureToPrepare.Name))
            {
                if (!string.IsNullOrEmpty(cultureToPrepare.Name))
                {
                    cultures.Add(cultureToPrepare.Name);
                }
                cultureToPrepare = cultureToPrepare.Parent;
            }
            // Only a culture that stopped the walk because it has a configured fallback gets its
            // fallback chain appended; reaching the invariant root skips this.
            if (cultureToPrepare != null && cultureToPrepare != CultureInfo.InvariantCulture)
            {
                var cultureFallback = cultureToPrepare.Name;
                cultures.Add(cultureFallback);
                // Follows configured fallbacks; a cycle in fallbackCultures would make this loop
                // endless, since nothing detects repeats.
                while (cultureFallback != null && fallbackCultures.TryGetValue(cultureFallback, out cultureFallback))
                {
                    if (!string.IsNullOrEmpty(cultureFallback))
                    {
                        cultures.Add(cultureFallback);
                    }
                }
            }
            // The model default culture ends the chain unless already in it.
            if (!string.IsNullOrEmpty(mainFallback) && !cultures.Contains(mainFallback))
            {
                cultures.Add(mainFallback);
            }
            // The list is turned into culture -> next culture links. Example: [de-AT, de, en]
            // gives {de-AT: de, de: en}. A one-element list gives an empty dictionary.
            var cultureFallbackChain = new Dictionary<string, string>();
            var source = cultures.FirstOrDefault();
            for (var i = 1; i < cultures.Count; i++)
            {
                // Add throws if a culture appears twice in the list, which can happen when the
                // fallback walk repeats one.
                cultureFallbackChain.Add(source, cultures[i]);
                source = cultures[i];
            }
            return cultureFallbackChain;
        }

        /// <summary>
        /// Build culture filter and parameters for localization query.
        /// </summary>
        /// <param name="cultures">Cultures</param>
        /// <returns>Query and parameters filtering the cultures.</returns>
        public static Tuple<string, IEnumerable<QueryParameter>> BuildCultureFilterAndParams(IEnumerable<string> cultures)
        {
            var cultureFilters = new List<string>();
            var parameters = new List<QueryParameter>();
            var index = 0;
            foreach (var culture in cultures)
            {
                // Each culture gets its own numbered parameter so the values are never spliced
                // into the query text.
                var parameterName = $"@ShortName{index}";
                cultureFilters.Add($"C.APP_CultureInfoName = {parameterName}");
                parameters.Add(new QueryParameter(parameterName, culture));
                index++;
            }
            // An empty culture list produces a Where clause with nothing after it;
            // GetLocalizationsAsync avoids calling this when there are no cultures.
            return new Tuple<string, IEnumerable<QueryParameter>>(
                $"From C In APP_CultureInfo Where {string.Join(" Or ", cultureFilters)} Select C",
                parameters);
        }

        /// <summary>
        /// Set fallback of cultures.
        /// </summary>
        /// <param name="context">Data context.</param>
        /// <param name="fb">Dictionary of culture and their fallback.</param>
        public void SetFallbackCultures(IDataContext context, Dictionary<string, string> fb)
        {
            fallbackCultures = fb;

            // Loads both application and user localizations for every culture appearing as key or
            // value of the chain.
            localizer = TaskExtensions.RunSync(() => GetLocalizationsAsync(context, fb.Keys.Union(fb.Values), new[] { APPLICATION_LOCALIZATIONS_PROPERTY, USER_LOCALIZATIONS_PROPERTY }));

        }
        #endregion

        #region NameLocalizer overrides
        /// <summary>
        /// Get localized friendly name from DefaultLocalizer.
        /// </summary>
        /// <param name="elementToTranslate">Element to localize.</param>
        /// <param name="targetCulture">Target  culture to localize</param>
        /// <returns>Localized friendly name.</returns>
        public override string GetLocalizedFriendlyName(ModelElement elementToTranslate, CultureInfo targetCulture)
        {
            // The visitor finds the localizer matching the element; FriendlyName stays null when
            // there is none.
            var visitor = new LocalizationVisitor(localizer);
            elementToTranslate.Accept(visitor);
            string localization;
            if (visitor.FriendlyName != null)
            {
                // The chain lookup is tried first; the default culture is a separate last try
                // because the chain may not contain it.
                if (this.TryGetValueAlongFallbackChain(visitor.FriendlyName, out localization, targetCulture.Name))
                {
                    return localization;
                }
                if (visitor.FriendlyName.TryGetLocalization(defaultCulture, out var defaultCultueLocalization))
                {
                    return defaultCultueLocalization.Text;
                }
            }
            return base.GetLocalizedFriendlyName(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Get localized reference friendly name from DefaultLocalizer.
        /// </summary>
        /// <param name="elementToTranslate">Element to localize.</param>
        /// <param name="targetCulture">Target  culture to localize</param>
        /// <returns>Localized reference friendly name.</returns>
        public override string GetLocalizedBackReferenceFriendlyName(Relation elementToTranslate, CultureInfo targetCulture)
        {
            // Relations are looked up under their parent entity, so a relation without a
            // ModelEntityBase parent falls back to the invariant name.
            var parent = elementToTranslate.Parent as ModelEntityBase;
            if (parent != null && localizer.Entities.TryGetLocalizer(parent.Name, out var entityLocalizer))
            {
                if (entityLocalizer.Relations.TryGetLocalizer(elementToTranslate.Name, out var relationLocalizer))
                {
                    string localization;
                    if (this.TryGetValueAlongFallbackChain(relationLocalizer.BackReferenceFriendlyName, out localization, targetCulture.Name))
                    {
                        return localization;
                    }
                    if (relationLocalizer.BackReferenceFriendlyName.TryGetLocalization(defaultCulture, out var defaultCultueLocalization))
                    {
                        return defaultCultueLocalization.Text;
                    }
                }
            }
            return base.GetLocalizedBackReferenceFriendlyName(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Get localized message from DefaultLocalizer.
        /// </summary>
        /// <param name="elementToTranslate">Element to localize.</param>
        /// <param name="targetCulture">Target  culture to localize</param>
        /// <returns>Localized message.</returns>
        public override string GetLocalizedMessage(Permission elementToTranslate, CultureInfo targetCulture)
        {
            var visitor = new LocalizationVisitor(localizer);
            elementToTranslate.Accept(visitor);
            string localization;
            if (visitor.Message != null)
            {
                if (this.TryGetValueAlongFallbackChain(visitor.Message, out localization, targetCulture.Name))
                {
                    return localization;
                }
                if (visitor.Message.TryGetLocalization(defaultCulture, out var defaultCultueLocalization))
                {
                    return defaultCultueLocalization.Text;
                }
            }
            return base.GetLocalizedMessage(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Get localized message from DefaultLocalizer.
        /// </summary>
        /// <param name="elementToTranslate">Element to localize.</param>
        /// <param name="targetCulture">Target  culture to localize</param>
        /// <returns>Localized message.</returns>
        public override string GetLocalizedMessage(ValidationRule elementToTranslate, CultureInfo targetCulture)
        {
            var parent = elementToTranslate.Parent as ModelEntityBase;
            if (parent != null && localizer.Entities.TryGetLocalizer(parent.Name, out var entityLocalizer))
            {
                if (entityLocalizer.ValidationRules.TryGetLocalizer(elementToTranslate.Name, out var validationRuleLocalizer))
                {
                    string localization;
                    if (this.TryGetValueAlongFallbackChain(validationRuleLocalizer.ErrorMessage, out localization, targetCulture.Name))
                    {
                        return localization;
                    }
                    if (validationRuleLocalizer.ErrorMessage.TryGetLocalization(defaultCulture, out var defaultCultueLocalization))
                    {
                        return defaultCultueLocalization.Text;
                    }
                }
            }
            return base.GetLocalizedMessage(elementToTranslate, targetCulture);
        }

        /// <summary>
        /// Get localized text constant description from DefaultLocalizer
        /// </summary>
        /// <param name="textConstantIdentifier">Name of text constant to localize.</param>
        /// <param name="targetCulture">Target  culture to localize</param>
        /// <param name="defaultText">Default text</param>
        /// <returns>Localized text constant description.</returns>
        public override string GetLocalizedText(string textConstantIdentifier, CultureInfo targetCulture, string defaultText = null)
        {
            // Text constants are looked up by identifier among the generic keys.
            if (localizer.GenericKeys.TryGetLocalizer(textConstantIdentifier, out var stringLocalizer))
            {
                string localization;
                if (this.TryGetValueAlongFallbackChain(stringLocalizer, out localization, targetCulture.Name))
                {
                    return localization;
                }
                if (stringLocalizer.TryGetLocalization(defaultCulture, out var defaultCultueLocalization))
                {
                    return defaultCultueLocalization.Text;
                }
            }
            return base.GetLocalizedText(textConstantIdentifier, targetCulture, defaultText);
        }
        #endregion

        #region NameLocalizer extended methods.
        /// <summary>
        /// Load localizations for specific datacontext.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        public override void PrepareLocalizations(IDataContext dataContext)
        {
            // The chain must be built first, since it decides which cultures are loaded.
            this.SetFallbackCultures(dataContext);
            var culturesToLoad = fallbackCultures.Keys.Union(fallbackCultures.Values).ToArray();
            localizer = TaskExtensions.RunSync(() => GetLocalizationsAsync(dataContext, culturesToLoad, new[] { APPLICATION_LOCALIZATIONS_PROPERTY, USER_LOCALIZATIONS_PROPERTY }));
        }

        /// <summary>
        /// Load localizations for specific datacontext.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        public override async Task PrepareLocalizationsAsync(IDataContext dataContext)
        {
            this.SetFallbackCultures(dataContext);
            var culturesToLoad = fallbackCultures.Keys.Union(fallbackCultures.Values).ToArray();
            localizer = await GetLocalizationsAsync(dataContext, culturesToLoad, new[] { APPLICATION_LOCALIZATIONS_PROPERTY, USER_LOCALIZATIONS_PROPERTY });
        }

        /// <summary>
        /// Set fallback of cultures for specific datacontext.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        public void SetFallbackCultures(IDataContext dataContext)
        {
            // "en" is used when the current user has no culture relation or name.
            var culture = "en";
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                if (dataContext.Environment != null
                    && dataContext.Environment.CurrentUser != null
                    && dataContext.Environment.CurrentUser.Entity.Relations.Contains("APP_CultureInfo"))
                {
                    var cultureInfo = dataContext.Environment.CurrentUser.GetMember("APP_CultureInfo") as EntityObject;
                    if (cultureInfo != null && cultureInfo.Entity.Properties.Contains("APP_CultureInfoName"))
                    {
                        culture = (string)cultureInfo.GetMember("APP_CultureInfoName");
                    }
                }

                // Only cultures with a fallback enter the map; the value is the fallback's name.
                var fallbacks = dataContext.Model.Cultures
                    .Where(x => x.FallbackCulture != null)
                    .ToDictionary(x => x.NonPrefixedName, x => x.FallbackCulture?.NonPrefixedName);
                var modelDefaultCulture = dataContext.Model.GetDefaultCulture();
                if (modelDefaultCulture != null)
                {
                    defaultCulture = modelDefaultCulture.NonPrefixedName;
                }
                // The requested culture is taken from the current user, not from the target
                // culture passed to lookups, so lookups for other cultures rely on those cultures
                // being in this chain.
                fallbackCultures = BuildFallbackChain(culture, fallbacks, modelDefaultCulture?.NonPrefixedName);
            }
            else
            {
                // Without localization support the chain is only the culture itself with a null
                // fallback.
                fallbackCultures = new Dictionary<string, string>
                {
                    {culture, null}
                };
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Check if the datacontext has the needed properties for localization. If not, localization can not be done.
        /// </summary>
        /// <param name="model">Datacontext model</param>
        /// <returns>If has the properties of not.</returns>
        private static bool CheckDataModelLocalizationPropertyIsAvailable(Model model)
        {
            ModelEntityBase entity;

            return model.Entities.TryGetValue("APP_CultureInfo", out entity)
                    && entity.Properties.Contains(APPLICATION_LOCALIZATIONS_PROPERTY)
                    && entity.Properties.Contains(USER_LOCALIZATIONS_PROPERTY);
        }

        /// <summary>
        /// Save application localization.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        /// <param name="culture">Culture to save.</param>
        /// <param name="localizer">Localization</param>
        private static void SaveApplicationLocalization(IDataContext dataContext, string culture, DefaultLocalizer localizer)
        {
            SaveLocalization(dataContext, culture, localizer, APPLICATION_LOCALIZATIONS_PROPERTY);
        }

        /// <summary>
        /// Save user localization.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        /// <param name="culture">Culture to save.</param>
        /// <param name="localizer">Localization</param>
        private static void SaveUserLocalization(IDataContext dataContext, string culture, DefaultLocalizer localizer)
        {
            SaveLocalization(dataContext, culture, localizer, USER_LOCALIZATIONS_PROPERTY);
        }

        /// <summary>
        /// Get specific localization from cultures.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        /// <param name="cultures">Cultures to load.</param>
        /// <param name="propertyNames">Names of properties containing localization data.</param>
        /// <returns>Localizer containing localizations of cultures.</returns>
        private static async Task<DefaultLocalizer> GetLocalizationsAsync(IDataContext dataContext, IEnumerable<string> cultures, IEnumerable<string> propertyNames)
        {
            var localizer = new DefaultLocalizer();
            // Nothing is queried for an empty culture list, which keeps
            // BuildCultureFilterAndParams from producing an empty Where clause; the result is then
            // an empty localizer.
            if (cultures.Any() && CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                var filterAndParameters = BuildCultureFilterAndParams(cultures);
                var result = await dataContext.SelectAsync(filterAndParameters.Item1, filterAndParameters.Item2);
                foreach (var culutreInfo in result)
                {
                    // Loading both properties into the same localizer merges application and user
                    // translations for a culture.
                    foreach (var propertyName in propertyNames)
                    {
                        DefaultLocalizationManager.FetchLocalizationFromCultureInfo(culutreInfo, localizer, propertyName);
                    }
                }
            }
            return localizer;
        }

        /// <summary>
        /// Fetch localization from database
        /// </summary>
        /// <param name="cultureInfo">Current culture to fetch localization</param>
        /// <param name="target">Localizer of data</param>
        /// <param name="propertyName">Name of property containing localization data.</param>
        private static void FetchLocalizationFromCultureInfo(EntityObject cultureInfo, DefaultLocalizer target, string propertyName)
        {
            // Stored as UTF-8 JSON bytes; a null property means the culture has nothing stored for
            // it.
            var localization = cultureInfo.GetMember(propertyName) as byte[];
            if (localization != null)
            {
                JObject resourceJson = JObject.Parse(Encoding.UTF8.GetString(localization, 0, localization.Length));
                // Entries are tagged with the record's culture name, not the name used in the
                // query.
                DefaultLocalizerJsonSerializer.FromJson(target, resourceJson, (string)cultureInfo.GetMember("APP_CultureInfoName"));
            }
        }

        /// <summary>
        /// Save culture localization into datacontext.
        /// </summary>
        /// <param name="dataContext">Datacontext.</param>
        /// <param name="culture">Culture to save</param>
        /// <param name="localizer">Localizer containing localization of cultures.</param>
        /// <param name="propertyName">Name of datacontext property to save localization into.</param>
        private static void SaveLocalization(IDataContext dataContext, string culture, DefaultLocalizer localizer, string propertyName)
        {
            if (CheckDataModelLocalizationPropertyIsAvailable(dataContext.Model))
            {
                // A name with no APP_CultureInfo record is logged and skipped, not created.
                var cultureInfo = dataContext.Select("From C In APP_CultureInfo Where C.APP_CultureInfoName = @ShortName Select C", new[] { new QueryParameter("ShortName", culture) }).FirstOrDefault();
                if (cultureInfo != null)
                {
                    // The culture's whole JSON is rewritten from this localizer, so entries it
                    // lacks are lost.
                    var resources = DefaultLocalizerJsonSerializer.ToJson(localizer, culture);
                    cultureInfo.SetMember(propertyName, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(resources)));
                    dataContext.SaveObject(cultureInfo);
                }
                else
                {
                    Logger.Write(LogLevel.Error, "Culture with culture short name '{0}' not found. Not saving localization for that culture.", culture);
                }
            }
            else
            {
                Logger.Write(LogLevel.Error, "DataContext does not support APP_CultureInfo Localization properties");
            }
        }

        /// <summary>
        /// Try to gewt localized value along fallback chain of culture.
        /// </summary>
        /// <param name="localizer">Localizer.</param>
        /// <param name="result">Result of localization search.</param>
        /// <param name="targetCulture">Name of cultures fallback chain to parse.</param>
        /// <returns>If localization is fount at end of fallback chain of culture.</returns>
        private bool TryGetValueAlongFallbackChain(StringLocalizer localizer, out string result, string targetCulture)
        {
            LocalizedString localization = null;
            var fallBackedCulture = targetCulture;
            // Tries the target culture, then each fallback in turn, stopping when a culture has no
            // entry in the chain.
            while (!localizer.TryGetLocalization(fallBackedCulture, out localization))
            {
                // TryGetValue sets fallBackedCulture to null on a miss; a chain ending in null
                // (no-localization mode) also leaves it null before the next lookup.
                if (!fallbackCultures.TryGetValue(fallBackedCulture, out fallBackedCulture))
                {
                    break;
                }
            }

            // Only set when a culture in the chain held a translation.
            if (localization != null)
            {
                result = localization.Text;
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
        #endregion

        #region .ctor

        /// <summary>
        /// Create new instance of Default localization manager.
        /// </summary>
        public DefaultLocalizationManager()
        {
            localizer = new DefaultLocalizer();
            fallbackCultures = new Dictionary<string, string>();
        }

        /// <summary>
        /// Create new instance of Default localization manager.
        /// </summary>
        /// <param name="localizer">Use specific localizer</param>
        /// <param name="fallbackCultures">Initial fallback chains</param>
        public DefaultLocalizationManager(DefaultLocalizer localizer, Dictionary<string, string> fallbackCultures)
        {
            this.localizer = localizer;
            this.fallbackCultures = fallbackCultures;
        }

        #endregion

        #region

        /// <summary>
        /// User localization property 
        /// </summary>
        private static readonly string USER_LOCALIZATIONS_PROPERTY = "APP_UserDefinedDataModelLocalization";
        /// <summary>
        /// Application localization property 
        /// </summary>
        private static readonly string APPLICATION_LOCALIZATIONS_PROPERTY = "APP_PredefinedDataModelLocalization";

        /// <summary>
        /// "en" until a model default culture is found in SetFallbackCultures.
        /// </summary>
        private string defaultCulture = "en";
        private Dictionary<string, string> fallbackCultures;

        /// <summary>
        /// Localizer containing localization for fast lookup.
        /// </summary>
        private DefaultLocalizer localizer;
        #endregion
    }
}
