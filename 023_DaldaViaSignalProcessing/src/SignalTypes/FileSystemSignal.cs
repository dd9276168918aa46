/*
 * Point-in-time signal holding one file path, set at construction.
 */
using System;

namespace DaldaVia.SignalProcessing.SignalTypes
{
	public class FileSystemSignal : PointSignal
	{
		public FileSystemSignal(DateTime eventTime, string filePath) : base(eventTime)
		{
			this.FilePath = filePath;
		}

		public string FilePath { get; private set; }
	}
}
