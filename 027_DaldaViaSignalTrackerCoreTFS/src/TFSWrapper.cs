/*
 * Wraps a TFS project collection connection to turn version-control and work-item activity into
 * EntityObject records. Connect must run first, because every other member reads the Server
 * property it sets. HandleChangeSets queries the current user's changesets after a given id, and
 * HandleWorkItemChanges queries work item revisions that user made after a given time. Both fill
 * objects from a caller-supplied factory and cap text with Truncate. GetChangesetId finds a
 * changeset id for a date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker.Core.TFS {

    public class TFSWrapper : ITFS {

        /// <summary>
        /// Pairs a work item core field with the member name it is copied to in
        /// HandleWorkItemChanges.
        /// </summary>
        private static List<KeyValuePair<CoreField, string>> workItemFieldMappings = new List<KeyValuePair<CoreField, string>>(new KeyValuePair<CoreField, string>[] {
            new KeyValuePair<CoreField, string>(CoreField.Title, "Title"),
            new KeyValuePair<CoreField, string>(CoreField.State, "WorkItemState"),
            new KeyValuePair<CoreField, string>(CoreField.Rev, "Revision"),
            new KeyValuePair<CoreField, string>(CoreField.AssignedTo, "AssignedTo"),
            new KeyValuePair<CoreField, string>(CoreField.TeamProject, "Project"),
            new KeyValuePair<CoreField, string>(CoreField.WorkItemType, "Type"),
            new KeyValuePair<CoreField, string>(CoreField.AreaPath, "AreaPath"),
            new KeyValuePair<CoreField, string>(CoreField.IterationPath, "IterationPath"),
            new KeyValuePair<CoreField, string>(CoreField.NodeName, "NodeName"),
            new KeyValuePair<CoreField, string>(CoreField.CreatedBy, "CreatedBy"),
        });
        public string ServerUri { get; private set; }
        public string ServerName {
            get {
                return Server.Name;
            }
        }

        public IEnumerable<string> Projects {
            get {
                var result = new List<string>();
                WorkItemStore store = Server.GetService<WorkItemStore>();
                foreach (Project project in store.Projects) {
                    result.Add(project.Name);
                }
                return result;
            }
        }

        public string AuthenticatedUserDisplayName {
            get {
                return Server.AuthorizedIdentity.DisplayName;
            }
        }

        public string AuthenticatedUserAccountName {
            get {
                return Server.AuthorizedIdentity.GetAttribute("Account", null);
            }
        }

        /// <summary>
        /// Null until Connect succeeds.
        /// </summary>
        private TfsTeamProjectCollection Server { get; set; }

        /// <summary>
        /// The account name, not the display name, filters the history query by user.
        /// </summary>
        public IEnumerable<EntityObject> HandleChangeSets(Func<EntityObject> createEntityObject, string path, int fromChangesetId) {
            var result = new List<EntityObject>();
            VersionControlServer vcs = Server.GetService<VersionControlServer>();
            if (String.IsNullOrEmpty(path)) {
                path = "$/";
            }
            var fromVersionSpec = new ChangesetVersionSpec(fromChangesetId);
            var changeSets = vcs.QueryHistory(
                path: path, version: VersionSpec.Latest, deletionId: 0, recursion: RecursionType.Full, user: this.AuthenticatedUserAccountName,
                versionFrom: fromVersionSpec, versionTo: VersionSpec.Latest, maxCount: Int32.MaxValue, includeChanges: true,
                slotMode: true).Cast<Changeset>().ToList();
            // The starting changeset is skipped, so passing the last id already handled yields
            // only later ones.
            foreach (var c in changeSets.Where(c => c.ChangesetId != fromChangesetId)) {
                EntityObject eo = createEntityObject();
                eo.SetMember("Id", c.ChangesetId);
                eo.SetMember("EventTime", c.CreationDate);
                // A 200-character comment becomes its first 156 characters plus " ...", which is
                // 160 in total.
                eo.SetMember("ChangeSetComment", Truncate(c.Comment, 160));
                eo.SetMember("Committer", c.Committer);
                eo.SetMember("Owner", c.Owner);
                eo.SetMember("Changes", Truncate(GenerateChangesString(c.Changes), 600));
                eo.SetMember("WorkItems", Truncate(GenerateWorkItemsString(c.WorkItems), 160));
                eo.SetMember("ArtifactUri", c.ArtifactUri.AbsoluteUri);
                result.Add(eo);
            }
            return result;
        }

        /// <summary>
        /// The query filters only by day, so the revision filter below applies the exact time and
        /// the user.
        /// </summary>
        public IEnumerable<EntityObject> HandleWorkItemChanges(Func<EntityObject> createEntityObject, string project, DateTime from) {
            var result = new List<EntityObject>();
            var parameters = new Dictionary<string, string>();
            WorkItemStore wis = Server.GetService<WorkItemStore>();
            string userName = AuthenticatedUserDisplayName;
            string queryString = " SELECT [Id], [Work Item Type], [State], [Assigned to], [Title], [Changed By], [Changed Date]"
                + @"  FROM WorkItems "
                + @" WHERE [System.ChangedBy] EVER @Me AND [Changed Date] >= '" + from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
            // A null or empty project leaves the query across all projects, and the name is passed
            // as the @project parameter, not joined into the query text.
            if (!String.IsNullOrEmpty(project)) {
                queryString += " AND [System.TeamProject] = @project";
                parameters.Add("project", project);
            }
            WorkItemCollection wic = wis.Query(queryString, parameters);
            foreach (WorkItem wi in wic) {
                var revisions = wi.Revisions.Cast<Revision>();
                // Revisions are matched on the Changed By value equal to the display name, and
                // only those strictly after from are kept, so one work item can give several
                // records.
                foreach (var r in revisions.Where(r => r.Fields["Changed By"].Value.Equals(userName) && (DateTime)r.Fields["Changed Date"].Value > from)) {
                    EntityObject eo = createEntityObject();
                    eo.SetMember("Id", wi.Id);
                    eo.SetMember("Uri", wi.Uri.AbsoluteUri);
                    eo.SetMember("CreatedDate", (DateTime)r.Fields[CoreField.CreatedDate].Value);
                    eo.SetMember("EventTime", (DateTime)r.Fields[CoreField.ChangedDate].Value);
                    eo.SetMember("Description", ExtractField(r.Fields, CoreField.Description, 160));
                    eo.SetMember("Reason", ExtractField(r.Fields, CoreField.Reason, 160));
                    eo.SetMember("History", ExtractField(r.Fields, CoreField.History, 160));
                    // A field that cannot be read skips its member, and the record is still added.
                    foreach (var mapping in workItemFieldMappings) {
                        try {
                            eo.SetMember(mapping.Value, r.Fields[mapping.Key].Value);
                        } catch (Exception) { }
                    }
                    result.Add(eo);
                }
            }
            return result;
        }

        /// <summary>
        /// maxCount 1 with the date as versionTo asks for a single changeset in the history up to
        /// that date; an empty result gives 0.
        /// </summary>
        public int GetChangesetId(DateTime date, string path) {
            VersionControlServer vcs = Server.GetService<VersionControlServer>();
            var changesets = vcs.QueryHistory(path: path, version: VersionSpec.Latest, deletionId: 0, recursion: RecursionType.Full, user: null,
                versionFrom: null, versionTo: new DateVersionSpec(date), maxCount: 1, includeChanges: true, slotMode: false).Cast<Changeset>();
            if (changesets.Count() == 1) {
                return changesets.First().ChangesetId;
            }
            return 0;
        }

        public int GetChangesetId(DateTime date) {
            return GetChangesetId(date, "$/");
        }

        /// <summary>
        /// Connect throws if the Uri is null or empty, if no collection object is returned, or if
        /// authentication fails; the Uri text must parse as a Uri.
        /// </summary>
        public void Connect(string serverUri) {
            if (String.IsNullOrEmpty(serverUri)) {
                throw new ArgumentException("Invalid server Uri.");
            }
            // ServerUri is set before the checks, so it keeps the value even when Connect then
            // throws.
            ServerUri = serverUri;
            Server = TfsTeamProjectCollectionFactory.GetTeamProjectCollection(new Uri(ServerUri));
            if (Server == null) {
                throw new InvalidOperationException("Could not get TFS server for " + ServerUri + ".");
            }
            Server.EnsureAuthenticated();
            if (!Server.HasAuthenticated) {
                throw new InvalidOperationException("TFS could not authenticate.");
            }
        }

        /// <summary>
        /// Null gives an empty string. A longer string is cut to maximumLength - 4 characters and "
        /// ..." is appended, so the result is exactly maximumLength long; maximumLength must be at
        /// least 4.
        /// </summary>
        private static string Truncate(string s, int maximumLength) {
            if (s == null) {
                return String.Empty;
            }
            if (s.Length > maximumLength) {
                return s.Substring(0, maximumLength - 4) + " ...";
            }
            return s;
        }

        /// <summary>
        /// Non-string values and fields that throw on access both count as null and so become an
        /// empty string.
        /// </summary>
        private static string ExtractField(FieldCollection fields, CoreField coreField, int maximumLength) {
            string value = null;
            try {
                value = fields[coreField].Value as string;
            }
            catch (Exception) { }
            return Truncate(value, maximumLength);
        }

        /// <summary>
        /// Builds one line per difference between two revisions, matched by field name: changed
        /// values as "name: new (old)", then added fields, then removed ones.
        /// </summary>
        private static string GenerateDiffString(Revision oldRev, Revision newRev) {
            var oldFields = oldRev.Fields.Cast<Field>().Select(f => f.Name);
            var newFields = newRev.Fields.Cast<Field>().Select(f => f.Name);
            var result = new StringBuilder();
            foreach (var name in oldFields.Intersect(newFields)) {
                var oldValue = oldRev.Fields[name].Value;
                var newValue = newRev.Fields[name].Value;
                // Null values become the text "null" so that Equals can be called and null is
                // printed readably.
                if (oldValue == null) oldValue = "null";
                if (newValue == null) newValue = "null";
                if (!oldValue.Equals(newValue)) {
                    result.AppendLine(name + ": " + newValue + " (" + oldValue + ")");
                }
            }
            foreach (var name in newFields.Except(oldFields)) {
                result.AppendLine("new field " + name + ": " + newRev.Fields[name].Value);
            }
            foreach (var name in oldFields.Except(newFields)) {
                result.AppendLine("removed field " + name);
            }
            return result.ToString();
        }

        /// <summary>
        /// Lists each check-in note with a non-empty value as "name: value" on its own line.
        /// </summary>
        private static string GenerateNotesString(CheckinNoteFieldValue[] notes) {
            var result = new StringBuilder();
            foreach (var n in notes.Where(n => !string.IsNullOrEmpty(n.Value))) {
                result.AppendLine(n.Name + ": " + n.Value);
            }
            return result.ToString();
        }

        /// <summary>
        /// One line per linked work item, as "id: title"; HandleChangeSets caps the result at 160
        /// characters.
        /// </summary>
        private static string GenerateWorkItemsString(WorkItem[] workItems) {
            var result = new StringBuilder();
            foreach (var i in workItems) {
                result.AppendLine(i.Id + ": " + i.Title);
            }
            return result.ToString();
        }

        /// <summary>
        /// One line per change: the change type, a tab, then the server path of the item.
        /// </summary>
        private static string GenerateChangesString(Change[] changes) {
            var result = new StringBuilder();
            foreach (var c in changes) {
                result.AppendLine(c.ChangeType.ToString() + '\t' + c.Item.ServerItem);
            }
            return result.ToString();
        }

    }

}
