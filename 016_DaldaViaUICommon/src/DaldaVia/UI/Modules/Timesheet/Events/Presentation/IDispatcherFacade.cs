using System;

namespace DaldaVia.UI.Modules.Timesheet.Events.Presentation
{
	/// <summary>
	/// Provides a way for the EventAggregator to interact with the system's dispatching mechanism.
	/// </summary>
	/// <remarks>
	/// In this context, a Dispatcher is not the same as the common 'Dispatcher Supervising Controller' pattern, 
	/// but instead it simply means a way of moving onto a different thread or invoking an action on a separate thread.
	/// A good example of the use of a Dispatcher is the WPF <c>System.Windows.Threading.Dispatcher</c>.
	/// </remarks>
	public interface IDispatcherFacade
    {
		/// <summary>
		/// Invokes the method asynchronously with the given argument.
		/// </summary>
		void BeginInvoke(Delegate method, object arg);
    }
}
