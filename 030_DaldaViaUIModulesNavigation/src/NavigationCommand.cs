using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Export;
using DaldaVia.Common;

namespace DaldaVia.UI.Modules.Navigation
{
	/// <summary>
	/// Represents the functionality to run an entity from within the navigation tree.
	/// </summary>
	public class NavigationCommand
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NavigationCommand" /> class.
		/// </summary>
		/// <param name="dataContextConnection">The data source to get the entity object.</param>
		/// <param name="command">The command to describe.</param>
		public NavigationCommand(UI.Common.DataContextConnection dataContextConnection, EntityObject command)
		{ 
			Command = command;
			DataContextConnection = dataContextConnection;
		}

		/// <summary>
		/// Gets the navigation command being executed.
		/// </summary>
		/// <value>
		/// The <see cref="EntityObject"/> instance of the navigation command itself.
		/// </value>
		public EntityObject Command { get; private set; }

		/// <summary>
		/// Gets the data context connection that points to the data context for localization.
		/// </summary>
		/// <value>
		/// The <see cref="UI.Common.DataContextConnection"/> instance. May not be <see langword="null" />.
		/// </value>
		public UI.Common.DataContextConnection DataContextConnection { get; private set; }

		/// <summary>
		/// Gets a friendly name of the command.
		/// </summary>
		public string FriendlyName
		{
			get
			{
                // A null result is shown as the literal text "(null)" instead of an empty name.
                // The expression member read here is "SYS_NavigationCommandInvariantFriendlyName".
                object invariantFriendlyName = ExpressionCompiler.EvaluateOptionalExpression(Command, "SYS_NavigationCommandInvariantFriendlyName", DataContextConnection.DataContext.Environment);
				
                if (invariantFriendlyName == null)
					return "(null)";

                return invariantFriendlyName.ToString();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this command should be visible to the user.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				// A missing or empty expression leaves the command visible. An expression that
				// throws is logged and also falls back to visible, so a broken expression cannot
				// hide a command.
				string expression = (string)Command.GetMember("SYS_IsVisibleExpression");

				if (!String.IsNullOrEmpty(expression))
				{
					try
					{
						return Command.Evaluate<Boolean>(expression, DataContextConnection.DataContext.Environment);
					}
					catch (Exception ex)
					{
						Logger.Write(LogLevel.Error, "Error while parsing IsVisibleExpression. {0}", ex);
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this command should be enabled for the user.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				// Same rule as IsVisible: a missing, empty or throwing expression leaves the
				// command enabled.
				string expression = (string)Command.GetMember("SYS_IsEnabledExpression");

				if (!String.IsNullOrEmpty(expression))
				{
					try
					{
						return Command.Evaluate<Boolean>(expression, DataContextConnection.DataContext.Environment);
					}
					catch (Exception ex)
					{
						Logger.Write(LogLevel.Error, "Error while parsing IsEnabledExpression. {0}", ex);
					}
				}

				return true;
			}
		}
	}
}
