/*
 * Describes a view of an entity as a model element holding a type name, a target entity, a
 * permission collection and a XAML markup string. Configuration parses that markup into a View on
 * first read and caches it, and setting either Configuration or ConfigurationMarkup clears the
 * cache so the next read parses again. Changes to the permission collection pass through one
 * handler that throws for system elements and otherwise forwards the change to UpdateChildren.
 * Validation reports an empty type name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Xaml;
using System.Xml;
using Newtonsoft.Json;
using DaldaVia.Common;
using DaldaVia.Common.Converter;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Security;
using DaldaVia.Data.Storage;
using DaldaVia.Data.Utilities;

namespace DaldaVia.Data.DataModel
{
    [KnownType(typeof(View.View))]
    [KnownType(typeof(View.Form))]
    [KnownType(typeof(View.List))]
    [KnownType(typeof(View.BinaryCell))]
    [KnownType(typeof(BooleanCell))]
    [KnownType(typeof(BoundCell))]
    [KnownType(typeof(Cell))]
    [KnownType(typeof(Column))]
    [KnownType(typeof(ColumnBase))]
    [KnownType(typeof(DateTimeCell))]
    [KnownType(typeof(DurationCell))]
    [KnownType(typeof(Field))]
    [KnownType(typeof(NumericCell))]
    [KnownType(typeof(RelationCell))]
    [KnownType(typeof(Section))]
    [KnownType(typeof(SortDirection))]
    [KnownType(typeof(StaticTextColumn))]
    [KnownType(typeof(Tab))]
    [KnownType(typeof(TextCell))]
    [KnownType(typeof(UrlCell))]
    [JsonObject(MemberSerialization.OptIn)]
    public class EntityView : ModelElement
    {
        // Private Fields
        private string typeName;
        /// <summary>
        /// The copy constructor takes this from its own argument rather than from the source view,
        /// so a copy can point at a different entity.
        /// </summary>
        private ModelEntityBase targetEntity;
        /// <summary>
        /// InitializeObject replaces this collection with a fresh one that has the change handler
        /// attached.
        /// </summary>
        private ModelCollection<Security.Permission> permissions = new ModelCollection<Security.Permission>();
        private string configurationMarkup;
        /// <summary>
        /// Parsed form of configurationMarkup; both the Configuration and ConfigurationMarkup
        /// setters reset it to null.
        /// </summary>
        private View.View cachedConfiguration;
        
        #region Constructors
        public EntityView() { InitializeObject(); }
        /// <summary>
        /// Each copied Permission goes through Permissions_CollectionChanged, so adding it throws
        /// if this view counts as a system element and otherwise calls UpdateChildren.
        /// </summary>
        public EntityView(EntityView element, ModelEntityBase targetEntity) : base(element){
            InitializeObject();
            
            // Only the markup is copied, so the copy parses its own View the first time
            // Configuration is read.
            this.ConfigurationMarkup = element.ConfigurationMarkup;
            
            foreach (var entry in element.Permissions) {
                this.Permissions.Add(new Security.Permission(entry));
            }
            
            this.targetEntity = targetEntity;
            this.TypeName = element.TypeName;
        }
        public EntityView(IEnumerable<KeyValuePair<object, object>> properties) : base(properties) { InitializeObject(); }
        #endregion
        
        #region Properties
        [JsonProperty]public string TypeName {
            get { return this.typeName; }
            set { typeName = value; OnPropertyChanged("TypeName"); }
        }
        [JsonProperty]public ModelEntityBase TargetEntity {
            get { return this.targetEntity; }
            set { targetEntity = value; OnPropertyChanged("TargetEntity"); }
        }
        [JsonIgnore]public View.View Configuration {
            get {
                if (configurationMarkup != null) {
                    if (cachedConfiguration == null) {
                        using (XmlReader reader = XmlReader.Create(new StringReader(configurationMarkup))) {
                            var xamlReader = new XamlXmlReader(reader);
                            var settings = new XamlObjectWriterSettings();
                            // After each object finishes initialization, any WPF Freezable that is
                            // not already frozen and can be frozen is frozen, so the cached View
                            // holds read-only instances.
                            settings.AfterEndInitHandler += delegate(object o, XamlObjectEventArgs a) {
                                if (a.Instance is System.Windows.Freezable && !(a.Instance as System.Windows.Freezable).IsFrozen && (a.Instance as System.Windows.Freezable).CanFreeze) {
                                    (a.Instance as System.Windows.Freezable).Freeze();
                                }
                            };
                            XamlObjectWriter writer = new XamlObjectWriter(xamlReader.SchemaContext, settings);
                            XamlServices.Transform(xamlReader, writer);
                            // If the markup's root object is not a View, the cast yields null, and
                            // because the cache check looks for null the markup is parsed again on
                            // every read.
                            cachedConfiguration = writer.Result as View.View;
                        }
                    }
                    return cachedConfiguration;
                } else {
                    return null;
                }
            }
            set {
                if (value != null) {
                    // The ConfigurationMarkup setter already clears the cache and raises its own
                    // change event, so a single assignment here raises both ConfigurationMarkup
                    // and Configuration.
                    ConfigurationMarkup = DaldaViaXamlServices.Save(value);
                } else {
                    ConfigurationMarkup = null;
                }
                cachedConfiguration = null;
                OnPropertyChanged("Configuration");
            }
        }
        [JsonProperty]public ModelCollection<Security.Permission> Permissions { get { return this.permissions; } }
        [JsonProperty]public string ConfigurationMarkup {
            get { return this.configurationMarkup; }
            set { configurationMarkup = value; cachedConfiguration = null; OnPropertyChanged("ConfigurationMarkup"); }
        }
        #endregion
        
        #region Methods
        public override void Accept(ModelElementVisitor visitor) { visitor.Visit(this); }
        /// <summary>
        /// Base validation runs first, and then one message is added when TypeName is null or
        /// empty; for example, a view with TypeName "" ends up with exactly one extra TypeName
        /// message.
        /// </summary>
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively) {
            base.Validate(ref messages, validateRecursively);
            if (string.IsNullOrEmpty(TypeName)) {
                messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "TypeName", ErrorMessage = string.Format(CultureInfo.InvariantCulture, "The typename must not be empty") });
            }
        }
        private void ViewPropertyChanged(object sender, PropertyChangedEventArgs e) {
            OnPropertyChanged("Configuration");
        }
        private void Permissions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // Any change to the collection, whether it adds, removes or replaces an item, is
            // refused for system elements: a warning is logged and the change raises an exception
            // instead of reaching UpdateChildren.
            if (IsSystemElement) {
                string error = "Cannot add permissions to system views";
                Logger.Write(LogLevel.Warning, error);
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, error));
            } else {
                UpdateChildren(e);
            }
        }
        private void InitializeObject() {
            // The handler is attached here, so permission changes made in any constructor after
            // this call are checked.
            this.permissions = new ModelCollection<Security.Permission>();
            this.Permissions.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.Permissions_CollectionChanged);
        }
        #endregion
    }
}
