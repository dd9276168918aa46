/*
 * Checks signatures appended to script text and finds signing certificates in the Windows
 * certificate stores by thumbprint. Both the Python and the VB checks match a trailing signature
 * block and compare its thumbprint with the certificate's. They then verify the Base64 signature
 * as RSA PKCS#1 SHA-256 over the UTF-8 bytes of the text before the block. The match starts at the
 * line break in front of the block, so that line break is not part of the signed content.
 */
namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Signed Python scripts: the script text is followed by a comment block naming the signing certificate's
    /// thumbprint and holding the RSA/SHA-256 signature (Base64) of the UTF-8 text before the block.
    /// </summary>
    internal static class CertificateHelper
    {
        /// <summary>
        /// The pattern is anchored by \s*$, so the block must come last and may be followed only by
        /// whitespace.
        /// </summary>
        private static readonly Regex SignatureBlock = new Regex(
            @"\r?\n# SIG # Begin signature block\r?\n# Thumbprint: (?<thumbprint>[0-9A-Fa-f]+)\r?\n# Signature: (?<signature>[A-Za-z0-9+/=]+)\r?\n# SIG # End signature block\s*$");

        private static readonly Regex VBSignatureBlock = new Regex(
            @"\r?\n'' SIG '' Begin signature block\r?\n'' SIG '' Thumbprint: (?<thumbprint>[0-9A-Fa-f]+)\r?\n'' SIG '' Signature: (?<signature>[A-Za-z0-9+/=]+)\r?\n'' SIG '' End signature block\s*$");

        /// <summary>
        /// thumbprint is passed by ref and is left unchanged when no block is found.
        /// </summary>
        internal static bool TryGetThumbprintFromPythonScriptSignature(string script, ref string thumbprint)
        {
            var match = SignatureBlock.Match(script);
            if (match.Success)
            {
                thumbprint = match.Groups["thumbprint"].Value;
            }

            return match.Success;
        }

        /// <summary>
        /// Finds the certificate with the thumbprint in the user's or the machine's personal or trusted publisher store.
        /// </summary>
        internal static X509Certificate2 GetSigningCertificate(string thumbprint)
        {
            // Stores are searched in this order: user My, user TrustedPublisher, machine My,
            // machine TrustedPublisher. The first match is returned.
            foreach (var location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                foreach (var name in new[] { StoreName.My, StoreName.TrustedPublisher })
                {
                    var store = new X509Store(name, location);
                    try
                    {
                        // OpenExistingOnly makes a missing store throw CryptographicException
                        // instead of being created, and the catch below treats that as no
                        // certificate.
                        store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                        // validOnly is false, so expired or untrusted certificates are still
                        // returned; no chain is checked here.
                        var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                        if (found.Count > 0)
                        {
                            return found[0];
                        }
                    }
                    catch (CryptographicException)
                    {
                        // a store that does not exist holds no certificate
                    }
                    finally
                    {
                        // The finally block also runs on the early return inside the loop.
                        store.Close();
                    }
                }
            }

            return null;
        }

        internal static bool IsValidSignedPythonScript(string script, X509Certificate2 certificate)
        {
            var match = SignatureBlock.Match(script);
            // The thumbprint is compared case-insensitively, because the hex in the block may be
            // in either case. certificate must not be null.
            if (!match.Success || !string.Equals(match.Groups["thumbprint"].Value, certificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // The signed content is everything before match.Index. Text before the block cannot be
            // edited without breaking verification.
            var content = Encoding.UTF8.GetBytes(script.Substring(0, match.Index));
            using (var rsa = certificate.GetRSAPublicKey())
            {
                // A certificate with no RSA public key returns null and fails the check.
                return rsa != null && rsa.VerifyData(content, Convert.FromBase64String(match.Groups["signature"].Value), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        /// <summary>
        /// Signed report code (Visual Basic): the same block as VB comments ("'' SIG '' Begin signature block", ...),
        /// signed by one of the certificates.
        /// </summary>
        internal static bool IsValidSignedVBScriptMultipleCerts(this string script, IEnumerable<X509Certificate2> certificates)
        {
            var match = VBSignatureBlock.Match(script);
            // A null certificate collection, like a missing block, returns false.
            if (!match.Success || certificates == null)
            {
                return false;
            }

            var content = Encoding.UTF8.GetBytes(script.Substring(0, match.Index));
            var signature = Convert.FromBase64String(match.Groups["signature"].Value);
            // Only certificates whose thumbprint matches the block are tried. One successful
            // verification is enough, and an empty set of matches gives false.
            return certificates.Where(c => string.Equals(match.Groups["thumbprint"].Value, c.Thumbprint, StringComparison.OrdinalIgnoreCase)).Any(c =>
            {
                using (var rsa = c.GetRSAPublicKey())
                {
                    return rsa != null && rsa.VerifyData(content, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            });
        }

        internal static bool IsValidSignedPythonScriptMultipleCerts(string script, IEnumerable<X509Certificate2> certificates)
        {
            // Each certificate runs the full Python check again, including the regex match; the
            // result is true if any one of them verifies.
            return certificates != null && certificates.Any(c => IsValidSignedPythonScript(script, c));
        }
    }
}
