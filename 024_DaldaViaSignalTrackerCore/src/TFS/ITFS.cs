/*
 * A connection to a Team Foundation Server that reads the signed-in user's changesets and work
 * item revisions as signal records; made by an ITFSFactory.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker.Core.TFS
{
    public interface ITFS
    {
        string ServerUri { get; }

        string ServerName { get; }

        IEnumerable<string> Projects { get; }

        string AuthenticatedUserDisplayName { get; }

        string AuthenticatedUserAccountName { get; }

        IEnumerable<EntityObject> HandleChangeSets(Func<EntityObject> createEntityObject, string path, int fromChangesetId);

        IEnumerable<EntityObject> HandleWorkItemChanges(Func<EntityObject> createEntityObject, string project, DateTime from);

        int GetChangesetId(DateTime date, string path);

        int GetChangesetId(DateTime date);

        void Connect(string serverUri);
    }

    public interface ITFSFactory
    {
        ITFS Create();
    }
}
