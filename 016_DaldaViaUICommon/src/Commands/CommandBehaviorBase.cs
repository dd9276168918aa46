using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaVia.UI.Common.Commands
{
	/// <summary>
	///     Implements  basic behavior to interface with an ICommand instance and set up
	///     event handlers and execution logic. 
	/// </summary>
	/// <typeparam name="T">object type being extended</typeparam>
	public class CommandBehaviorBase<T> where T : Control
	{
		#region Member Variables

		/// <summary>
		/// Held weakly so this behavior never keeps the control alive; TargetObject becomes null
		/// once the control is collected.
		/// </summary>
		private readonly System.WeakReference targetObject;
		private System.Windows.Input.ICommand command;
		private object commandParameter;

		#endregion

		#region Constructor

		public CommandBehaviorBase(T targetObject)
		{
			this.targetObject = new System.WeakReference(targetObject);
		}

		#endregion

		#region Properties

		/// <summary>
		///     The command to invoke when executing
		/// </summary>
		public ICommand Command
		{
			get { return command; }
			set
			{
				if (command != null)
				{
					// Unhook the previous command first, or it would keep toggling this control's
					// IsEnabled.
					command.CanExecuteChanged -= CommandCanExecuteChanged;
				}
				command = value;
				if (command != null)
				{
					command.CanExecuteChanged += CommandCanExecuteChanged;
					UpdateEnabledState();
				}
			}
		}

		/// <summary>
		///     The value to pass to the ICommand.CanExecute and ICommand.Execute method.
		/// </summary>
		public object CommandParameter
		{
			get { return commandParameter; }
			set
			{
				// Object comparison by reference, so only a different instance triggers a requery.
				if (commandParameter != value)
				{
					commandParameter = value;
					UpdateEnabledState();
				}
			}
		}

		protected T TargetObject
		{
			get { return targetObject.Target as T; }
		}

		#endregion

		#region Command Methods

		protected virtual void UpdateEnabledState()
		{
			// Once the control is gone, clearing Command unhooks the handler. Command is cleared
			// first, so the re-entry from the CommandParameter setter ends without recursion.
			T target = TargetObject;
			if (target == null)
			{
				Command = null;
				CommandParameter = null;
			}
			else if (Command != null)
			{
				target.IsEnabled = Command.CanExecute(CommandParameter);
			}
		}

		protected virtual void ExecuteCommand()
		{
			if (Command != null)
			{
				Command.Execute(CommandParameter);
			}
		}

		private void CommandCanExecuteChanged(object sender, System.EventArgs e)
		{
			UpdateEnabledState();
		}

		#endregion
	}
}
