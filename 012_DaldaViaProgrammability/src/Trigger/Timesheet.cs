/*
 * Trigger that, on a single timesheet insert, follows the timesheet's task assignment to its task.
 * If that task's job status is "Open" and a count query finds no timesheets for the task, the task
 * moves to the "Develop" job status. Its project then follows if the project has no status or is
 * "Open".
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Database;
using DaldaVia.UI.Common;

namespace DaldaVia.Programmability.Trigger
{
	/// <summary>
	/// Triggers for timesheet entries.
	/// </summary>
	[ModelEntityTrigger]
	public class Timesheet
	{

		/// <summary>
		/// Sets the job status of the task and its project to "Develop" when the first timesheet of an open task is booked.
		/// </summary>
		[TriggerMethod]
		public static void SetJobStatus(ExecutionContext context)
		{
			// Only a single inserted row is handled, so a bulk insert of two or more timesheets
			// fails validation.
			if (context.Inserted.Length > 1)
			{
				throw new ValidationException("Der Vorgangsstatus kann nur für eine Zeitbuchung gesetzt werden");
			}

			// Deleted rows mean an update rather than an insert, and then nothing changes.
			if (context.Deleted.Length == 0)
			{
				dynamic insertedTimesheet = context.Inserted[0];

				if (insertedTimesheet.USR_UserDetailTaskAssignment != null)
				{
					dynamic task = insertedTimesheet.USR_UserDetailTaskAssignment.USR_Task;

					if (task != null && task.USR_JobStatus != null && task.USR_JobStatus.USR_JobStatusName == "Open")
					{
						dynamic taskCount = context.DataContext.SelectSingle("From T In Timesheet Where T.USR_UserDetailTaskAssignment.USR_Task.APP_TaskUuid = @TId Select New With { .Cnt = Count() }",
											new DaldaVia.Data.QueryLanguage.QueryParameter[] { new DaldaVia.Data.QueryLanguage.QueryParameter("@TId", task.APP_TaskUuid) }, null);

						// The status changes only when the query reports zero timesheets for the
						// task.
						if (taskCount.Cnt == 0)
						{
							EntityObject developJobStatus = context.DataContext.SelectSingle("From J In JobStatus Where J.USR_JobStatusName = @JName Select J",
											new DaldaVia.Data.QueryLanguage.QueryParameter[] { new DaldaVia.Data.QueryLanguage.QueryParameter("@JName", "Develop") }, null);

							// The "Develop" status must exist as a record; otherwise validation
							// fails before anything is saved.
							if (developJobStatus == null)
							{
								throw new ValidationException("Es exisitiert kein Vorgangstatus 'In Arbeit'.");
							}

							// The task is saved before the project, so a failure on the project
							// leaves the task already set.
							task.USR_JobStatus = developJobStatus;
							context.DataContext.SaveObject(task);

							dynamic project = task.APP_Project;

							if (project.USR_JobStatus == null
									  || (project.USR_JobStatus != null && project.USR_JobStatus.USR_JobStatusName == "Open"))
							{
								project.USR_JobStatus = developJobStatus;
								context.DataContext.SaveObject(project);
							}
						}
					}
				}
			}
		}
	}
}
