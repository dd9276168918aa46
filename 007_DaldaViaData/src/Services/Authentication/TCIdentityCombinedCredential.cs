/*
 * Pairs the credential for user-level calls with the one for tenant-level calls.
 */
using Azure.Core;

namespace DaldaVia.Data.Services.Authentication
{
    public class TCIdentityCombinedCredential
    {
        public TokenCredential UserTokenCredential { get; set; }

        public TokenCredential TenantTokenCredential { get; set; }
    }
}
