using System.ComponentModel;
using System.Windows.Input;

namespace DaldaVia.UI.Common.Commands {
    /// <summary>
    /// Implements a command that can be bound to a shortcut key to have to UI behave differently.
    /// </summary>
    public class ActionCommand : INotifyPropertyChanged {
        /// <summary>
        /// Both fields are assigned only in the constructor, and no member changes them afterwards.
        /// </summary>
        private string name;
        private RoutedUICommand command;

        /// <summary>
        /// Initializes a new <see cref="ActionCommand"/> instance.
        /// </summary>
        /// <param name="name">command name</param>
        /// <param name="command">routed UI command</param>
        public ActionCommand(string name, RoutedUICommand command) {
            this.name = name;
            // No null check is made, so Command can return null.
            this.command = command;
        }

        /// <summary>
        /// This event fires when a property of this instance has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// Gets the actual UI command.
        /// </summary>
        public RoutedUICommand Command { get { return command; } }

        private void OnPropertyChanged(string property) {
            // With no handler attached the event field is null, and invoking it would throw a
            // NullReferenceException.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
