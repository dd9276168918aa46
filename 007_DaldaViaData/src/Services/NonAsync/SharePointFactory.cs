/*
 * Creates SharePoint instances that share one Graph and are already connected, so callers never
 * receive one whose Drive is null; connection errors surface here as SharePointException.
 */
namespace DaldaVia.Data.Services.NonAsync
{
    public class SharePointFactory
    {
        public SharePointFactory(Graph.Graph graph)
        {
            this.Graph = graph;
        }

        private Graph.Graph Graph { get; }

        public SharePoint Connect(string siteId)
        {
            var sharePoint = new SharePoint(siteId, this.Graph);
            sharePoint.Connect();
            
            return sharePoint;
        }

        public SharePoint Connect(string siteId, string driveId)
        {
            var sharePoint = new SharePoint(siteId, driveId, this.Graph);
            sharePoint.Connect();

            return sharePoint;
        }
    }
}
