using System;
using System.Globalization;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;
using System.Threading.Tasks;

namespace DaldaVia.Data.Localization
{
	/// <summary>
	/// Provides friendlyname, message and reference friendlyname localization
	/// support for ModelElements
	/// </summary>
	public class NameLocalizer
	{
		/// <summary>
		/// Never null once constructed, because the setter rejects null and the constructor assigns
		/// a new instance.
		/// </summary>
		private Resources resources;

		public NameLocalizer()
		{
			// Assigned through the property so the null check applies here too.
			this.Resources = new Resources();
		}

		/// <summary>
		/// Collection of Resources for services
		/// </summary>
		public Resources Resources
		{
			get { return resources; }
			set
			{
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                resources = value;
			}
		}

		/// <summary>
		/// Returns the (possibly localized) friendly name of the model element.
		/// </summary>
		/// <param name="elementToTranslate">The element to localize</param>
		/// <param name="targetCulture">The culture to localize</param>
		/// <returns>The friendlyname of the  <see cref="ModelElement"/></returns>
		public virtual string GetLocalizedFriendlyName(ModelElement elementToTranslate, CultureInfo targetCulture)
		{
			// Base behaviour ignores targetCulture; overrides fall back to this when no
			// translation is found.
			return elementToTranslate.InvariantFriendlyName;
		}

		/// <summary>
		/// Returns the (possibly localized) reference friendly name of the Relation.
		/// </summary>
		/// <param name="elementToTranslate">The element to localize</param>
		/// <param name="targetCulture">The culture to localize</param>
		/// <returns>The reference friendlyname of the  <see cref="Relation"/></returns>
        public virtual string GetLocalizedBackReferenceFriendlyName(Relation elementToTranslate, CultureInfo targetCulture)
		{
			return elementToTranslate.BackReferenceInvariantFriendlyName;
		}

		/// <summary>
		/// Returns the (possibly localized) message of the ValidationRule.
		/// </summary>
		/// <param name="elementToTranslate">The element to localize</param>
		/// <param name="targetCulture">The culture to localize</param>
		/// <returns>The message of the <see cref="ValidationRule"/></returns>
        public virtual string GetLocalizedMessage(ValidationRule elementToTranslate, CultureInfo targetCulture)
		{
			return elementToTranslate.Message;
		}

		/// <summary>
		/// Returns the (possibly localized) message of the Permission.
		/// </summary>
		/// <param name="elementToTranslate">The element to localize</param>
		/// <param name="targetCulture">The culture to localize</param>
		/// <returns>The message of the <see cref="Permission"/></returns>
		public virtual string GetLocalizedMessage(Permission elementToTranslate, CultureInfo targetCulture)
		{
			return elementToTranslate.Message;
		}

		/// <summary>
		/// Returns the (possibly localized) text of a text constant.
		/// </summary>
		/// <param name="textConstantIdentifier">The identifier of the string to localize</param>
		/// <param name="targetCulture">The culture to localize</param>
		/// <param name="defaultText">A default text to use when localization is not found</param>
		/// <returns>The default text if set, otherwise the identifier of the text constant.</returns>
		public virtual string GetLocalizedText(string textConstantIdentifier, CultureInfo targetCulture, string defaultText = null)
		{
			// An empty defaultText counts as absent, so "" yields the identifier, not an empty
			// string.
			if (string.IsNullOrEmpty(defaultText))
			{
				return textConstantIdentifier;
			}
			else
			{
				return defaultText;
			}
		}

		/// <summary>
		/// Returns custom string used for EntityObject_RequiredFieldNotSet Message localization.
		/// </summary>
		/// <returns>If localization strings is available creates String.Format for EntityObject_RequiredFieldNotSet property.
		/// If not,  default value with String.Format is returned.</returns>
		public virtual string GetLocalizedMemberNullMessage(ModelElement member = null, ModelEntityBase entity = null)
		{
			//Get name of member in current culture.
			var name = member != null ? GetLocalizedFriendlyName(member, System.Globalization.CultureInfo.CurrentCulture) : null;
			
			// The null check on Resources is redundant given the setter, but the message may still
			// be null, in which case the built-in resource string is used.
			if (Resources != null && Resources.EntityObject_RequiredFieldNotSet != null)
			{
				// The format is expected to contain {0}; name is null when no member is given, and
				// string.Format renders it as empty.
				return string.Format(Resources.EntityObject_RequiredFieldNotSet, name);
			}
			else
			{
				return string.Format(DaldaVia.Data.Properties.Resource.EntityObject_RequiredFieldNotSet, name);
			}

		}

		/// <summary>
		/// This method is executed to load the loclaizations if needed.
		/// </summary>
		public virtual void PrepareLocalizations(IDataContext dataContext)
		{
		}
		/// <summary>
		/// Completed task so callers can await without a loaded localization source.
		/// </summary>
		public virtual Task PrepareLocalizationsAsync(IDataContext dataContext)
		{
			return Task.FromResult(0);
		}
	}
}
