/*
 * Contract for selectors that load their own items, report loading and errors through events, and
 * offer an explicit reload and dispose.
 */
using System;

namespace DaldaVia.Windows.Controls
{
	public interface ISelector
	{
		event EventHandler<EventArgs>                                  ItemsLoaded;
		event EventHandler<EventArgs>                                  ItemsLoading;
		event EventHandler<ModelEntityControls.ErrorEventArgs>         ErrorOccured;

		bool   AutoLoad { get; set; }
		string Target { get; set; }
		string Dependencies { get; set; }
		void   ReloadItems();
		void   Dispose();
	} 
}
