/*
 * Abstract base for commands whose CanExecuteChanged subscriptions are forwarded to the WPF
 * CommandManager.
 */
using System;
using System.Windows.Input;

namespace DaldaVia.UI.Common.Commands
{
	/// <summary>
	///     Command Design Pattern
	/// </summary>
	public abstract class Command : ICommand
	{
		#region ICommand Members

		public event EventHandler CanExecuteChanged
		{
			// Handlers are never raised by this class; CommandManager.RequerySuggested raises
			// them.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public abstract bool CanExecute(object parameter);

		public abstract void Execute(object parameter);

		#endregion
	}
}
