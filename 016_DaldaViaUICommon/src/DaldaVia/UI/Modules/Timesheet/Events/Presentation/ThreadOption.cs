namespace DaldaVia.UI.Modules.Timesheet.Events.Presentation
{
	/// <summary>
	/// Identifies which thread execution should occur on.
	/// </summary>
	public enum ThreadOption
	{
		///<summary>
		/// The same thread that raises the event.
		///</summary>
		PublisherThread,

		///<summary>
		/// The main UI thread.
		///</summary>
		UIThread,

		///<summary>
		/// A background thread.
		///</summary>
		BackgroundThread
	}
}
