/*
 * Duration signal for an active window, identified by process ID and name, window title, file name
 * and description, product name and window handle, all stored as strings.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class WindowActiveSignal : DurationSignal
	{
		public WindowActiveSignal(DateTime beginTime, DateTime endTime, string processId, string processName, string windowTitle, string fileName, string fileDescription, string productName, string windowHandle) : base(beginTime, endTime)
		{
			this.ProcessId = processId;
			this.ProcessName = processName;
			this.WindowTitle = windowTitle;
			this.FileName = fileName;
			this.FileDescription = fileDescription;
			this.ProductName = productName;
			this.WindowHandle = windowHandle;
		}

		public string ProcessId { get; private set; }

		public string ProcessName { get; private set; }

		public string WindowTitle { get; private set; }

		public string FileName { get; private set; }

		public string FileDescription { get; private set; }

		public string ProductName { get; private set; }

		public string WindowHandle { get; private set; }

		/// <summary>
		/// Carries all seven strings onto the new span. A field added to this class must also be
		/// passed here, or clones lose it.
		/// </summary>
		public override DurationSignal CloneForDuration(DateTime newBeginTime, DateTime newEndTime)
		{
			return new WindowActiveSignal(newBeginTime, newEndTime, this.ProcessId, this.ProcessName, this.WindowTitle, this.FileName, this.FileDescription, this.ProductName, this.WindowHandle);
		}
	}
}
