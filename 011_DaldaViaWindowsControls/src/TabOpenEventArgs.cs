/*
 * Carries the data for opening a tab: the control to show, its title, a target, a dock position
 * and a source pane.
 */
namespace DaldaVia.Windows.Controls
{
	using System;
	using System.Windows.Controls;
	using DaldaVia.Data.DataModel.View;
	using Telerik.Windows.Controls;

	public class TabOpenEventArgs : EventArgs
	{
		public Control Control { get; set; }
		public DockPosition DockPosition { get; set; }
		public string Title { get; set; }
		public string Target { get; set; }
		public RadPane SourcePane { get; set; }
	}
}
