/*
 * Builds two kinds of dependency-injection containers. The app-wide container picks an Azure
 * credential from configuration and registers a memory cache, a named HTTP client that attaches
 * tokens, identity server options and telemetry. Per-user containers are built from the app
 * container's HTTP client factory and authority. Each holds its own cache, user and tenant token
 * credentials, Graph clients and a SharePoint factory. Both builders accept an optional callback
 * that can add or replace registrations.
 */
using Azure.Core;
using Azure.Identity;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graph;
using System;
using System.Configuration;
using System.Net.Http;
using DaldaVia.Data.Services.Authentication;
using DaldaVia.Data.Services.Graph;
using DaldaVia.Data.Services.NonAsync;

namespace DaldaVia.Data.Services
{
    // This class builds additional services of a global ServiceProvider that exists once per app or webservice instance,
    // and the userspecific services.
    // For example in DaldaVia.Service, it contains services that are not available in DaldaVia.Data and are also global.
    public static class ServiceBuilderHelper
    {
        public static IServiceProvider GetGlobalAppServiceProvider(Action<IServiceCollection> additionalServiceSetup = null)
        {
            // Used for services that need an identity, e.g. Azure.Identity token
            TokenCredential azureTokenCredential = null;
            string azureClientId = ConfigurationManager.AppSettings["AZURE_CLIENT_ID"];
            // With no client id configured, the Azure CLI login is used; otherwise the
            // user-assigned managed identity with that client id is used.
            if (string.IsNullOrEmpty(azureClientId))
            {
                azureTokenCredential = new AzureCliCredential();
            } else
            {
                azureTokenCredential = new ManagedIdentityCredential(azureClientId);
            }

            ServiceCollection serviceCollection = new ServiceCollection();
            serviceCollection.AddMemoryCache();

            serviceCollection.AddSingleton(azureTokenCredential);

            var tcIdentityM2MApiResource = ConfigurationManager.AppSettings["TCIdentityM2MApiResource"] ?? "api://00000000-0000-0000-0000-000000000000/";

            serviceCollection.AddTransient<TokenCredentialHandler>();

            // Every client made under this name gets a TokenCredentialHandler built from the
            // singleton credential and cache. AddHttpClient also registers the IHttpClientFactory
            // that BuildUserServices resolves later.
            serviceCollection.AddHttpClient("TCIdentityM2M")
                .AddHttpMessageHandler((s) =>
                    new TokenCredentialHandler(
                        s.GetRequiredService<TokenCredential>(),
                        s.GetRequiredService<Microsoft.Extensions.Caching.Memory.IMemoryCache>()
                        // should cache the token for the future
                    )
                    { ApiResource = tcIdentityM2MApiResource }
                );

            // Only the identity server base address is set, and BuildUserServices reads it as the
            // authority.
            serviceCollection.AddSingleton(new TCIdentityTokenOptions() { IdentityServerBase = ConfigurationManager.AppSettings["OpenIdConnectAuthority"] ?? "https://auth.identity.example/" });

            serviceCollection.AddSingleton(new TelemetryClient(Microsoft.ApplicationInsights.Extensibility.TelemetryConfiguration.CreateDefault()));

            // Additional services needed in each service provider
            if (additionalServiceSetup != null)
            {
                // Runs after the built-in registrations, so a later registration of the same
                // service type wins when a single instance is resolved.
                additionalServiceSetup(serviceCollection);
            }

            return serviceCollection.BuildServiceProvider();
        }

        public static ServiceProvider BuildUserServices(IServiceProvider globalAppServiceProvider, string userId, Action<IServiceCollection> additionalServiceSetup = null)
        {
            // GetRequiredService throws when the provider lacks IHttpClientFactory or
            // TCIdentityTokenOptions, for example a provider not built by
            // GetGlobalAppServiceProvider.
            return BuildUserServices(globalAppServiceProvider.GetRequiredService<IHttpClientFactory>(), globalAppServiceProvider.GetRequiredService<TCIdentityTokenOptions>().IdentityServerBase, userId, additionalServiceSetup);
        }


        /// <summary>
        /// The authority is joined to the endpoint paths by plain concatenation, so it must end in
        /// "/" for the result to read authority followed by "api/AccessToken/".
        /// </summary>
        public static ServiceProvider BuildUserServices(IHttpClientFactory httpClientFactory, string authority, string userId, Action<IServiceCollection> additionalServiceSetup = null)
        {
            ServiceCollection serviceCollection = new ServiceCollection();
            // The credentials in this container use this cache, not the app-wide one.
            serviceCollection.AddMemoryCache();

            // Let's use a separate TCIdentityTokenCredential per userId so that it cannot be accidentally changed by the users usage later
            serviceCollection.AddSingleton<TokenCredential>(p => new TCIdentityTokenCredential(p.GetRequiredService<Microsoft.Extensions.Caching.Memory.IMemoryCache>(), httpClientFactory, authority + @"api/AccessToken/", userId));

            // The user credential is the singleton registered above, and the tenant credential is
            // a separate instance on the tenant endpoint that shares this container's cache.
            serviceCollection.AddSingleton(p => new TCIdentityCombinedCredential() { UserTokenCredential = p.GetRequiredService<TokenCredential>(), TenantTokenCredential = new TCIdentityTokenCredential(p.GetRequiredService<Microsoft.Extensions.Caching.Memory.IMemoryCache>(), httpClientFactory, authority + @"api/AccessToken/tenant/", userId) });

            // Needed for new Graph API, because SDK requires token creator.
            serviceCollection.AddTransient<GraphServiceClient>(c => new GraphServiceClient(c.GetRequiredService<TokenCredential>(), new[] { "https://graph.microsoft.com/" }));

            // Graph gets a client bound to the user credential and a second client bound to the
            // tenant credential; as transients, both are created anew on each resolution.
            serviceCollection.AddTransient<Graph.Graph>(c => new Graph.Graph(c.GetRequiredService<GraphServiceClient>(), new GraphServiceClient(c.GetRequiredService<TCIdentityCombinedCredential>().TenantTokenCredential, new[] { "https://graph.microsoft.com/" })));

            serviceCollection.AddTransient<SharePointFactory>();

            // Additional services needed in each service provider
            if (additionalServiceSetup != null)
            {
                additionalServiceSetup(serviceCollection);
            }

            // Returns the concrete ServiceProvider so the caller can dispose each per-user
            // container.
            return serviceCollection.BuildServiceProvider();
        }
    }
}
