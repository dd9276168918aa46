/*
 * Abstract base for configuration view models of application parts and UI modules, kept as
 * data-contract view models. It holds a parameter collection, optional default sizes and a
 * non-serialized Parent entity. Its static helpers move a configuration in and out of the
 * "Configuration" member of an entity object as XAML text. On the way in, if the text is missing
 * or cannot be loaded, they create a fresh instance instead. That instance is the first export of
 * the requested type from CompositionCatalog.Current. DeserializeConfigurationViewModel first
 * tries to rebuild an element in the current format from the loaded text, and only then falls back
 * to the export. The permission hooks allow everything unless a subclass overrides them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using System.Xaml;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Composition;
using System.Text.RegularExpressions;
using System.Windows.Controls.Primitives;

namespace DaldaVia.UI.Common.Modularity
{
    // serialization of xml and object graphs does not work with types like Control
    // thats why we serialize the view model instead
    // however, PropertyChanged event handler not serialized
    [DataContract]
    public abstract class ConfigurationViewModel : ViewModel, IApplicationPartConfiguration
    {
        /// <summary>
        /// Creates an empty parameter collection and subscribes to its Changed event. That way,
        /// edits inside the collection raise PropertyChanged("Parameters") just as replacing the
        /// collection does.
        /// </summary>
        public ConfigurationViewModel() :
            base()
        {
            this.Parameters = new ParameterCollection();
            this.Parameters.Changed += new EventHandler(this.ParametersChanged);
        }

        [DataMember]
        [DefaultValue(null)]
        public ParameterCollection Parameters
        {
            // Each property is backed by a dependency property, and each setter also raises the
            // class's own PropertyChanged event. Listeners bound through INotifyPropertyChanged
            // see the change as well.
            get { return (ParameterCollection)GetValue(ParametersProperty); }
            set
            {
                SetValue(ParametersProperty, value);
                OnPropertyChanged("Parameters");
            }
        }

        public static readonly DependencyProperty ParametersProperty =
            DependencyProperty.Register("Parameters", typeof(ParameterCollection), typeof(ConfigurationViewModel), new PropertyMetadata(null));

        [DataMember]
        [DefaultValue(null)]
        public double? DefaultWidth
        {
            get { return (double?)GetValue(DefaultWidthProperty); }
            set
            {
                SetValue(DefaultWidthProperty, value);
                OnPropertyChanged("DefaultWidth");
            }
        }

        public static readonly DependencyProperty DefaultWidthProperty =
            DependencyProperty.Register("DefaultWidth", typeof(double?), typeof(ConfigurationViewModel), new PropertyMetadata(null));

        [DataMember]
        [DefaultValue(null)]
        public double? DefaultHeight
        {
            get { return (double?)GetValue(DefaultHeightProperty); }
            set
            {
                SetValue(DefaultHeightProperty, value);
                OnPropertyChanged("DefaultHeight");
            }
        }

        public static readonly DependencyProperty DefaultHeightProperty =
            DependencyProperty.Register("DefaultHeight", typeof(double?), typeof(ConfigurationViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Kept in a plain field rather than a dependency property. It carries no DataMember and is
        /// hidden from designer serialization, so it is not part of the stored configuration and
        /// callers must set it again after loading.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EntityObject Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
                this.OnPropertyChanged("Parent");
            }
        }

        private EntityObject parent;

        /// <summary>
        /// Subclasses decide how to persist themselves. SerializeUIModuleConfiguration below is the
        /// shown path into an entity.
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Writes the XAML text produced by DaldaViaXamlServices.Save into the entity's
        /// "Configuration" member. DeserializeUIModuleConfiguration reads it back.
        /// </summary>
        public static void SerializeUIModuleConfiguration(EntityObject uimodule, ConfigurationViewModel configuration)
        {
            var serializedConfig = DaldaViaXamlServices.Save(configuration);
            
            uimodule.SetMember("Configuration", serializedConfig);
        }

        public static ConfigurationViewModel DeserializeUIModuleConfiguration(EntityObject uimodule, Type configurationType)
        {
            // Stays null when the loaded XAML is not a ConfigurationViewModel, because the "as"
            // cast below has no fallback.
            ConfigurationViewModel ret = null;

            string serializedConfig = null;
            // Reads the member only when the entity type defines it. Otherwise the text stays null
            // and the export fallback is used.
            if (uimodule.Entity.Properties.Contains("Configuration"))
            {
                serializedConfig = uimodule.GetMember("Configuration") as string;
            }

            if (!string.IsNullOrEmpty(serializedConfig))
            {
                // Reads the text with the standard XamlServices.Load, not with
                // DaldaViaXamlServices.
                try
                {
                    // deserialization time
                    ret = XamlServices.Load(new StringReader(serializedConfig)) as ConfigurationViewModel;
                }
                catch
                {
                    // Any load failure is swallowed and replaced by a new export of
                    // configurationType, so stored settings are lost silently.
                    ret = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
                }
            }
            else
            { 
                // Null or empty text gets the same default instance from the composition catalog.
                ret = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
            }

            return ret;
        }

        public static ConfigurationViewModel DeserializeConfigurationViewModel(EntityObject navigationCommand, Type configurationType)
        {
            // Only the presence of ApplicationPartTypeName is checked. Its value is never used.
            object serializedConfig = navigationCommand.GetMember("Configuration");
            object applicationPartTypeName = navigationCommand.GetMember("ApplicationPartTypeName");

            ConfigurationViewModel ret = null;
            // If either member is null, the stored text is ignored and a default export is
            // created.
            if (serializedConfig == null || applicationPartTypeName == null)
            {
                ret = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
            }
            else
            {
                try
                {
                    // deserialization time
                    ret = XamlServices.Load(new StringReader(serializedConfig.ToString())) as ConfigurationViewModel;
                }
                catch
                {
                    // Second attempt: rebuild an element in the current format from fragments of
                    // the text that failed to load.
                    try
                    {
                        // Workaround for migration of ConnectionStringName_ property to DataContextConnectionName_: the old content 
                        // is rewritten into the current configuration element, so XamlServices can deserialize.
                        string configXml = serializedConfig.ToString();
                        // The document starts empty. When neither configuration name is found, it
                        // has no root, loading it fails, and the export fallback below is used.
                        XmlDocument doc = new XmlDocument();
                        // The check is case-insensitive and tested first, so text that contains
                        // both names takes this branch.
                        if (configXml.ToLower().Contains("namedlistconfiguration"))
                        {
                            // Creates a root NamedListConfiguration element in the controls
                            // namespace the code names.
                            XmlNode namedListControlNode =
                                doc.AppendChild(
                                    doc.CreateElement(
                                        null, "NamedListConfiguration",
                                        "http://www.daldavia.com/2009/ui/controls"));
                            XmlAttribute listNameAttribute = namedListControlNode.Attributes.Append(
                                doc.CreateAttribute("ListName"));
                            // The greedy ".+" does not cross line breaks. For
                            // "<ListName>Orders</ListName>" the value becomes "Orders", and
                            // without a match the attribute is empty.
                            var listNameMatch = Regex.Match(configXml, "<ListName>.+</ListName>");
                            listNameAttribute.Value = listNameMatch.Value.Replace("<ListName>", String.Empty).Replace("</ListName>", String.Empty);
                            XmlAttribute modelEntityNameSelected = namedListControlNode.Attributes.Append(
                                doc.CreateAttribute("ModelEntityNameSelected"));
                            // The rebuilt element always sets ModelEntityNameSelected to "False",
                            // whatever the old text held.
                            modelEntityNameSelected.Value = "False";
                        }
                        else if (configXml.ToLower().Contains("websiteconfiguration"))
                        {
                            // Builds a root WebSiteConfiguration element with only a Uri
                            // attribute, taken from the first <Uri>...</Uri> span.
                            XmlAttribute uriAttribute =
                                doc.AppendChild(
                                    doc.CreateElement(
                                        null, "WebSiteConfiguration",
                                        "http://www.daldavia.com/2009/ui/controls"))
                                    .Attributes.Append(
                                        doc.CreateAttribute("Uri"));
                            var uriMatch = Regex.Match(configXml, "<Uri>.+</Uri>");
                            uriAttribute.Value = uriMatch.Value.Replace("<Uri>", String.Empty).Replace("</Uri>", String.Empty);
                        }

                        // Only the rebuilt attributes survive. Anything else in the old text is
                        // dropped.
                        ret = XamlServices.Load(new StringReader(doc.OuterXml)) as ConfigurationViewModel;
                    }
                    catch
                    {
                        // The final fallback, reached when the rebuilt XML also fails to load.
                        ret = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Permits access by default. Subclasses override this to restrict it.
        /// </summary>
        public virtual bool HasPermission(IDataContext dataContext)
        {
            return true;
        }

        /// <summary>
        /// Returns no failing permission by default, which matches the HasPermission result of
        /// true.
        /// </summary>
        public virtual Data.Security.Permission FailingPermission(IDataContext dataContext)
        {
            return null;
        }

        /// <summary>
        /// Forwards the collection's Changed event as a property change, so edits inside the
        /// collection reach bound views.
        /// </summary>
        private void ParametersChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("Parameters");
        }
    }
}
