// Plain stand-in of the TFS version control client types: change sets and the history query, which needs a server.
using System;
using System.Collections;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum RecursionType
    {
        None,
        OneLevel,
        Full,
    }

    [Flags]
    public enum ChangeType
    {
        None = 0,
        Add = 1,
        Edit = 2,
        Delete = 4,
        Rename = 8,
    }

    public class VersionSpec
    {
        /// <summary>
        /// Here a plain VersionSpec; in the library Latest is a LatestVersionSpec instance.
        /// </summary>
        public static VersionSpec Latest { get; } = new VersionSpec();
    }

    public class ChangesetVersionSpec : VersionSpec
    {
        public ChangesetVersionSpec(int changesetId)
        {
            ChangesetId = changesetId;
        }

        public int ChangesetId { get; }
    }

    public class DateVersionSpec : VersionSpec
    {
        public DateVersionSpec(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; }
    }

    public class Item
    {
        public string ServerItem { get; set; }
    }

    public class Change
    {
        public ChangeType ChangeType { get; set; }

        public Item Item { get; set; }
    }

    public class CheckinNoteFieldValue
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class Changeset
    {
        public int ChangesetId { get; set; }

        public DateTime CreationDate { get; set; }

        public string Comment { get; set; }

        public string Committer { get; set; }

        public string Owner { get; set; }

        public Change[] Changes { get; set; }

        public WorkItem[] WorkItems { get; set; }

        public Uri ArtifactUri { get; set; }
    }

    public abstract class VersionControlServer
    {
        /// <summary>
        /// Abstract here with no body, unlike the library's concrete server class.
        /// </summary>
        public abstract IEnumerable QueryHistory(string path, VersionSpec version, int deletionId, RecursionType recursion, string user,
            VersionSpec versionFrom, VersionSpec versionTo, int maxCount, bool includeChanges, bool slotMode);
    }
}
