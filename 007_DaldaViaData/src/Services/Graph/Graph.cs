/*
 * Pairs two Graph clients. SharePoint uses the tenant client for every drive request and the user
 * client only to look up the signed-in user.
 */
using Microsoft.Graph;

namespace DaldaVia.Data.Services.Graph
{
    public class Graph
    {
        public Graph(GraphServiceClient userGraphServiceClient, GraphServiceClient tenantGraphServiceClient)
        {
            this.UserGraphServiceClient = userGraphServiceClient;
            this.TenantGraphServiceClient = tenantGraphServiceClient;
        }
        
        public GraphServiceClient UserGraphServiceClient { get; set; }

        public GraphServiceClient TenantGraphServiceClient { get; set; }
    }
}
