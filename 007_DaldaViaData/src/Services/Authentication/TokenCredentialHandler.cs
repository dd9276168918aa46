/*
 * HTTP handler that puts a bearer token on every outgoing request. It asks the wrapped credential
 * for a token for ApiResource and caches it in the shared memory cache until one minute before it
 * expires.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;
using Microsoft.Extensions.Caching.Memory;

namespace DaldaVia.Data.Services.Authentication
{
    public class TokenCredentialHandler : DelegatingHandler
    {
        private TokenCredential credential { get; }
        private IMemoryCache memoryCache { get; }

        public TokenCredentialHandler(TokenCredential credential, IMemoryCache memoryCache)
        {
            this.credential = credential;
            this.memoryCache = memoryCache;
        }

        /// <summary>
        /// Must be set before the first request, because it is both the single requested scope and
        /// part of the cache key.
        /// </summary>
        public String ApiResource { get; set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The key holds the credential instance and ApiResource, so only handlers with the same
            // credential, the same resource and the same cache share one token.
            var accessToken = await this.memoryCache.GetOrCreateAsync(("TCH@", this.credential, this.ApiResource), async ce =>
            {
                TokenRequestContext tokenRequestContext = new TokenRequestContext(new[] { this.ApiResource });
                AccessToken token = await this.credential.GetTokenAsync(tokenRequestContext, cancellationToken);
                ce.AbsoluteExpiration = token.ExpiresOn.AddMinutes(-1);
                return token;
            });
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken.Token);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
