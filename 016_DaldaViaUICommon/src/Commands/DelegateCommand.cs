using System;

namespace DaldaVia.UI.Common.Commands
{
	/// <summary>
	///     Generic DelegateCommand class providing the following features:
	///     - Two constructors one with a canExecuteMethod, one without.
	///     - Support for the event CommandManager.RequerySuggested by using
	///     the base classes event CanExecuteChanged.
	/// </summary>
	public class DelegateCommand<T> : Command
	{
		#region Member Variables

		private readonly Func<T, bool> canExecuteMethod;
		private readonly Action<T> executeMethod;

		#endregion

		#region Constructors

		public DelegateCommand(Action<T> executeMethod)
		{
			this.executeMethod = executeMethod;
		}

		public DelegateCommand(Func<T, bool> canExecuteMethod, Action<T> executeMethod)
		{
			this.canExecuteMethod = canExecuteMethod;
			this.executeMethod = executeMethod;
		}

		#endregion

		#region ICommand overrides and memebers

		public override bool CanExecute(object parameter)
		{
			// Without a canExecute delegate the command is always enabled.
			if (canExecuteMethod == null)
			{
				return true;
			}

			// A parameter of the wrong type throws InvalidCastException; a null parameter with a
			// value-type T throws NullReferenceException.
			return canExecuteMethod((T) parameter);
		}

		public override void Execute(object parameter)
		{
			// Does not consult CanExecute itself.
			executeMethod((T) parameter);
		}

		#endregion
	}
}
