/*
 * Duration signal tied to one file path. Without a CloneForDuration override, clones lose
 * FilePath.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class DurationFileSignal : DurationSignal
	{
		public DurationFileSignal(DateTime beginTime, DateTime endTime, string filePath) : base(beginTime, endTime)
		{
			this.FilePath = filePath;
		}

		public string FilePath { get; private set; }
	}
}
