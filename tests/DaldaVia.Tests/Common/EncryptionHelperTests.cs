/*
 * Round-trips a generated key through password-based encryption, and checks that the
 * account-derived database password is deterministic and long enough.
 */
using System.Security.Cryptography;
using System.Text;
using DaldaVia.Common;
using Xunit;

namespace DaldaVia.Tests.Common
{
    public class EncryptionHelperTests
    {
        [Fact]
        public void A_key_protected_with_a_password_comes_back_only_with_that_password()
        {
            var blobKey = EncryptionHelper.GenerateKey();
            var salt = EncryptionHelper.GenerateSalt();
            var protectedKey = EncryptionHelper.Encrypt(blobKey, EncryptionHelper.DeriveKey("secret", salt));

            Assert.Equal(blobKey, EncryptionHelper.Decrypt(protectedKey, EncryptionHelper.DeriveKey("secret", salt)));
            // With the wrong key, decryption may either throw CryptographicException or return
            // different bytes; both outcomes pass, and only returning the original key fails.
            try
            {
                Assert.NotEqual(blobKey, EncryptionHelper.Decrypt(protectedKey, EncryptionHelper.DeriveKey("wrong", salt)));
            }
            catch (CryptographicException)
            {
            }
        }

        [Fact]
        public void The_database_password_derived_from_an_account_is_stable_and_long_enough()
        {
            // A fixed salt makes the derivation repeatable, so the same account name always gives
            // the same password and a different name gives a different one.
            var salt = Encoding.UTF8.GetBytes("ENCRYPTION_SALT_PLACEHOLDER");
            var password = EncryptionHelper.StringFromKey(EncryptionHelper.DeriveKey("account", salt));

            Assert.Equal(password, EncryptionHelper.StringFromKey(EncryptionHelper.DeriveKey("account", salt)));
            Assert.True(password.Length >= 40);
            Assert.NotEqual(password, EncryptionHelper.StringFromKey(EncryptionHelper.DeriveKey("other", salt)));
        }
    }
}
