/*
 * Point-in-time signal for one work item revision. It holds a decimal Id and Revision, a
 * CreatedDate kept apart from EventTime, and fourteen strings covering paths, people, text, state
 * and URI.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class WorkItemChangeSignal : PointSignal
	{
		/// <summary>
		/// Parameters are assigned in their declared order. Because most of them are strings,
		/// swapping two at a call site still compiles.
		/// </summary>
		public WorkItemChangeSignal(DateTime eventTime, decimal id, decimal revision, DateTime createdDate, string areaPath, string assignedTo, string changes, string createdBy, string description, string history, string iterationPath, string nodeName, string project, string reason, string title, string type, string uri, string workItemState) : base(eventTime)
		{
			this.Id = id;
			this.Revision = revision;
			// CreatedDate does not affect the extent, which comes only from EventTime.
			this.CreatedDate = createdDate;
			this.AreaPath = areaPath;
			this.AssignedTo = assignedTo;
			this.Changes = changes;
			this.CreatedBy = createdBy;
			this.Description = description;
			this.History = history;
			this.IterationPath = iterationPath;
			this.NodeName = nodeName;
			this.Project = project;
			this.Reason = reason;
			this.Title = title;
			this.Type = type;
			this.Uri = uri;
			this.WorkItemState = workItemState;
		}

		public decimal Id { get; private set; }

		public decimal Revision { get; private set; }

		public DateTime CreatedDate { get; private set; }

		public string AreaPath { get; private set; }

		public string AssignedTo { get; private set; }

		public string Changes { get; private set; }

		public string CreatedBy { get; private set; }

		public string Description { get; private set; }

		public string History { get; private set; }

		public string IterationPath { get; private set; }

		public string NodeName { get; private set; }

		public string Project { get; private set; }

		public string Reason { get; private set; }

		public string Title { get; private set; }

		public string Type { get; private set; }

		public string Uri { get; private set; }

		public string WorkItemState { get; private set; }
	}
}
