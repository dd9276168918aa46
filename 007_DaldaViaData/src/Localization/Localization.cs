/*
 * Builds and holds per-culture text values for the localized text properties of an entity object.
 * Create walks each localized TextProperty of the entity and, for each culture of the owning
 * model, makes an empty LocalizedValue. It groups these into LocalizedProperty entries keyed by
 * property name inside a collection that can be read and indexed but rejects Add, Remove and
 * Clear. Setting a LocalizedValue copies it into the entity's member of the same name when its
 * culture is the one the model picks for the current thread. It marks entity objects that are not
 * new as changed, and raises PropertyChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;

namespace DaldaVia.Data.Localization
{
    /// <summary>
    /// Exposes a single resource string through a virtual property; the Obsolete attribute points
    /// callers to another member instead.
    /// </summary>
    public class Resources
    {
        [Obsolete("User NameLocalizer.GetLocalizedMemberNullMessage instead.")]
        public virtual string EntityObject_RequiredFieldNotSet
        {
            get
            {
                return DaldaVia.Data.Properties.Resource.EntityObject_RequiredFieldNotSet;
            }
        }
    }

    /// <summary>
    /// Pairs a model text property with its per-culture values; the value collection is fixed at
    /// construction, while Property is assigned afterwards, as Create does through an object
    /// initializer.
    /// </summary>
    public class LocalizedProperty
    {
        public LocalizedProperty(LocalizedValueCollection lvc)
        {
            Localizations = lvc;
        }
        
        public DaldaVia.Data.DataModel.TextProperty Property { get; set; }
        public LocalizedValueCollection Localizations { get; private set; }
    }
    
    /// <summary>
    /// Dictionary view over localized properties keyed by property name; reads and indexer
    /// assignment pass to the wrapped dictionary, while both Add overloads, both Remove overloads
    /// and Clear always throw InvalidOperationException.
    /// </summary>
    public class LocalizedTextPropertyCollection : DynamicObject, IDictionary<string, LocalizedProperty> 
    {
        private IDictionary<string, LocalizedProperty> localizedProperties = new Dictionary<string, LocalizedProperty>();

        /// <summary>
        /// The passed dictionary is stored by reference, so the collection shares it with the
        /// caller; the field initializer's dictionary is replaced here.
        /// </summary>
        internal LocalizedTextPropertyCollection(IDictionary<string, LocalizedProperty> localizedProperties)
        {
            this.localizedProperties = localizedProperties;
        }
        #region IDictionary<string,LocalizedProperty> Members

        public int Count
        {
            get { return localizedProperties.Count; }
        }

        public bool IsReadOnly
        {
            // Reports the wrapped dictionary's flag rather than the throwing mutators; for the
            // Dictionary built by Create this is false.
            get { return localizedProperties.IsReadOnly; }
        }

        public ICollection<string> Keys
        {
            get { return localizedProperties.Keys; }
        }

        public ICollection<LocalizedProperty> Values
        {
            get { return localizedProperties.Values; }
        }

        public LocalizedProperty this[string key]
        {
            // Reads go through DictionaryLookup.GetValue, while the setter uses the plain
            // dictionary indexer, which adds the key when absent and replaces the entry otherwise.
            get { return DaldaVia.Data.DataModel.DictionaryLookup.GetValue(localizedProperties, key); }
            set { localizedProperties[key] = value; }
        }

        /// <summary>
        /// Lets a localized property be reached as a member named after the property; a found entry
        /// is returned, and only when none is found does the base member lookup run.
        /// </summary>
        public override object GetMember(string name)
        {
            LocalizedProperty foundProperty = null;
            DaldaVia.Data.DataModel.DictionaryLookup.TryGetValue(localizedProperties, name, out foundProperty);
            if (foundProperty != null)
                return foundProperty;
            return base.GetMember(name);
        }

        public void Add(string key, LocalizedProperty value)
        {
            throw new InvalidOperationException("Not allowed!");
        }

        public bool ContainsKey(string key)
        {
            return localizedProperties.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            throw new InvalidOperationException("Not allowed!");
        }

        public bool TryGetValue(string key, out LocalizedProperty value)
        {
            return localizedProperties.TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<string, LocalizedProperty> item)
        {
            throw new InvalidOperationException("Not allowed!");
        }

        public void Clear()
        {
            throw new InvalidOperationException("Not allowed!");
        }

        public bool Contains(KeyValuePair<string, LocalizedProperty> item)
        {
            return localizedProperties.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, LocalizedProperty>[] array, int arrayIndex)
        {
            localizedProperties.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, LocalizedProperty> item)
        {
            throw new InvalidOperationException("Not allowed!");
        }

        public IEnumerator<KeyValuePair<string, LocalizedProperty>> GetEnumerator()
        {
            return localizedProperties.GetEnumerator();
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return localizedProperties.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Example: an entity with localized text properties Title and Body in a model with
        /// cultures de and en yields two entries, each holding two LocalizedValue objects keyed de
        /// and en with null values; text properties not marked IsLocalized and non-text properties
        /// get no entry.
        /// </summary>
        internal static LocalizedTextPropertyCollection Create(EntityObject entityObject)
        {
            DataModel.Model model = entityObject.Entity.Parent as DataModel.Model;
            // The model comes from the entity's parent, so an entity object whose entity has no
            // Model parent cannot be localized.
            if (model == null)
                throw new ArgumentException("The entity object is not attached to a model.");

            Dictionary<string, LocalizedProperty> localizedProps = new Dictionary<string, LocalizedProperty>();

            foreach (var txtProperty in entityObject.Entity.Properties.OfType<DataModel.TextProperty>().Where(p => p.IsLocalized))
            {
                Dictionary<string, LocalizedValue> collectionOfProperties = new Dictionary<string, LocalizedValue>();

                foreach (DataModel.Culture culture in model.Cultures)
                {
                    // Culture is assigned before Value in the initializer; as Value starts null,
                    // assigning null changes nothing and SetValue does no further work.
                    var localizedValue = new LocalizedValue(entityObject, txtProperty) { Culture = culture, Value = null };
                    // Values are keyed by culture name and properties by property name, so a
                    // repeated name makes Dictionary.Add throw ArgumentException.
                    collectionOfProperties.Add(culture.Name, localizedValue);
                }

                LocalizedProperty localizedProperty = new LocalizedProperty(new LocalizedValueCollection(collectionOfProperties)) { Property = txtProperty };

                localizedProps.Add(txtProperty.Name, localizedProperty);
            }

            return new LocalizedTextPropertyCollection(localizedProps);
        }
    }

    public class LocalizedValue : INotifyPropertyChanged
    {
        private DataModel.Culture culture;
        private string value;
        private DataModel.TextProperty parentTextProperty;

        public LocalizedValue(EntityObject entityObject, DataModel.TextProperty txtProperty)
        {
            EntityObject = entityObject;
            this.parentTextProperty = txtProperty;
        }
                
        public EntityObject EntityObject { get; private set; }

        public DataModel.Culture Culture
        {
            get { return culture; }
            set
            {
                if (culture != value)
                {
                    culture = value;
                    OnPropertyChanged("Culture");
                }
            }
        }

        public string Value
        {
            get { return this.value; }
            set
            {
                SetValue(value, true);
                // OnPropertyChanged wird in SetValue aufgerufen
            }
        }

        /// <summary>
        /// Does nothing when the new string equals the current one; otherwise it stores the value,
        /// updates the entity object if there is one, and raises PropertyChanged for Value last.
        /// </summary>
        internal void SetValue(string value, bool markAsChanged)
        {
            if (this.value != value)
            {
                this.value = value;

                if (EntityObject != null)
                {
                    // Culture must already be set when an entity object is present, because its
                    // Parent is read here; a culture without a Model parent skips the copy into
                    // the entity member.
                    DataModel.Model isAttachedToModel = Culture.Parent as DataModel.Model;
                    if (isAttachedToModel != null)
                    {
                        // Only the culture returned by GetDesiredCultureOrDefault for the thread's
                        // current culture is copied into the entity member: if that is en, setting
                        // the de value leaves the member unchanged.
                        var desiredCulture = isAttachedToModel.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture);
                        if (desiredCulture != null && desiredCulture.Name == Culture.Name)
                        {
                            EntityObject.SetMember(parentTextProperty.Name, value, true, false);
                        }
                    }

                    // New entity objects are never marked; internal callers passing markAsChanged
                    // false still get the copy into the member but leave the entity's status and
                    // member status as they were.
                    if (markAsChanged && !EntityObject.IsNew)
                    {
                        EntityObject.MarkAsChanged(false);
                        EntityObject.SetMemberStatus(parentTextProperty.Name, MemberStatus.Changed);
                    }
                }

                OnPropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
           // With no subscribers the event field is null, so it is checked before raising.
           if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
