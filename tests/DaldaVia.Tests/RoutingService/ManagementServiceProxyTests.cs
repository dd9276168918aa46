/*
 * Checks that ManagementServiceProxy.Create refuses an address that is not absolute, and that a
 * created proxy refuses download lookup, user listing, tenant registration and user deletion with
 * NotSupportedException.
 */
using System;
using DaldaVia.Data.RoutingService;
using Xunit;

namespace DaldaVia.Tests.RoutingService
{
    public class ManagementServiceProxyTests
    {
        [Fact]
        public void An_address_must_be_absolute_and_account_management_is_never_sent_to_the_server()
        {
            // A host and path without a scheme is not an absolute address, and Create refuses it
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => ManagementServiceProxy.Create("management.example/service", "user", "secret"));

            var proxy = ManagementServiceProxy.Create("https://management.example/service", "user", "secret");
            Assert.Throws<NotSupportedException>(() => proxy.GetDownloadFilename("1.0"));
            Assert.Throws<NotSupportedException>(() => proxy.GetUsers("tenant"));
            Assert.Throws<NotSupportedException>(() => proxy.RegisterForTenantCreation("user", "secret", "First", "Last", "Company", false));
            Assert.Throws<NotSupportedException>(() => proxy.DeleteUser("user"));
        }
    }
}
