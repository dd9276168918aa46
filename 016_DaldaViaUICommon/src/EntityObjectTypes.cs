using System;

namespace DaldaVia.UI.Common
{
	/// <summary>
	/// Kinds of data that may have changed after a sync
	/// </summary>
	[Flags]
	public enum EntityObjectTypes
	{
		None = 0,
		/// <summary>
		/// Powers of two so several kinds combine with | into one value.
		/// </summary>
		UserDetail = 1,
		Device = 2,
		Chunk = 4,
		NavigationSections = 8,
		NavigationCommands = 16,
		Timesheet = 32,
		TemplateQuery = 64,
		GlobalSettings = 128,
		FormattingProfile = 256,
		FormattingProfileColor = 512
	}
}
