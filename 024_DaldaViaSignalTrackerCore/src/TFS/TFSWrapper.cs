/*
 * Connects to a TFS team project collection and turns the authenticated user's version control
 * changesets and work item revisions into EntityObject records built by a factory that the caller
 * supplies. Connect must run first, because every property and query reads the Server collection
 * that it sets. HandleChangeSets pulls the history after a given changeset and flattens each
 * changeset into truncated text members. HandleWorkItemChanges runs a WIQL query and emits one
 * entity for each matching revision, copying the mapped core fields. GetChangesetId turns a date
 * into a changeset number, and the static helpers build and cap the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Collections;
using System.Globalization;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker.Core.TFS
{
    public class TFSWrapper
    {
        #region Description

        #region Constants

        /// <summary>
        /// Core fields copied into each work item entity, keyed by the member name they get.
        /// HandleWorkItemChanges reads each pair per revision and skips any pair that throws.
        /// </summary>
        static List<KeyValuePair<CoreField, string>> workItemFieldMappings = new List<KeyValuePair<CoreField, string>>
                {
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.Title, "Title")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.State, "WorkItemState")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.Revision, "Revision")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.AssignedTo, "AssignedTo")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.TeamProject, "Project")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.WorkItemType, "Type")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.AreaPath, "AreaPath")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.IterationPath, "IterationPath")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.NodeName, "NodeName")},
                    {new KeyValuePair<CoreField, string> (Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField.CreatedBy, "CreatedBy")}
                };

        #endregion

        #region Properties

        /// <summary>
        /// Set only by Connect, and assigned there before the collection is fetched.
        /// </summary>
        public string ServerUri { get; private set; }

        public string ServerName
        {
            get
            {
                return Server.Name;
            }
        }

        /// <summary>
        /// Builds a new list from the work item store on each read, so every access goes to the
        /// server.
        /// </summary>
        public IEnumerable<string> Projects
        {
            get
            {
                List<string> projectNames = new List<string>();
                foreach (Project p in Server.GetService<WorkItemStore>().Projects)
                {
                    projectNames.Add(p.Name);
                }
                return projectNames;
            }
        }

        public string AuthenticatedUserDisplayName
        {
            get
            {
                // Display name of the connected identity; HandleWorkItemChanges compares each
                // revision's Changed By value against it.
                return ((TfsConnection)Server).AuthorizedIdentity.DisplayName;
            }
        }

        public string AuthenticatedUserAccountName
        {
            get
            {
                // Account name of the connected identity, passed as the user filter to the
                // changeset history query.
                return ((TfsConnection)Server).AuthorizedIdentity.GetAttribute("Account", null);
            }
        }

        /// <summary>
        /// Null until Connect succeeds, so every member that reads it depends on Connect having
        /// run.
        /// </summary>
        TfsTeamProjectCollection Server { get; set; }

        #endregion

        #endregion
        #region Methods

        /// <summary>
        /// Asks for history from fromChangesetId to Latest, limited to the current account and
        /// recursing under path. includeChanges is true because Changes and WorkItems are read for
        /// each changeset below.
        /// </summary>
        public IEnumerable<EntityObject> HandleChangeSets(Func<EntityObject> createEntityObject, string path, int fromChangesetId)
        { 
            List<EntityObject> result = new List<EntityObject>();

            VersionControlServer vscServer = Server.GetService<VersionControlServer>();

            if (string.IsNullOrEmpty(path)) 
            {
                // An empty or null path widens the query to the whole repository root.
                path = "$/";
            }

            ChangesetVersionSpec fromChangesetVersionSpec = new ChangesetVersionSpec(fromChangesetId);
            var cSets = vscServer.QueryHistory(path, VersionSpec.Latest,
                0, RecursionType.Full,
                AuthenticatedUserAccountName,
                fromChangesetVersionSpec,
                VersionSpec.Latest, int.MaxValue, true, true)
                .Cast<Changeset>()
                .ToList().Where(c =>
                {
                    // The version range includes its lower bound, so the starting changeset is
                    // dropped: with fromChangesetId 120 the result holds 121 and later but never
                    // 120, which lets a caller pass the last id it already handled.
                    return (c.ChangesetId != fromChangesetId);
                });
            foreach (var changeSet in cSets)
            {
                var entity = createEntityObject();
                entity.SetMember("Id", changeSet.ChangesetId);
                entity.SetMember("EventTime", changeSet.CreationDate);
                // Text longer than 160 characters keeps its first 156 characters plus " ...", so
                // the stored value is never longer than 160.
                entity.SetMember("ChangeSetComment", Truncate(changeSet.Comment, 160));
                entity.SetMember("Committer", changeSet.Committer);
                entity.SetMember("Owner", changeSet.Owner);
                // One line per file change, capped at 600 characters in total.
                entity.SetMember("Changes", Truncate(GenerateChangesString(changeSet.Changes), 600));
                entity.SetMember("WorkItems", Truncate(GenerateWorkItemsString(changeSet.WorkItems), 160));
                entity.SetMember("ArtifactUri", changeSet.ArtifactUri.AbsoluteUri);
                result.Add(entity);
            }

            return result;
        }

        /// <summary>
        /// The query filters by calendar day only, since from is written as yyyy-MM-dd. The
        /// revision filter then compares the full timestamp with a strict greater-than, so a
        /// revision at 09:00 is dropped when from is 14:30 on the same day.
        /// </summary>
        public IEnumerable<EntityObject> HandleWorkItemChanges(Func<EntityObject> createEntityObject, string project, DateTime from)
        {
            List<EntityObject> result = new List<EntityObject>();

            Dictionary<string, string> queryParameters = new Dictionary<string, string>();

            WorkItemStore wiStore = Server.GetService<WorkItemStore>();

            string userName = AuthenticatedUserDisplayName;

            string query = " SELECT [Id], [Work Item Type], [State], [Assigned to], [Title], [Changed By], [Changed Date] " +
                           " FROM WorkItems " +
                           " WHERE [System.ChangedBy] EVER @Me" +
                           " AND [Changed Date] >= '" + from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
            // The project goes in as the @project query parameter rather than being pasted into
            // the text, unlike the date.
            if (!string.IsNullOrEmpty(project))
            {
                query += " AND [System.TeamProject] = @project";
                queryParameters.Add("project", project);
            }

            var queryResults = wiStore.Query(query, queryParameters);

            foreach (WorkItem workItem in queryResults)
            {
                // "EVER @Me" matches any item the user changed at some point, which also brings in
                // other people's revisions. This filter keeps only revisions whose Changed By
                // equals the display name, so one work item can yield several entities.
                var revisions = workItem.Revisions.Cast<Revision>().
                    Where(r => r.Fields["Changed By"].Value.Equals(userName) && (DateTime)r.Fields["Changed Date"].Value > from);

                foreach (Revision rev in revisions)
                {
                    var entity = createEntityObject();
                    entity.SetMember("Id", workItem.Id);
                    entity.SetMember("Uri", workItem.Uri.AbsoluteUri);
                    // The direct casts expect both date fields to be set on every revision.
                    entity.SetMember("CreatedDate", (DateTime)rev.Fields[CoreField.CreatedDate].Value);
                    entity.SetMember("EventTime", (DateTime)rev.Fields[CoreField.ChangedDate].Value);
                    entity.SetMember("Description", ExtractField(rev.Fields, CoreField.Description, 160));
                    entity.SetMember("Reason", ExtractField(rev.Fields, CoreField.Reason, 160));
                    entity.SetMember("History", ExtractField(rev.Fields, CoreField.History, 160));

                    // A missing field or a failing SetMember only skips that member; the entity is
                    // still added.
                    foreach (var fieldMapping in workItemFieldMappings)
                    {
                        try
                        {
                            entity.SetMember(fieldMapping.Value, rev.Fields[fieldMapping.Key].Value );
                        }
                        catch (Exception)
                        {
                            //it's better to ignore the field instead of failing at all
                        }
                    }

                    result.Add(entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Asks for at most one changeset up to the date, sorted newest first without change
        /// details, so the result is the latest changeset at or before that date. The method
        /// returns 0 when none exists.
        /// </summary>
        public int GetChangesetId(DateTime date, string path)
        {
            int changesetId = 0;
            VersionControlServer vscServer = Server.GetService<VersionControlServer>();

            var cSets = vscServer.QueryHistory(path, VersionSpec.Latest,
                0, RecursionType.Full,
                null,
                null,
                new DateVersionSpec(date), 1, true, false).Cast<Changeset>();

            // Count() runs the query; when nothing matches, changesetId stays at 0.
            if (cSets.Count() == 1)
            {
                changesetId = cSets.First().ChangesetId;
            }
            return changesetId;
        }

        /// <summary>
        /// Searches the whole repository from the root.
        /// </summary>
        public int GetChangesetId(DateTime date)
        {
            return GetChangesetId(date, "$/");
        }

        /// <summary>
        /// Order matters: validate the URI, store it, fetch the collection, then authenticate. A
        /// malformed string makes the Uri constructor throw before any server call.
        /// </summary>
        public void Connect(string serverUri)
        {
            // Do not connect if no server has been selected
            if (string.IsNullOrEmpty(serverUri))
            {
                throw new ArgumentException("Invalid server Uri.");
            }

            ServerUri = serverUri;
            Server = TfsTeamProjectCollectionFactory.GetTeamProjectCollection(new Uri(ServerUri));

            // Give this a chance to fail if this server doesn't respond
            if (Server == null)
            {
                throw new InvalidOperationException("Could not get TFS server for " + ServerUri + ".");
            }
            // Authenticate using the current identity
            Server.EnsureAuthenticated();
            // EnsureAuthenticated uses the current identity; this check turns a silent failure
            // into an exception.
            if (!Server.HasAuthenticated)
            {
                throw new InvalidOperationException("TFS could not authenticate.");
            }
        }


        #region HelperMethods

        /// <summary>
        /// Null becomes an empty string. Longer input keeps maximumLength - 4 characters plus "
        /// ...", so a 200-character string with a limit of 160 gives 156 + 4 = 160. A limit below 4
        /// would make Substring throw; callers pass 160 or 600.
        /// </summary>
        private static string Truncate(string s, int maximumLength) 
        {
            if (s == null) 
            {
                return string.Empty;
            }
            if (s.Length > maximumLength)
            {
                return s.Substring(0, maximumLength - 4) + " ...";
            }
            return s;
        }
        /// <summary>
        /// Extracts the value of a field as string and truncates it up to the given maximum length
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="coreField"></param>
        /// <param name="maximumLength"></param>
        /// <returns></returns>
        private static string ExtractField(FieldCollection fields, CoreField coreField, int maximumLength)
        {
            string result = null;
            try
            {
                // A non-string value gives null through "as", and a lookup that throws also leaves
                // null; Truncate turns both into an empty string.
                result = fields[coreField].Value as string;
            }
            catch (Exception)
            {
            }

            return Truncate(result, maximumLength);
        }

        /// <summary>
        /// Generate a diff between two TFS revisions of a work item
        /// </summary>
        /// <param name="oldRev"></param>
        /// <param name="newRev"></param>
        /// <returns></returns>
        private static string GenerateDiffString(Revision oldRev, Revision newRev)
        {
            IEnumerable<string> oldFieldNames = oldRev.Fields.Cast<Field>().Select(f => f.Name);
            IEnumerable<string> fieldNames = newRev.Fields.Cast<Field>().Select(f => f.Name);

            // Build the result line by line
            StringBuilder result = new StringBuilder();

            // Check which known fields have changed
            foreach (string field in oldFieldNames.Intersect(fieldNames))
            {
                object oldValue = oldRev.Fields[field].Value;
                object newValue = newRev.Fields[field].Value;
                // Nulls are replaced with the text "null" so that Equals can be called on the old
                // value and both values print readably.
                oldValue = oldValue == null ? "null" : oldValue;
                newValue = newValue == null ? "null" : newValue;
                if (!oldValue.Equals(newValue))
                {
                    // A line reads as "Name: new (old)".
                    result.AppendLine(field + ": " + newValue + " (" + oldValue + ")");
                }
            }

            // Check for new fields
            foreach (string field in fieldNames.Except(oldFieldNames))
            {
                // Fields only in the newer revision are printed with their current value.
                result.AppendLine("new field " + field + ": " + newRev.Fields[field].Value);
            }

            // Check for removed fields
            foreach (string field in oldFieldNames.Except(fieldNames))
            {
                // Fields only in the older revision are printed by name only.
                result.AppendLine("removed field " + field);
            }

            return result.ToString();
        }

        /// <summary>
        /// Concatenates all changeset note fields one per line into a string
        /// </summary>
        /// <param name="notes"></param>
        /// <returns></returns>
        private static string GenerateNotesString(CheckinNoteFieldValue[] notes)
        {
            StringBuilder result = new StringBuilder();

            // Notes with a null or empty value are left out.
            foreach (var checkinNoteFieldValue in notes.Where(n => !string.IsNullOrEmpty(n.Value)))
            {
                result.AppendLine(checkinNoteFieldValue.Name + ": " + checkinNoteFieldValue.Value);
            }

            return result.ToString();
        }

        /// <summary>
        /// Concatenates all workitems associated to a change set, using on line per set
        /// </summary>
        /// <param name="workItems"></param>
        /// <returns></returns>
        private static string GenerateWorkItemsString(WorkItem[] workItems)
        {
            StringBuilder result = new StringBuilder();

            foreach (var workItem in workItems)
            {
                // One "Id: Title" line per linked work item.
                result.AppendLine(workItem.Id + ": " + workItem.Title);
            }

            return result.ToString();
        }

        /// <summary>
        /// Concatenates all file changes belonging to a change set, using one line per change
        /// </summary>
        /// <param name="changes"></param>
        /// <returns></returns>
        private static string GenerateChangesString(Change[] changes)
        {
            StringBuilder result = new StringBuilder();

            foreach (var change in changes)
            {
                // A tab separates the change type from the server path.
                result.AppendLine(change.ChangeType.ToString() + "\t" + change.Item.ServerItem);
            }

            return result.ToString();
        }
        #endregion

        #endregion
    }
}
