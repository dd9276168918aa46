using System;

namespace DaldaVia.Data.RoutingService
{
    /// <summary>
    /// Hook that creates the routing service client for an endpoint address, user name and
    /// password; LegacySyncCe.Register sets it.
    /// </summary>
    public static class LegacyConnectionInformation
    {
        public static Func<string, string, string, IRoutingService> GetRoutingService { get; set; }
    }
}
