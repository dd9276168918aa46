namespace DaldaVia.UI.Common
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// The secure configuration class, which encrypts strings and supports server-based storage of the key to decrypt.
    /// </summary>
    public class SecureConfiguration : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureConfiguration"/> class.
        /// </summary>
        /// <param name="containerName">
        /// The name for the encryption key on the server.
        /// </param>
        public SecureConfiguration(string containerName)
        {
            this.ContainerName = containerName;

            // Under a FIPS-only policy, creating RijndaelManaged throws, so the CSP-backed AES is
            // used instead. Either way a random key and IV are generated. Earlier data decrypts
            // only after the stored key and IV are set back.
            if (CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                this.Algorithm = new AesCryptoServiceProvider();
            }
            else
            {
                this.Algorithm = new RijndaelManaged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureConfiguration"/> class with a stored
        /// key and initialization value (kept by the caller, e.g. the settings provider).
        /// </summary>
        public SecureConfiguration(byte[] key, byte[] iv)
            : this((string)null)
        {
            this.Algorithm.Key = key;
            this.Algorithm.IV = iv;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name for the encryption key on the server.
        /// </summary>
        public string ContainerName { get; private set; }

        /// <summary>
        /// Gets or sets the encrypted key.
        /// </summary>
        public string EncryptedKey
        {
            get
            {
                // The symmetric key is wrapped with OAEP padding by the RSA key in the named
                // container. The container is created on first use and persists, and only its key
                // can unwrap the value.
                const bool USEOAEP = true;

                var rsaCspParams = new CspParameters
                {
                    KeyContainerName = this.ContainerName
                };

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(rsaCspParams))
                {
                    return Convert.ToBase64String(rsa.Encrypt(this.Algorithm.Key, USEOAEP));
                }
            }

            set
            {
                const bool USEOAEP = true;

                var rsaCspParams = new CspParameters
                {
                    KeyContainerName = this.ContainerName
                };

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(rsaCspParams))
                {
                    // Replaces the current key. A value wrapped under another container's key
                    // throws CryptographicException, and a value that is not Base64 throws
                    // FormatException.
                    this.Algorithm.Key = rsa.Decrypt(Convert.FromBase64String(value), USEOAEP);
                }
            }
        }

        /// <summary>
        /// Gets or sets the encrypted initialization value.
        /// </summary>
        public string EncryptedIV
        {
            get
            {
                const bool USEOAEP = true;

                var rsaCspParams = new CspParameters
                {
                    KeyContainerName = this.ContainerName
                };

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(rsaCspParams))
                {
                    // Same scheme as EncryptedKey. Both must be restored before Decrypt works on
                    // earlier data.
                    return Convert.ToBase64String(rsa.Encrypt(this.Algorithm.IV, USEOAEP));
                }
            }

            set
            {
                const bool USEOAEP = true;

                var rsaCspParams = new CspParameters
                {
                    KeyContainerName = this.ContainerName
                };

                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(rsaCspParams))
                {
                    this.Algorithm.IV = rsa.Decrypt(Convert.FromBase64String(value), USEOAEP);
                }
            }
        }

        /// <summary>
        /// Gets or sets the symmetric algorithm.
        /// </summary>
        private SymmetricAlgorithm Algorithm { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// The encrypt method.
        /// </summary>
        /// <param name="plain">
        /// The plain string.
        /// </param>
        /// <returns>
        /// The encrypted string.
        /// </returns>
        public string Encrypt(string plain)
        {
            using (var encryptor = this.Algorithm.CreateEncryptor())
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream encryptingStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter writes UTF-8 without a byte order mark by default.
                        using (StreamWriter encryptingStreamWriter = new StreamWriter(encryptingStream))
                        {
                            encryptingStreamWriter.Write(plain);
                        }
                    }

                    // Read only after the CryptoStream is disposed, because that is when the final
                    // padded block is written. ToArray still works on the closed MemoryStream.
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        /// <summary>
        /// The decrypt method.
        /// </summary>
        /// <param name="encrypted">
        /// The encrypted string.
        /// </param>
        /// <returns>
        /// The decrypted string.
        /// </returns>
        public string Decrypt(string encrypted)
        {
            using (var decryptor = this.Algorithm.CreateDecryptor())
            {
                // A null input throws ArgumentNullException. A wrong key or IV usually fails with
                // CryptographicException on the padding.
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(encrypted)))
                {
                    using (CryptoStream decryptedStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader decryptedStreamReader = new StreamReader(decryptedStream))
                        {
                            return decryptedStreamReader.ReadToEnd();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The dispose method.
        /// </summary>
        public void Dispose()
        {
            // Clears the key material, so the instance must not be used afterwards.
            this.Algorithm.Clear();
        }

        #endregion
    }
}
