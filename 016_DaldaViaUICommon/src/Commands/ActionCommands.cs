using System.Collections.Generic;
using System.Windows.Input;

namespace DaldaVia.UI.Common.Commands
{
   /// <summary>
    /// Implements container for commands support in Rich Client Applications.
    /// </summary>
    public class ActionCommands {
        #region Fields
        
        /// <summary>
        /// Static, so every caller in the process shares one command per name; keys compare
        /// case-sensitively.
        /// </summary>
        private static Dictionary<string, ActionCommand> commands = new Dictionary<string, ActionCommand>();

        #endregion

        #region Constructor

        private ActionCommands() { }

        #endregion

        #region Methods

         /// <summary>
        /// Returns command with specified name.
        /// </summary>
        /// <param name="key">command name</param>
        /// <returns>ActionCommand</returns>
        public static ActionCommand Get(string key) {
            ActionCommand command;
            // A null key throws ArgumentNullException here.
            if (!commands.TryGetValue(key, out command)) {
                // The key serves as both text and name, so menus show it unchanged.
                command = new ActionCommand(key, new RoutedUICommand(key, key, typeof(ActionCommands)));
                commands.Add(key, command);
            }
            return command;
        }

        #endregion
    }
}
