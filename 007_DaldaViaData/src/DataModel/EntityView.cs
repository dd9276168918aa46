/*
 * Models a view definition attached to an entity: a required type name, a target entity, a
 * permission collection, and a view configuration stored as XAML markup. The Configuration getter
 * parses ConfigurationMarkup on first read into a View.View object and caches it. Both the
 * Configuration and ConfigurationMarkup setters clear that cache, so the next read parses again.
 * All three constructors call InitializeObject, which creates the permission collection and hooks
 * it to a handler that rejects changes on system elements and otherwise passes each change to
 * UpdateChildren. Validation reports an empty type name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xaml;
using System.Xml;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.DataModel
{
    // The KnownType list lets a data contract serializer resolve the View-namespace types, and
    // OptIn limits Newtonsoft.Json to members marked JsonProperty.
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.View))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.Form))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.List))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.BinaryCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.BooleanCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.BoundCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.Cell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.Column))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.ColumnBase))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.DateTimeCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.DurationCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.Field))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.NumericCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.RelationCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.Section))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.SortDirection))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.StaticTextColumn))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.Tab))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.TextCell))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(DaldaVia.Data.DataModel.View.UrlCell))]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class EntityView : ModelElement
    {
        #region Fields

        private string typeName;
        private ModelEntityBase targetEntity;
        private String configurationMarkup;
        private View.View cachedConfiguration;
        private ModelCollection<Permission> permissions = new ModelCollection<Permission>();

        #endregion

        #region Constructors
        public EntityView()
            : base()
        {
            this.InitializeObject();
        }

        // Permissions are added after InitializeObject, so each Add goes through
        // Permissions_CollectionChanged. If IsSystemElement is already true at that point, the
        // copy throws InvalidOperationException.
        public EntityView(EntityView element, ModelEntityBase targetEntity)
          : base(element)
        {
            this.InitializeObject();
            // Copying the markup rather than Configuration means the copy parses its own View
            // object on first read instead of sharing the source's cached instance.
            this.ConfigurationMarkup = element.ConfigurationMarkup;
            foreach (var item in element.Permissions)
            {
                // Each permission is copied with new Permission(item), so the two views never
                // share Permission objects.
                this.Permissions.Add(new Permission(item));
            }
            // The supplied target entity replaces the source's. Assigning the field directly
            // raises no TargetEntity change notification.
            this.targetEntity = targetEntity;
            this.TypeName = element.TypeName;
        }

        public EntityView(IEnumerable<KeyValuePair<object, object>> properties)
          : base(properties)
        {
            this.InitializeObject();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type name of the entity.
        /// </summary>
        /// <value>The type name of the entity.</value>
        [Newtonsoft.Json.JsonProperty()]
        public string TypeName
        {
            get
            {
                return this.typeName;
            }
            set
            {
                this.typeName = value;
                this.OnPropertyChanged("TypeName");
            }
        }

        [Newtonsoft.Json.JsonProperty()]
        public ModelEntityBase TargetEntity
        {
            get { return this.targetEntity; }
            set
            {
                this.targetEntity = value;
                this.OnPropertyChanged("TargetEntity");
            }
        }

        // Ignored by JSON because it is derived from ConfigurationMarkup, which is serialized.
        [Newtonsoft.Json.JsonIgnore]
        public View.View Configuration
        {
            get
            {
                // With no markup the getter returns null and caches nothing.
                if (configurationMarkup != null)
                {
                    if (this.cachedConfiguration == null)
                    {
                        // Parsing chain: a string reader feeds an XmlReader, then a XamlXmlReader,
                        // and XamlServices.Transform builds the object graph through a
                        // XamlObjectWriter.
                        using (XmlReader xmlReader = XmlReader.Create(new StringReader(configurationMarkup)))
                        {
                            XamlXmlReader xamlReader = new XamlXmlReader(xmlReader);
                            XamlObjectWriterSettings settings = new XamlObjectWriterSettings();

                            // Every Freezable is frozen once initialized, so WPF objects inside
                            // the cached view become unmodifiable and can be shared across
                            // threads.
                            settings.AfterEndInitHandler += (o, a) =>
                            {
                                var freezable = a.Instance as System.Windows.Freezable;
                                if (freezable != null && !freezable.IsFrozen && freezable.CanFreeze)
                                {
                                    freezable.Freeze();
                                }
                            };

                            XamlObjectWriter xamlWriter = new XamlObjectWriter(xamlReader.SchemaContext, settings);
                            XamlServices.Transform(xamlReader, xamlWriter);
                            // The cast uses "as", so markup whose root is not a View.View leaves
                            // the cache null and the markup is parsed again on every read.
                            cachedConfiguration = xamlWriter.Result as View.View;
                        }
                    }
                    return cachedConfiguration;
                }
                return null;
            }
            // The value is serialized with DaldaViaXamlServices.Save and stored through
            // ConfigurationMarkup. It is not cached itself, so after setting v, a read returns a
            // newly parsed object rather than v.
            set
            {
                if (value != null)
                    this.ConfigurationMarkup = DaldaViaXamlServices.Save(value);
                else
                    this.ConfigurationMarkup = null;

                // Clearing again keeps the cache empty even though the ConfigurationMarkup setter
                // already did so, and Configuration is then announced in addition to
                // ConfigurationMarkup.
                this.cachedConfiguration = null;

                this.OnPropertyChanged("Configuration");
            }
        }

        /// <summary>
        /// Gets the <see cref="DaldaVia.Data.Security.Permission"/> collection
        /// with the data read and write permissions.
        /// </summary>
        /// <value>The permissions.</value>
        [Newtonsoft.Json.JsonProperty()]
        public ModelCollection<Permission> Permissions
        {
            get { return this.permissions; }
        }

        [Newtonsoft.Json.JsonProperty()]
        public string ConfigurationMarkup
        {
            get { return this.configurationMarkup; }
            set
            {
                configurationMarkup = value;
                // Dropping the cache keeps Configuration in step with the markup. Without it, a
                // read would return the view parsed from the old markup.
                this.cachedConfiguration = null;
                this.OnPropertyChanged("ConfigurationMarkup");
            }
        }
        #endregion

        #region Public Methods

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion

        #region IPropertyValueProvider interface
        // Base checks run first. A null or empty TypeName then appends one message tagged with the
        // runtime class name.
        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            // check for required properties
            if (String.IsNullOrEmpty(this.TypeName))
            {
                messages.Add(new PropertyValidationMessage
                {
                    TypeName = this.GetType().Name,
                    PropertyName = "TypeName",
                    ErrorMessage = String.Format(CultureInfo.InvariantCulture, "The typename must not be empty")
                });
            }
        }
        #endregion


        #region Event Handling

        // Relays any property change of the sender as a change of Configuration.
        private void ViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("Configuration");
        }

        // Every kind of collection change, including removal or reset, is rejected for system
        // elements. A warning is logged before the throw.
        private void Permissions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.IsSystemElement == true)
            {
                string message = "Cannot add permissions to system views";
                Logger.Write(DaldaVia.Common.LogLevel.Warning, message);
                throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, message));
            }
            // For non-system views the change event is forwarded unchanged to UpdateChildren.
            this.UpdateChildren(e);
        }
        #endregion

        // Replaces the collection from the field initializer with a new one and subscribes to it,
        // so each instance has exactly one handler on its own collection.
        private void InitializeObject()
        {
            this.permissions = new ModelCollection<Permission>();
            this.Permissions.CollectionChanged +=
             new NotifyCollectionChangedEventHandler(Permissions_CollectionChanged);
        }
    }
}
