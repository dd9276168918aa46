using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using DaldaVia.Common;

namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Represents an element that represents a culture used for localization.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Culture : ModelElement
    {
        /// <summary>
        /// Head of a chain of at most five cultures, counting this one. SetFallbackCulture enforces
        /// the length, and Validate also reports self-reference and repeats.
        /// </summary>
        private Culture fallbackCulture;

        /// <summary>
        /// Derived from Name on the first DatabaseName read and then kept; a later change of Name
        /// does not refresh it.
        /// </summary>
        private string databaseName;
        private bool isDefaultCulture;

        // Gets the Regex used in the DatabaseName property
        private readonly Regex regex = new Regex("-", RegexOptions.Compiled);

        /// <summary>
        /// Initializes a new instance of the <see cref="Culture"/> class.
        /// </summary>
        public Culture()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Culture" /> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public Culture(Culture element)
            : base(element)
        {
            // The copy refers to the same fallback Culture instance. databaseName is not copied
            // and is derived again from Name on first use.
            this.fallbackCulture = element.fallbackCulture;
            this.isDefaultCulture = element.isDefaultCulture;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Culture"/> class.
        /// </summary>
        /// <param name="properties">An optional key-value pair list of initial property values to set</param>
        public Culture(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        /// <summary>
        /// Gets or internally sets the fallback culture.
        /// </summary>
        /// <value>
        /// The fallback culture.
        /// </value>
        [JsonProperty]
        public Culture FallbackCulture { get => this.fallbackCulture; internal set => SetFallbackCulture(value); }

        /// <summary>
        /// Gets or privately sets a value indicating whether this instance is default culture.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is default culture; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty]
        public bool IsDefaultCulture { get => this.isDefaultCulture; private set => SetIsDefaultCulture(value); }

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        /// <exception cref="System.InvalidOperationException">Cannot get DatabaseName since Name has not been set.</exception>
        [JsonIgnore]
        public string DatabaseName
        {
            get
            {
                if (databaseName == null)
                {
                    if (string.IsNullOrEmpty(Name))
                    {
                        // Nothing is cached when this throws, so a later read succeeds once Name
                        // is set.
                        throw new InvalidOperationException("Cannot get DatabaseName since Name has not been set.");
                    }
                    // Every hyphen becomes an underscore, e.g. "de-AT" gives "de_AT".
                    databaseName = regex.Replace(Name, "_");
                }
                return databaseName;
            }
        }

        /// <summary>
        /// Builds a dictionary of fallback relations for the cultures.
        /// </summary>
        /// <param name="cultures">The cultures.</param>
        /// <returns>The fallback relations by culture name.</returns>
        public static Dictionary<string, string> BuildFallbackCultures(IEnumerable<Culture> cultures)
        {
            // Maps each culture's NonPrefixedName to the NonPrefixedName of its direct fallback
            // only. Cultures without a fallback get no entry, and two cultures with the same name
            // make Add throw ArgumentException.
            Dictionary<string, string> fallbackRelations = new Dictionary<string, string>();
            foreach (Culture culture in cultures)
            {
                if (culture.FallbackCulture != null)
                {
                    fallbackRelations.Add(culture.NonPrefixedName, culture.FallbackCulture.NonPrefixedName);
                }
            }
            return fallbackRelations;
        }

        /// <summary>
        /// Returns the specified member.
        /// </summary>
        /// <param name="name">The name of the member to return.</param>
        /// <returns>The specified member.</returns>
        public override object GetMember(string name)
        {
            // Lets callers that look members up by name get these two methods as delegates; every
            // other name goes to the base lookup.
            if (name == "SetFallbackCulture")
            {
                return new Action<Culture>(SetFallbackCulture);
            }

            if (name == "RemoveFallbackCulture")
            {
                return new Action(RemoveFallbackCulture);
            }

            return base.GetMember(name);
        }

        /// <summary>
        /// Sets the fallback culture.
        /// </summary>
        /// <param name="fallbackCulture">The fallback culture to be set.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Fallback culture relation needs the target culture as parameter.")]
        public void SetFallbackCulture(Culture fallbackCulture)
        {
            // Walks the candidate chain and throws on its fifth culture, so the candidate may
            // bring at most four, five with this one. Example: A→B→C→D is accepted, A→B→C→D→E is
            // rejected. A cyclic candidate chain also reaches the limit and throws instead of
            // looping. A null argument skips the walk and clears the fallback.
            int cultureCount = 0;
            Culture i = fallbackCulture;
            while (i != null)
            {
                i = i.FallbackCulture;
                if (cultureCount == 4)
                {
                    throw new InvalidOperationException("The fallback culture chain must not exceed a length of 5.");
                }
                cultureCount++;
            }

            // Assigned only after the check, so a rejected culture leaves the previous fallback in
            // place. Whether this culture itself occurs in the chain is not checked here; Validate
            // reports it.
            this.fallbackCulture = fallbackCulture;

            OnPropertyChanged("FallbackCulture");
        }

        /// <summary>
        /// Removes the fallback culture.
        /// </summary>
        public void RemoveFallbackCulture()
        {
            this.fallbackCulture = null;

            OnPropertyChanged("FallbackCulture");
        }

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The visitor being accepted.</param>
        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Sets a value indicating whether this instance is default culture.
        /// </summary>
        /// <param name="isDefaultCulture">The is default culture.</param>
        internal void SetIsDefaultCulture(bool isDefaultCulture)
        {
            this.isDefaultCulture = isDefaultCulture;

            OnPropertyChanged("IsDefaultCulture");
        }

        /// <summary>
        /// Validates the specified messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="validateRecursively">if set to <c>true</c> [validate recursively].</param>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);
            if (this.fallbackCulture != null)
            {
                int cultureCount = 0;
                Culture i = FallbackCulture;
                // Used as a set of cultures already visited; only the keys are read.
                Dictionary<Guid, string> cultures = new Dictionary<Guid, string>();
                while (i != null)
                {
                    // Self-reference and repeats each end the walk after one message. The repeat
                    // check also stops a cycle that does not pass through this culture from
                    // looping forever.
                    if (i.ElementGuid == ElementGuid)
                    {
                        messages.Add(new PropertyValidationMessage { TypeName = GetType().Name, PropertyName = "FallbackCulture", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "A culture must not contain itself in the fallback chain.", Name) });
                        return;
                    }
                    if (cultures.ContainsKey(i.ElementGuid))
                    {
                        messages.Add(new PropertyValidationMessage { TypeName = GetType().Name, PropertyName = "FallbackCulture", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "'{0}' is contained multiple times in the fallback chain.", i.Name) });
                        return;
                    }
                    // Reached once, at the fifth fallback culture, which is six including this
                    // one. The walk continues after the message.
                    if (cultureCount == 4)
                    {
                        messages.Add(new PropertyValidationMessage { TypeName = GetType().Name, PropertyName = "FallbackCulture", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The fallback culture chain must not exceed a length of 5.", Name) });
                    }
                    cultures.Add(i.ElementGuid, i.Name);
                    i = i.fallbackCulture;
                    cultureCount++;
                }
            }
        }
    }
}
