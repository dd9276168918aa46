/*
 * Makes a Telerik grid's keyboard provider map three keys to application commands: Enter to Edit,
 * Delete to DeleteItem and Insert to ApplicationCommands.New. Every other key keeps the commands
 * from the base provider.
 */
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.GridView;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{    
    public class NamedListKeyboardCommands : DefaultKeyboardCommandProvider
    {
        private GridViewDataControl parentGrid;

        public NamedListKeyboardCommands(GridViewDataControl grid) : base(grid) {
            parentGrid = grid;
        }

        public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            // The base commands are copied into a list so they can be cleared. For the three
            // mapped keys, the list holds only the replacement command.
            List<ICommand> commands = base.ProvideCommandsForKey(key).ToList();

            if (key == Key.Enter) {
                commands.Clear();
                commands.Add(DaldaViaCommands.Edit);
            }
            else if (key == Key.Delete) {
                commands.Clear();
                commands.Add(DaldaViaCommands.DeleteItem);
            }
            else if (key == Key.Insert) {
                commands.Clear();
                commands.Add(ApplicationCommands.New);
            }
            return commands;
        }
    }
}
