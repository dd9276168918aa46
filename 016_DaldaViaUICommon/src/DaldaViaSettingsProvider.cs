/*
 * Persists .NET application settings as child elements of one configuration root in a local XML
 * file. The file is loaded on the first read and rewritten only when its bytes change. Plain
 * settings are stored as text and the setting named ModuleSettings as Base64 bytes. Settings
 * carrying SecureSettingAttribute are encrypted through SecureConfiguration with a cached key and
 * IV. That key and IV are stored in the same file twice, once wrapped with an RSA key container
 * and once with user-scoped DPAPI, so either copy can restore them. Reads must come before writes,
 * because only reading loads the document that SetValue edits.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Text;
using System.Xml;
using DaldaVia.Common;
using System.Security.Cryptography;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// Settings provider that the .NET settings infrastructure calls with GetPropertyValues to load
    /// and SetPropertyValues to save. All state below is per instance except the write lock.
    /// </summary>
    public class DaldaViaSettingsProvider : SettingsProvider
    {
        public DaldaViaSettingsProvider()
        {
        }

        /// <summary>
        /// Name of the RSA key container used both to wrap a newly generated key and IV and to
        /// unwrap them later. Both sides must use the same name, or the stored copies cannot be
        /// decrypted.
        /// </summary>
        private const string KeyContainerName = "DaldaVia_SecureConfiguration";

        /// <summary>
        /// Selects OAEP padding for every RSA Encrypt and Decrypt call. Data wrapped with one
        /// padding mode cannot be unwrapped with the other, so this value must stay fixed once keys
        /// are stored.
        /// </summary>
        private const bool USEOAEP = true;

        private string applicationName;
        
        /// <summary>
        /// Static, so every provider instance in the process serializes its file comparison and
        /// write in SaveInternal.
        /// </summary>
        private static readonly object WriteLock = new object();
        
        /// <summary>
        /// Full path of the XML file, set in Initialize. The temp and backup files use this path
        /// plus .tmp and .bak.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Loaded on the first GetValue and then kept in memory as the working copy that SetValue
        /// edits and SaveInternal writes out.
        /// </summary>
        private XmlDocument configurationXml;

        public override string ApplicationName
        {
            get
            {
                return this.applicationName;
            }

            set
            {
                this.applicationName = value;
            }
        }

        /// <summary>
        /// Symmetric key and IV handed to SecureConfiguration. They are null until
        /// CheckOrInitializeEncryption fills them, and are then reused for the life of the
        /// instance.
        /// </summary>
        private byte[] Key { get; set; }

        private byte[] Iv { get; set; }

        /// <summary>
        /// Ensures the directory and the file exist before any read, because GetValue loads the
        /// file without checking and SaveInternal reads it back for comparison.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            this.fileName = IdentifierHelper.ConfigurationFileName;
            if (!Directory.Exists(Path.GetDirectoryName(this.fileName)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.fileName));
            }

            // Stub for inital configuration store
            if (!File.Exists(this.fileName))
            {
                Logger.Write(LogLevel.Warning, "Configuration at {0} does not exist - initial stub creation.", this.fileName);
                var xmlData = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n</configuration>";
                File.WriteAllText(this.fileName, xmlData, Encoding.UTF8);
            }

            // Make sure name is set - it can be null for some weird reasons.
            if (string.IsNullOrEmpty(name))
            {
                name = "DaldaViaSettingsProvider";
            }

            // ProviderBase.Initialize rejects a null or empty name, which is why a fallback name
            // is set above.
            base.Initialize(name, config);
        }

        /// <summary>
        /// Returns one value per requested property. A property whose element is missing gets its
        /// DefaultValue, so the freshly created stub file yields all defaults.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();

            foreach (SettingsProperty setting in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(setting);
                value.SerializedValue = this.GetValue(setting);
                // Marked clean so that SetPropertyValues writes back only values changed
                // afterward.
                value.IsDirty = false;
                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Writes only dirty values into the in-memory document, then saves once. If no value
        /// actually changed, SaveInternal finds the bytes equal and skips the write.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            foreach (SettingsPropertyValue setting in collection)
            {
                if (setting.IsDirty)
                {
                    this.SetValue(setting);
                }
            }

            this.SaveInternal();
        }

        /// <summary>
        /// Looks up configuration/&lt;name&gt; directly under the root. ModuleSettings text is
        /// decoded from Base64, and invalid Base64 yields null instead of throwing. Secure settings
        /// that have text are decrypted, which may first create or load the key. Empty secure text
        /// and all other settings come back as the raw string.
        /// </summary>
        private object GetValue(SettingsProperty setting)
        {
            if (this.configurationXml == null)
            {
                this.configurationXml = new XmlDocument();
                this.configurationXml.Load(this.fileName);
            }

            XmlNode node = this.configurationXml.SelectSingleNode(@"configuration/" + setting.Name);
            if (node == null)
            {
                return setting.DefaultValue;
            }

            object value;
            if (setting.Name == "ModuleSettings")
            {
                try
                {
                    value = Convert.FromBase64String(node.InnerText);
                }
                catch
                {
                    value = null;
                }
            }
            else if (setting.Attributes.Contains(typeof(SecureSettingAttribute)) && !string.IsNullOrEmpty(node.InnerText))
            {
                this.CheckOrInitializeEncryption();

                using (SecureConfiguration secureConfiguration = new SecureConfiguration(this.Key, this.Iv))
                {
                    value = secureConfiguration.Decrypt(node.InnerText);
                }
            }
            else
            {
                return node.InnerText;
            }

            return value;
        }

        /// <summary>
        /// Mirrors GetValue. It finds or appends the element named after the setting, then writes
        /// empty text for a null value, Base64 for ModuleSettings bytes, ciphertext for non-empty
        /// secure values, or ToString() otherwise. It uses configurationXml without loading it, so
        /// a GetValue call must have run first.
        /// </summary>
        private void SetValue(SettingsPropertyValue setting)
        {
            XmlNode node = this.configurationXml.SelectSingleNode(@"configuration/" + setting.Name);
            if (node == null)
            {
                // New elements are appended at the end of the root, so a setting's position in the
                // file follows the order in which it was first written.
                node = this.configurationXml.DocumentElement.AppendChild(this.configurationXml.CreateNode(XmlNodeType.Element, setting.Name, string.Empty));
            }

            if (setting.SerializedValue == null)
            {
                node.InnerText = string.Empty;
                return;
            }

            if (setting.Name == "ModuleSettings")
            {
                if (setting.SerializedValue is byte[])
                {
                    node.InnerText = Convert.ToBase64String((byte[])setting.SerializedValue);
                }
                else
                {
                    node.InnerText = string.Empty;
                }
            }
            else if (setting.Property.Attributes.Contains(typeof(SecureSettingAttribute)) && !string.IsNullOrEmpty(setting.SerializedValue.ToString()))
            {
                this.CheckOrInitializeEncryption();

                using (SecureConfiguration securityConfiguration = new SecureConfiguration(this.Key, this.Iv))
                {
                    node.InnerText = securityConfiguration.Encrypt(setting.SerializedValue.ToString());
                }
            }
            else
            {
                node.InnerText = setting.SerializedValue.ToString();
            }
        }

        /// <summary>
        /// Fills Key and Iv once per instance, in this order. It generates fresh random values only
        /// when neither stored pair exists; otherwise it unwraps the RSA pair. It then adds a DPAPI
        /// pair if that pair is missing, falls back to unwrapping the DPAPI pair, and throws if
        /// nothing produced both values. Example: a file holding only EncryptedIvPD and
        /// EncryptedKeyPD skips generation and the RSA step and loads through ProtectedData.
        /// </summary>
        private void CheckOrInitializeEncryption()
        {
            if (this.Key == null || this.Iv == null)
            {
                SettingsProperty ivProperty = new SettingsProperty("EncryptedIv");
                SettingsProperty keyProperty = new SettingsProperty("EncryptedKey");
                SettingsProperty ivOptionalProperty = new SettingsProperty("EncryptedIvPD");
                SettingsProperty keyOptionalProperty = new SettingsProperty("EncryptedKeyPD");

                // These four names are read through GetValue as plain settings. A missing element
                // returns the null default, so the as-cast yields null.
                var encryptedIvData = GetValue(ivProperty) as string;
                var encryptedKeyData = GetValue(keyProperty) as string;

                var encryptedIvDataOptional = GetValue(ivOptionalProperty) as string;
                var encryptedKeyDataOptional = GetValue(keyOptionalProperty) as string;

                if (string.IsNullOrEmpty(encryptedIvData) || string.IsNullOrEmpty(encryptedKeyData))
                {
                    // Generation happens only when both the RSA pair and the DPAPI pair are
                    // incomplete. If either pair exists, replacing the key would leave existing
                    // secure values undecryptable.
                    if (string.IsNullOrEmpty(encryptedIvDataOptional) || string.IsNullOrEmpty(encryptedKeyDataOptional))
                    {
                        Logger.Write(LogLevel.Verbose, "Initial crypto key initialization.");

                        this.Key = new byte[32];
                        this.Iv = new byte[16];

                        using (RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create())
                        {
                            randomNumberGenerator.GetBytes(this.Key);
                            randomNumberGenerator.GetBytes(this.Iv);
                        }

                        // Try to use asymmetric encryption.
                        try
                        {
                            CspParameters parameters = new CspParameters();
                            parameters.KeyContainerName = KeyContainerName;

                            using (RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider(parameters))
                            {
                                encryptedIvData = Convert.ToBase64String(rsaCsp.Encrypt(this.Iv, USEOAEP));
                                var serializedValueIv = new SettingsPropertyValue(ivProperty);
                                serializedValueIv.SerializedValue = encryptedIvData;
                                SetValue(serializedValueIv);

                                encryptedKeyData = Convert.ToBase64String(rsaCsp.Encrypt(this.Key, USEOAEP));
                                var serializedValue = new SettingsPropertyValue(keyProperty);
                                serializedValue.SerializedValue = encryptedKeyData;
                                SetValue(serializedValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed RSA wrap is only logged. The new key stays in memory, and
                            // the DPAPI step below stores it.
                            Logger.Write(LogLevel.Error, ex, "Could not persist config encryption key (CSP).");
                        }

                        // If the RSA step failed, nothing in the document changed, and the byte
                        // comparison in SaveInternal skips the write.
                        SaveInternal();
                    }
                }

                // Key is still null here only when a stored pair exists rather than a fresh one
                // being generated, and the RSA pair is tried first.
                if (this.Key == null || this.Iv == null)
                {
                    if (!string.IsNullOrEmpty(encryptedIvData) && !string.IsNullOrEmpty(encryptedKeyData))
                    {
                        try
                        {
                            CspParameters parameters = new CspParameters();
                            parameters.KeyContainerName = DaldaViaSettingsProvider.KeyContainerName;

                            using (RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider(parameters))
                            {
                                this.Iv = rsaCsp.Decrypt(Convert.FromBase64String(encryptedIvData), DaldaViaSettingsProvider.USEOAEP);
                                this.Key = rsaCsp.Decrypt(Convert.FromBase64String(encryptedKeyData), DaldaViaSettingsProvider.USEOAEP);
                                Logger.Write(LogLevel.Info, "Loaded via primary encryption.");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex, "Could not load config encryption key (CSP).");
                        }
                    }
                }

                // Runs whether the key was just generated or unwrapped through RSA, so a file
                // holding only the RSA pair gains a DPAPI copy. If Key is still null here, Protect
                // throws, the catch logs it, and the final check below throws.
                if (string.IsNullOrEmpty(encryptedIvDataOptional) || string.IsNullOrEmpty(encryptedKeyDataOptional))
                {
                    try
                    {
                        encryptedIvDataOptional = Convert.ToBase64String(ProtectedData.Protect(this.Iv, null, DataProtectionScope.CurrentUser));
                        var serializedValueIv = new SettingsPropertyValue(ivOptionalProperty);
                        serializedValueIv.SerializedValue = encryptedIvDataOptional;
                        SetValue(serializedValueIv);

                        encryptedKeyDataOptional = Convert.ToBase64String(ProtectedData.Protect(this.Key, null, DataProtectionScope.CurrentUser));
                        var serializedValue = new SettingsPropertyValue(keyOptionalProperty);
                        serializedValue.SerializedValue = encryptedKeyDataOptional;
                        SetValue(serializedValue);
                        Logger.Write(LogLevel.Verbose, "Initialized secondary encryption.");
                        
                        SaveInternal();
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex, "Could not persist config encryption key (PD).");
                    }
                }

                // Used only when the RSA path left Key or Iv null.
                if (this.Key == null || this.Iv == null)
                {
                    if (!string.IsNullOrEmpty(encryptedIvDataOptional) && !string.IsNullOrEmpty(encryptedKeyDataOptional))
                    {
                        try
                        {
                            this.Iv = ProtectedData.Unprotect(Convert.FromBase64String(encryptedIvDataOptional), null, DataProtectionScope.CurrentUser);
                            this.Key = ProtectedData.Unprotect(Convert.FromBase64String(encryptedKeyDataOptional), null, DataProtectionScope.CurrentUser);
                            Logger.Write(LogLevel.Verbose, "Loaded via secondary encryption.");
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex, "Could not load config encryption key (PD).");
                        }
                    }
                }

                // This exception reaches whoever read or wrote a secure setting; a partial key is
                // never used.
                if (this.Key == null || this.Iv == null)
                {
                    throw new Exception("Could not initialize configuration encryption.");
                }
            }
        }

        /// <summary>
        /// Serializes the document to memory and compares it with the file. Lengths are compared
        /// first, so the byte loop only runs on arrays of equal length. Example: 120 bytes in
        /// memory against 118 on disk counts as a change without entering the loop. With equal
        /// lengths, the loop stops at the first differing byte.
        /// </summary>
        private void SaveInternal()
        {
            lock (WriteLock)
            {
                // Compare current configuration data and existing configuration data on disk before save to avoid unnecessary writes.
                using (MemoryStream ms = new MemoryStream())
                {
                    this.configurationXml.Save(ms);
                    var current = ms.ToArray();

                    var existing = File.ReadAllBytes(this.fileName);
                    bool changed = current.Length != existing.Length;
                    for (var i = 0; i < current.Length && !changed; i++)
                    {
                        if (current[i] != existing[i])
                        {
                            changed = true;
                        }
                    }

                    if (changed)
                    {
                        // Always store a backup file as well.
                        File.WriteAllBytes(this.fileName + ".tmp", current);
                        // The new content is written to .tmp first, so the live file is never
                        // partly overwritten. File.Replace then swaps it into place and keeps the
                        // previous content as .bak.
                        File.Replace(this.fileName + ".tmp", this.fileName, this.fileName + ".bak");
                        Logger.Write(LogLevel.Verbose, "Updating configuration file.");
                    }
                    else
                    {
                        Logger.Write(LogLevel.Info, "Skipping configuration file update.");
                    }
                }
            }
        }
    }
}
