using System;
using System.IO;
using System.Security.Cryptography;

namespace DaldaVia.Common
{
    /// <summary>
    /// AES-256 encryption of blobs and keys. Keys are random or derived from a password and a salt
    /// (PBKDF2); an encrypted block is the random IV followed by the cipher text. Decrypting with a
    /// wrong key throws a <see cref="CryptographicException"/>.
    /// </summary>
    public static class EncryptionHelper
    {
        private const int KeySize = 32;
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public static byte[] GenerateKey()
        {
            return RandomBytes(KeySize);
        }

        public static byte[] GenerateSalt()
        {
            return RandomBytes(SaltSize);
        }

        public static byte[] DeriveKey(string password, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                return derive.GetBytes(KeySize);
            }
        }

        /// <summary>
        /// The key as hexadecimal text (two characters per byte).
        /// </summary>
        public static string StringFromKey(byte[] key)
        {
            return BitConverter.ToString(key).Replace("-", string.Empty);
        }

        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            using (var result = new MemoryStream())
            {
                aes.Key = key;
                aes.GenerateIV();
                result.Write(aes.IV, 0, aes.IV.Length);
                using (var encryptor = aes.CreateEncryptor())
                using (var crypto = new CryptoStream(result, encryptor, CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                }

                return result.ToArray();
            }
        }

        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.Key = key;
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return bytes;
        }
    }
}
