/*
 * Point-in-time signal carrying a decimal Id and seven strings: comment, notes, committer, owner,
 * changes, work items and artifact URI. All are fixed at construction.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class ChangeSetSignal : PointSignal
	{
		/// <summary>
		/// Values are stored as passed, without validation or parsing, so each string keeps
		/// whatever format the caller supplied.
		/// </summary>
		public ChangeSetSignal(DateTime eventTime, decimal id, string changeSetComment, string notes, string committer, string owner, string changes, string workItems, string artifactUri) : base(eventTime)
		{
			this.Id = id;
			this.ChangeSetComment = changeSetComment;
			this.Notes = notes;
			this.Committer = committer;
			this.Owner = owner;
			this.Changes = changes;
			this.WorkItems = workItems;
			this.ArtifactUri = artifactUri;
		}

		public decimal Id { get; private set; }

		public string ChangeSetComment { get; private set; }

		public string Notes { get; private set; }

		public string Committer { get; private set; }

		public string Owner { get; private set; }

		public string Changes { get; private set; }

		public string WorkItems { get; private set; }

		public string ArtifactUri { get; private set; }
	}
}
