/*
 * Wraps a site's document library in the Graph SDK behind blocking methods. Connect resolves the
 * drive once, and later load, store and delete calls address items by that drive's id plus a path
 * or an item id. Connect must run first, because every other method reads Drive.Id and fails while
 * Drive is still null. Each method runs its Graph calls inside Task.Run, blocks on the result and
 * turns any ODataError into a SharePointException whose message is the error code and text. Drive
 * requests use the tenant client; only the current-user lookup in StoreFile uses the user client.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Drives.Item.Items.Item;
using Microsoft.Graph.Drives.Item.Items.Item.CreateLink;
using Microsoft.Graph.Drives.Item.Items.Item.Invite;
using Microsoft.Graph.Models;
using Microsoft.Graph.Models.ODataErrors;
using DaldaVia.Data.Services.Graph;

namespace DaldaVia.Data.Services.NonAsync
{
    public class SharePoint
    {
        public SharePoint(string siteId, Services.Graph.Graph graph)
            : this(siteId, null, graph)
        {
        }

        public SharePoint(string siteId, string driveId, Services.Graph.Graph graph)
        {
            this.SiteId = siteId;
            this.DriveId = driveId;
            this.Graph = graph;
        }

        public void Connect()
        {
            // The awaits run on a thread-pool thread and GetResult blocks until they finish, so a
            // blocking caller's synchronization context is never captured; GetResult rethrows the
            // exception itself rather than an AggregateException.
            Task.Run(async () =>
            {
                try
                {
                    // Without a drive id the site's default document library is used; otherwise
                    // the named drive of that site is used.
                    if (string.IsNullOrEmpty(this.DriveId))
                    {
                        this.Drive = await this.Graph.TenantGraphServiceClient.Sites[this.SiteId].Drive.GetAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        this.Drive = await this.Graph.TenantGraphServiceClient.Sites[this.SiteId].Drives[this.DriveId].GetAsync().ConfigureAwait(false);
                    }
                }
                catch (ODataError e)
                {
                    throw new SharePointException(string.Format("{0}: {1}", e.Error.Code, e.Error.Message), e);
                }
            }).GetAwaiter().GetResult();
        }

        private string SiteId { get; }

        private string DriveId { get; }

        private Services.Graph.Graph Graph { get; }

        /// <summary>
        /// Null until Connect succeeds. Its Id addresses every later request and its WebUrl
        /// prefixes the Word URI built in StoreFile.
        /// </summary>
        public Microsoft.Graph.Models.Drive Drive { get; private set; }

        public Stream LoadFile(string filePath)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // The path is first resolved against the drive root to get an item, and that
                    // item's id then fetches the raw content; a missing path fails here as an
                    // ODataError.
                    var item = await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Root.ItemWithPath(filePath).GetAsync().ConfigureAwait(false);
                    return await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[item.Id].Content.GetAsync().ConfigureAwait(false);
                }
                catch (ODataError e)
                {
                    throw new SharePointException(string.Format("{0}: {1}", e.Error.Code, e.Error.Message), e);
                }
            }).GetAwaiter().GetResult();
        }

        public Stream LoadFile(string filePath, string format)
        {
            return Task.Run(async () =>
            {
                try
                {
                    var drive = await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Root.ItemWithPath(filePath).GetAsync().ConfigureAwait(false);
                    // The request is built by hand so a format query can be added: the template
                    // gains a format variable and the value fills it, e.g. format "pdf" gives
                    // ".../content?format=pdf", and the reply is read as a raw stream.
                    var requestInformation = this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[drive.Id].Content.ToGetRequestInformation();
                    requestInformation.UrlTemplate += "{?format}";
                    requestInformation.QueryParameters.Add("format", format);
                    return await this.Graph.TenantGraphServiceClient.RequestAdapter.SendPrimitiveAsync<Stream>(requestInformation).ConfigureAwait(false);
                }
                catch (ODataError e)
                {
                    throw new SharePointException(string.Format("{0}: {1}", e.Error.Code, e.Error.Message), e);
                }
            }).GetAwaiter().GetResult();
        }

        public SharePointFileInfo StoreFile(string filePath, byte[] bytes)
        {
            return Task.Run(async () =>
                {
                    try
                    {
                        // The whole byte array goes up in a single PUT, which creates the file at
                        // filePath or replaces its content.
                        using (MemoryStream stream = new MemoryStream(bytes))
                        {
                            // Upload Content
                            await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Root.ItemWithPath(filePath).Content.PutAsync(stream).ConfigureAwait(false);

                            // Get Info
                            var drive = await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Root.ItemWithPath(filePath).GetAsync().ConfigureAwait(false);

                            // Create Link
                            var createLinkRequestBody = new CreateLinkPostRequestBody() { Type = "edit", Scope = "organization" };
                            // An organization-scoped edit link lets members of the tenant open the
                            // file for editing; its URL becomes LinkWebUrl.
                            var link = await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[drive.Id].CreateLink.PostAsync(createLinkRequestBody).ConfigureAwait(false);

                            // Add Invite
                            var userId = (await this.Graph.UserGraphServiceClient.Me.GetAsync().ConfigureAwait(false)).Id;
                            // The current user, looked up through the user client, gets write
                            // access directly. No email is sent, and sign-in is required to use
                            // the grant.
                            var invitePostRequestBody = new InvitePostRequestBody()
                            {
                                SendInvitation = false,
                                RequireSignIn = true,
                                Roles = new System.Collections.Generic.List<string>() { "write" },
                                Recipients = new System.Collections.Generic.List<DriveRecipient>() { new DriveRecipient() { ObjectId = userId } }
                            };
                            await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Root.ItemWithPath(filePath).Invite.PostAsync(invitePostRequestBody).ConfigureAwait(false);

                            // WordUrl joins the drive's web URL and filePath with no separator, so
                            // the separator has to come from one of them; the ms-word:ofe|u|
                            // prefix asks Word to open that address for editing.
                            return new SharePointFileInfo()
                            {
                                Id = drive.Id,
                                WebUrl = drive.WebUrl,
                                WordUrl = new Uri(string.Format("ms-word:ofe|u|{0}{1}", this.Drive.WebUrl, filePath)),
                                LinkWebUrl = link.Link.WebUrl
                            };
                        }
                    }
                    catch (ODataError e)
                    {
                        throw new SharePointException(string.Format("{0}: {1}", e.Error.Code, e.Error.Message), e);
                    }
                }).GetAwaiter().GetResult();
        }

        public bool DeleteItem(string id)
        {
            return Task.Run(async () =>
            {
                try
                {
                    // The item is read before it is deleted so that its parent reference is still
                    // available afterwards. An itemNotFound from this read or from the delete
                    // returns false instead of throwing.
                    var item = await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[id].GetAsync().ConfigureAwait(false);
                    
                    await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[id].DeleteAsync().ConfigureAwait(false);

                    // An item with no parent reference has no folder to tidy up.
                    if (item.ParentReference == null)
                    {
                        return true;
                    }

                    // Only a parent whose last path segment parses as a GUID is treated as
                    // removable. A parent path ending in "/Docs/" followed by a GUID passes; one
                    // ending in "/Docs", or with a trailing slash, does not.
                    var parentPath = item.ParentReference.Path;
                    var lastSlashIndex = parentPath.LastIndexOf('/');
                    if (lastSlashIndex > 0 && lastSlashIndex + 1 < parentPath.Length && Guid.TryParse(parentPath.Substring(lastSlashIndex + 1), out Guid guid))
                    {
                        // count starts at 0 and stays 0 when the parent is already gone, so that
                        // case also reaches the delete attempt below.
                        int? count = 0;
                        try
                        {
                            count = await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[item.ParentReference.Id].Children.Count.GetAsync();
                        }
                        catch (ODataError e) when (e.Error.Code == "itemNotFound")
                        { }
                        // The folder is removed only when its child count is exactly zero; a null
                        // count leaves it in place.
                        if (count.HasValue && (count.Value == 0))
                        {
                            try
                            {
                                // Any failure while removing the folder is ignored, so the call
                                // still reports the item itself as deleted.
                                await this.Graph.TenantGraphServiceClient.Drives[this.Drive.Id].Items[item.ParentReference.Id].DeleteAsync().ConfigureAwait(false);
                            }
                            catch (Exception)
                            { }
                        }
                    }

                    return true;
                }
                catch (ODataError e) when (e.Error.Code == "itemNotFound")
                {
                    return false;
                }
                catch (ODataError e)
                {
                    throw new SharePointException(string.Format("{0}: {1}", e.Error.Code, e.Error.Message), e);
                }
            }).GetAwaiter().GetResult();
        }
    }
}
