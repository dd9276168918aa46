/*
 * Gets access tokens for one user from an HTTP identity endpoint and keeps them in a shared memory
 * cache. The constructor fixes a base address ending in "resource=", so a fetch only has to append
 * the requested scope. GetTokenAsync checks the cache and fetches only on a miss, and GetToken
 * blocks on that same async path.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;

namespace DaldaVia.Data.Services.Authentication
{
    public class TCIdentityTokenCredential : TokenCredential
    {
        private string baseUri;
        private readonly IHttpClientFactory clientFactory;
        private readonly IMemoryCache memoryCache;

        public TCIdentityTokenCredential(IMemoryCache memoryCache, IHttpClientFactory httpClientFactory, string endpoint, string userId)
        {
            // Example: an endpoint path of "/tokens/" with userId "42" gives the path "/tokens/42"
            // and the query "?resource="; no separator is added before the user id.
            var builder = new UriBuilder(endpoint);
            builder.Path += userId;
            builder.Query = "resource=";

            this.baseUri = builder.ToString();
            this.clientFactory = httpClientFactory;
            this.memoryCache = memoryCache;
        }

        public override AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            return this.GetTokenAsync(requestContext, cancellationToken).GetAwaiter().GetResult();
        }

        public override async ValueTask<AccessToken> GetTokenAsync(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            // The entry expires one minute before the token does, so a cached token is never
            // handed out in its final minute.
            return await this.memoryCache.GetOrCreateAsync(GetCacheKey(requestContext), async ce =>
            {
                var token = await GetTokenInternal(requestContext, cancellationToken);
                ce.AbsoluteExpiration = token.ExpiresOn.AddMinutes(-1);
                return token;
            });
        }

        private string GetCacheKey(TokenRequestContext requestContext)
        {
            // The key combines the base address, tenant, scopes and claims, so requests that
            // differ in any of these never share a token.
            return "TCITC@" + this.baseUri + "@" + requestContext.TenantId + "@" + string.Join("|", requestContext.Scopes) + "@" + string.Join("|", requestContext.Claims);
        }

        private async ValueTask<AccessToken> GetTokenInternal(TokenRequestContext requestContext, CancellationToken cancellationToken)
        {
            var httpClient = this.clientFactory.CreateClient("TCIdentityM2M");
            // Single throws unless exactly one scope is requested, and that scope is appended
            // as-is after "resource=".
            var uri = this.baseUri + requestContext.Scopes.Single();
            using (var response = await httpClient.GetAsync(uri))
            {
                // A non-success status throws HttpRequestException. The body must be JSON with a
                // "token" string and a parseable "expiresOn" date, or GetProperty or GetDateTimeOffset
                // throws.
                response.EnsureSuccessStatusCode();
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    using (var document = await JsonDocument.ParseAsync(stream))
                    {
                        return new AccessToken(document.RootElement.GetProperty("token").GetString(), document.RootElement.GetProperty("expiresOn").GetDateTimeOffset());
                    }
                }
            }
        }
    }
}
