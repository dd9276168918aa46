/*
 * Provides a global, replaceable tracing hook. Every TracingHandler member does nothing and
 * EnterAction returns null, so code can call Tracing.Instance without checks, and subclasses
 * override only what they need. IsEnabled starts false and becomes true on any assignment to
 * Instance; nothing here resets it.
 */
using System.Windows;
using DaldaVia.Common;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.UI.Common.Tracing
{
	public class TracingHandler
	{
		public virtual void ReportError(string msg, DependencyObject parentSearchStart) { }

		public virtual void ReportWarning(string msg, DependencyObject parentSearchStart) { }

		public virtual void ReportEvent(string msg, DependencyObject parentSearchStart) { }

		public virtual void ReportWarning(string msg, string action = null) { }

		public virtual void ReportError(string msg, string action = null) { }

		public virtual void ReportEvent(string msg, string action = null) { }

		/// <summary>
		/// Both base overloads return null, so an action identifier that a caller later passes to
		/// LeaveAction may be null.
		/// </summary>
		public virtual string EnterAction(string action, string type = null, long? time = null, DependencyObject parentSearchStart = null)
		{
			return null;
		}

		public virtual string EnterAction(string action, string type, long? time, string parentAction)
		{
			return null;
		}

		public virtual void LeaveAction(string action) {}
	}

	public static class Tracing
	{
		static TracingHandler instance;

		public static bool IsEnabled { get; private set; }

		static Tracing()
		{
			instance = new TracingHandler();
			IsEnabled = false;
		}

		public static TracingHandler Instance
		{
			get { return instance; }
			set 
			{
				instance = value;
				IsEnabled = true;
			}
		}
	}
}
