using CommandLine;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using DaldaVia.Common;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// A settings provider for DaldaVia.
    /// </summary>
    public class DaldaViaSettingsProvider : SettingsProvider
    {
        /// <summary>
        /// Names the key container handed to SecureConfiguration; every encrypt and decrypt call
        /// uses this same name, so changing it would make values written earlier unreadable.
        /// </summary>
        private const string KeyContainerName = "DaldaVia_SecureConfiguration";

        /// <summary>
        /// Static, so all provider instances in the process share one lock around the
        /// compare-and-replace of the settings file.
        /// </summary>
        private static readonly object WriteLock = new object();

        private string applicationName;
        private string fileName;
        private XmlDocument configurationXml;

        /// <summary>
        /// Gets or sets the name of the currently running application.
        /// </summary>
        public override string ApplicationName
        {
            get { return this.applicationName; }
            set { this.applicationName = value; }
        }

        /// <summary>
        /// Gets the encrypted encryption key.
        /// </summary>
        /// <value>
        /// The encrypted encryption key.
        /// </value>
        private string EncryptedKey { get; set; }

        /// <summary>
        /// Gets the encrypted initial vector.
        /// </summary>
        /// <value>
        /// The encrypted initial vector.
        /// </value>
        private string EncryptedIv { get; set; }

        /// <summary>
        /// Initializes the settings provider.
        /// </summary>
        /// <param name="name">The provider name.</param>
        /// <param name="config">The configuration.</param>
        public override void Initialize(String name, NameValueCollection config)
        {
            // Get the filename for the configuration file from the routing service
            this.fileName = IdentifierHelper.ConfigurationFileName;

            // Create configuration directory, if it doesnt exists.
            if (!Directory.Exists(Path.GetDirectoryName(this.fileName)))
            {
                // Must run before the stub is written, because File.WriteAllText does not create
                // missing directories.
                Directory.CreateDirectory(Path.GetDirectoryName(this.fileName));
            }

            // Create a configuration file stub, if it doesnt exist at the
            // targeted location
            if (!File.Exists(this.fileName))
            {
                Logger.Write(LogLevel.Information, "Configuration at {0} does not exist - initial stub creation.", new object[] { this.fileName });
                // An empty configuration element is enough: GetValue falls back to each property's
                // default value when its node is missing.
                var configurationXmlStub = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n</configuration>";

                File.WriteAllText(this.fileName, configurationXmlStub, Encoding.UTF8);
            }

            if (String.IsNullOrEmpty(name))
            {
                name = "DaldaViaSettingsProvider";
            }

            // Initializes the settings provider
            base.Initialize(name, config);
        }

        /// <summary>
        /// Gets the property values for the given context and properties collection.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="collection">The properties which values shall be loaded.</param>
        /// <returns></returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            // Create new collection of values
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();

            foreach (SettingsProperty setting in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(setting);
                // GetValue hands back the stored text, decrypted where the setting is secure, or a
                // byte array for ModuleSettings, so the settings framework deserializes it as
                // usual.
                value.SerializedValue = this.GetValue(setting);
                // Freshly loaded values count as unchanged, so SetPropertyValues writes them back
                // only after the application changes them.
                value.IsDirty = false;

                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Sets the property values for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="collection">The properties which values shall be saved.</param>.
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            foreach (SettingsPropertyValue value in collection)
            {
                if (value.IsDirty)
                {
                    // SetValue relies on configurationXml already being loaded by an earlier
                    // GetPropertyValues call; it never loads the file itself.
                    this.SetValue(value);
                }
            }

            // Runs even when nothing was dirty; SaveInternal then finds the bytes identical and
            // skips the write.
            this.SaveInternal();
        }

        /// <summary>
        /// Gets the stored value for the given setting.
        /// </summary>
        /// <param name="setting">The setting.</param>
        /// <returns></returns>
        private object GetValue(SettingsProperty setting)
        {
            // If the XML document is not loaded yet,
            // then load it
            if (this.configurationXml == null)
            {
                this.configurationXml = new XmlDocument();
                // The document is loaded once and kept; later changes to the file on disk are not
                // seen by this instance.
                this.configurationXml.Load(this.fileName);
            }

            // Retrieve the XML node for the given value
            var node = this.configurationXml.SelectSingleNode("configuration/" + setting.Name);

            // If node is unknown, fall back to the default value for the property
            if (node == null)
            {
                return setting.DefaultValue;
            }

            // Module settings are stored as a binary blob
            if (setting.Name == "ModuleSettings")
            {
                try
                {
                    // ModuleSettings is stored as Base64 text and returned as raw bytes; text that
                    // is not valid Base64 yields null instead of throwing.
                    return Convert.FromBase64String(node.InnerText);
                }
                catch
                {
                    // If the value can not be de-serialized, then return
                    // no value
                    return null;
                }
            }

            // An empty secure value is returned as plain empty text and never goes through
            // Decrypt.
            if (setting.Attributes.Contains(typeof(SecureSettingAttribute)) && !String.IsNullOrEmpty(node.InnerText))
            {
                this.CheckOrInitializeEncryption();
                // The stored IV and key must be assigned before Decrypt, or the value would be
                // decrypted with the container's own new pair.
                using (SecureConfiguration config = new SecureConfiguration(KeyContainerName))
                {
                    config.EncryptedIV = this.EncryptedIv;
                    config.EncryptedKey = this.EncryptedKey;
                    return config.Decrypt(node.InnerText);
                }
            }

            // If the retrieved value is a string, then we can
            // directly return it as serialized value
            return node.InnerText;
        }

        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="setting">The setting.</param>
        private void SetValue(SettingsPropertyValue setting)
        {
            // Retrieve the XML node for the given value
            var node = this.configurationXml.SelectSingleNode("configuration/" + setting.Name);
            if (node == null)
            {
                // New settings are appended as direct children of the root element, matching the
                // "configuration/Name" lookup in GetValue.
                node = this.configurationXml.DocumentElement.AppendChild(
                    this.configurationXml.CreateNode(XmlNodeType.Element, setting.Name, String.Empty));
            }

            // Module settings are stored as a binary blob
            if (setting.Name == "ModuleSettings")
            {
                if (setting.SerializedValue == null)
                {
                    node.InnerText = String.Empty;
                }
                else if (setting.SerializedValue is byte[])
                {
                    node.InnerText = Convert.ToBase64String((byte[])setting.SerializedValue);
                }
                else
                {
                    // Any non-byte-array value for ModuleSettings is stored as empty, just like
                    // null.
                    node.InnerText = String.Empty;
                }
            }
            else
            {
                if (setting.SerializedValue == null)
                {
                    node.InnerText = String.Empty;
                }
                else if (setting.Property.Attributes.Contains(typeof(SecureSettingAttribute)) && !String.IsNullOrEmpty(setting.SerializedValue.ToString()))
                {
                    this.CheckOrInitializeEncryption();
                    using (SecureConfiguration config = new SecureConfiguration(KeyContainerName))
                    {
                        config.EncryptedIV = this.EncryptedIv;
                        config.EncryptedKey = this.EncryptedKey;
                        node.InnerText = config.Encrypt(setting.SerializedValue.ToString());
                    }
                }
                else
                {
                    node.InnerText = setting.SerializedValue.ToString();
                }
            }
        }

        /// <summary>
        /// Checks the or initialize encryption.
        /// </summary>
        private void CheckOrInitializeEncryption()
        {
            // The key and IV are read from the file at most once and then cached in these
            // properties.
            if (String.IsNullOrEmpty(this.EncryptedIv) || String.IsNullOrEmpty(this.EncryptedKey))
            {
                var settingIv = new SettingsProperty("EncryptedIv");
                var settingKey = new SettingsProperty("EncryptedKey");
                // The key and IV are stored as ordinary unsecured settings in the same file, so
                // GetValue returns their text as it stands.
                var encryptedIv = this.GetValue(settingIv);
                var encryptedKey = this.GetValue(settingKey);
                if (!String.IsNullOrEmpty(encryptedIv as string) && !String.IsNullOrEmpty(encryptedKey as string))
                {
                    this.EncryptedIv = encryptedIv as string;
                    this.EncryptedKey = encryptedKey as string;
                    return;
                }

                // No stored pair yet: the pair produced by the new SecureConfiguration is stored
                // and saved at once, so values encrypted with it can be decrypted in later
                // sessions.
                using (SecureConfiguration config = new SecureConfiguration(KeyContainerName))
                {
                    this.EncryptedIv = config.EncryptedIV;
                    this.EncryptedKey = config.EncryptedKey;

                    var valueIv = new SettingsPropertyValue(settingIv);
                    valueIv.SerializedValue = this.EncryptedIv;
                    this.SetValue(valueIv);

                    var valueKey = new SettingsPropertyValue(settingKey);
                    valueKey.SerializedValue = this.EncryptedKey;
                    this.SetValue(valueKey);

                    // Saving here writes the whole in-memory document, including any dirty
                    // settings already applied by the caller.
                    this.SaveInternal();
                }
            }
        }

        /// <summary>
        /// Replaces the settings file with the in-memory configuration if it has changed.
        /// Writes are synchronized on a static lock object.
        /// </summary>
        private void SaveInternal()
        {
            lock (WriteLock)
            {
                // Compare in-memory copy with file on disk - if identical, skip this write
                using (var ms = new MemoryStream())
                {
                    // The document is serialized to memory first so it can be compared byte for
                    // byte with the file before anything is written.
                    this.configurationXml.Save(ms);
                    byte[] bytes = ms.ToArray();

                    var diskBytes = File.ReadAllBytes(this.fileName);
                    // A difference in length alone marks a change; the loop only compares
                    // equal-length content and stops at the first differing byte.
                    bool changed = bytes.Length != diskBytes.Length;
                    for (int i = 0; i < bytes.Length && !changed; ++i)
                    {
                        if (bytes[i] != diskBytes[i])
                        {
                            changed = true;
                        }
                    }

                    if (changed)
                    {
                        // Written to a temporary file and then swapped in with File.Replace, which
                        // keeps the previous contents as ".bak".
                        File.WriteAllBytes(this.fileName + ".tmp", bytes);
                        File.Replace(this.fileName + ".tmp", this.fileName, this.fileName + ".bak");
                        Logger.Write(LogLevel.Verbose, "Updating configuration file.");
                    }
                    else
                    {
                        Logger.Write(LogLevel.Trace, "Skipping configuration file update.");
                    }
                }
            }
        }
    }
}
