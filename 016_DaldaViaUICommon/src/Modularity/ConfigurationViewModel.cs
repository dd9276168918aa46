using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xaml;
using System.Xml;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common.Composition;
using DefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;


namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Serves as a base class for the Configuration classes used by application modules.
    /// Class is marked as serializable so it can be saved when using ClickOnce technology to deploy the client application.
    /// </summary>
    [DataContract]
    public abstract class ConfigurationViewModel : ViewModel, IApplicationPartConfiguration, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ParametersProperty =
            DependencyProperty.Register("Parameters", typeof(ParameterCollection), typeof(ConfigurationViewModel), new PropertyMetadata(null));

        public static readonly DependencyProperty DefaultWidthProperty =
            DependencyProperty.Register("DefaultWidth", typeof(double?), typeof(ConfigurationViewModel), new PropertyMetadata(null));

        public static readonly DependencyProperty DefaultHeightProperty =
            DependencyProperty.Register("DefaultHeight", typeof(double?), typeof(ConfigurationViewModel), new PropertyMetadata(null));

        private EntityObject parent;

        public abstract void Save();

        public ConfigurationViewModel()
        {
            this.Parameters = new ParameterCollection();
        }

        /// <summary>
        /// The list of parameters associated with this configuration
        /// </summary>
        /// <value>
        /// The parameters
        /// </value>
        [DataMember]
        [DefaultValue(null)]
        public ParameterCollection Parameters
        {
            get { return (ParameterCollection)GetValue(ParametersProperty); }
            set
            {
                ParameterCollection oldParameters = (ParameterCollection)GetValue(ParametersProperty);
                if (oldParameters != null)
                {
                    oldParameters.Changed -= ParametersChanged;
                }
                SetValue(ParametersProperty, value);
                if (value != null)
                {
                    value.Changed += ParametersChanged;
                }
                OnPropertyChanged("Parameters");
            }
        }

        /// <summary>
        /// The default width with which this configuration is opened in a container.
        /// Should be set by the containing application module.
        /// </summary>
        /// <value>
        /// The width of the default.
        /// </value>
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

        /// <summary>
        /// The default height with which this configuration is opened in a container.
        /// Should be set by the containing application module.
        /// </summary>
        /// <value>
        /// The height of the default.
        /// </value>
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

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EntityObject Parent
        {
            get { return parent; }
            set
            {
                this.parent = value;
                this.OnPropertyChanged("Parent");
            }
        }

        /// <summary>
        /// Saves the Configuration as a string to the Configuration entityProperty of the EntityObject
        /// </summary>
        /// <param name="uimodule">The uimodule.</param>
        public static void SerializeUIModuleConfiguration(EntityObject uimodule, ConfigurationViewModel configuration)
        {
            string xaml = DaldaViaXamlServices.Save(configuration);
            uimodule.SetMember("Configuration", xaml);
        }
        /// <summary>
        /// Loads the Configuration from the EntityObject if present entityProperty or retrieves it from the CompositionContainer
        /// </summary>
        /// <param name="uimodule">The uimodule.</param>
        /// <param name="configurationType">The type of Configuration.</param>
        public static ConfigurationViewModel DeserializeUIModuleConfiguration(EntityObject uimodule, Type configurationType)
        {
            ConfigurationViewModel configurationViewModel = null;
            string configurationXaml = null;
            // Deserialize the configuration entityProperty if it's available
            if (uimodule.Entity.Properties.Contains("Configuration"))
            {
                configurationXaml = uimodule.GetMember("Configuration") as string;
            }

            if (!string.IsNullOrEmpty(configurationXaml))
            {
                try
                {
                    configurationViewModel = XamlServices.Load(new StringReader(configurationXaml)) as ConfigurationViewModel;
                }
                catch
                {
                    configurationViewModel = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
                }
            }
            else
            {
                // Otherwise retrieve the Configuration from the MEF container
                configurationViewModel = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
            }

            return configurationViewModel;
        }

        /// <summary>
        /// Deserializes the configuration view model.
        /// </summary>
        /// <param name="navigationCommand">The navigation command.</param>
        /// <param name="configurationType">Type of the configuration.</param>
        public static ConfigurationViewModel DeserializeConfigurationViewModel(EntityObject navigationCommand, Type configurationType)
        {
            object configurationMember = navigationCommand.GetMember("Configuration");
            object applicationPartMember = navigationCommand.GetMember("ApplicationPartTypeName");
            ConfigurationViewModel configuration = null;
            if (configurationMember == null || applicationPartMember == null)
            {
                // Otherwise retrieve the Configuration from the MEF container
                configuration = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
            }
            else
            {
                try
                {
                    configuration = XamlServices.Load(new StringReader(configurationMember.ToString())) as ConfigurationViewModel;
                }
                catch
                {
                    try
                    {
                        string configurationXaml = configurationMember.ToString();
                        XmlDocument configurationXmlDocument = new XmlDocument();
                        // in version < 1.72.5110.1 the lists named lists where saved like this
                        if (configurationXaml.ToLower().Contains("namedlistconfiguration"))
                        {

                            XmlElement namedListConfigurationXml = configurationXmlDocument.CreateElement(null, "NamedListConfiguration", "http://www.daldavia.com/2009/ui/controls");
                            XmlNode namedListConfigurationNode = configurationXmlDocument.AppendChild(namedListConfigurationXml);
                            XmlAttribute listNameXml = namedListConfigurationNode.Attributes.Append(configurationXmlDocument.CreateAttribute("ListName"));
                            Match listNameMatch = Regex.Match(configurationXaml, @"<ListName>.+</ListName>");
                            listNameXml.Value = listNameMatch.Value.Replace("<ListName>", string.Empty).Replace("</ListName>", string.Empty);
                            XmlAttribute modelEntityNameSelectedXml = namedListConfigurationNode.Attributes.Append(configurationXmlDocument.CreateAttribute("ModelEntityNameSelected"));
                            modelEntityNameSelectedXml.Value = "False";
                        }
                        // in version < 1.72.5110.1 the lists named websites where saved like this                        
                        else if (configurationXaml.ToLower().Contains("websiteconfiguration"))
                        {

                            XmlElement namedListConfigurationXml = configurationXmlDocument.CreateElement(null, "WebSiteConfiguration", "http://www.daldavia.com/2009/ui/controls");
                            XmlNode namedListConfigurationNode = configurationXmlDocument.AppendChild(namedListConfigurationXml);
                            XmlAttribute listNameXml = namedListConfigurationNode.Attributes.Append(configurationXmlDocument.CreateAttribute("Uri"));
                            Match listNameMatch = Regex.Match(configurationXaml, @"<Uri>.+</Uri>");
                            listNameXml.Value = listNameMatch.Value.Replace("<Uri>", string.Empty).Replace("</Uri>", string.Empty);
                        }

                        configuration = XamlServices.Load(new StringReader(configurationXmlDocument.OuterXml)) as ConfigurationViewModel;
                    }
                    catch
                    {
                        configuration = CompositionCatalog.Current.GetExports(configurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
                    }
                }
            }

            return configuration;
        }

        /// <summary>
        /// Determines whether the user has the required permissions to open the view controlled by this viewmodel
        /// </summary>
        /// <param name="dataContext">The current DataContext</param>
        /// <returns>True if the user has the required permissions, otherwise false</returns>
        public virtual bool HasPermission(IDataContext dataContext)
        {
            return true;
        }

        public virtual Permission FailingPermission(IDataContext dataContext)
        {
            return null;
        }

        #region Event Handlers

        private void ParametersChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Parameters");
        }

        #endregion
    }
}
