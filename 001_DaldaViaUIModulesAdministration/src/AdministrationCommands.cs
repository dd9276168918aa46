using System.Windows.Input;

namespace DaldaVia.UI.Modules.Administration {
    /// <summary>
    /// Contains the commands used in the Administration module
    /// </summary>
    public class AdministrationCommands {

        /// <summary>
        /// Creates every command once per AppDomain, before any static property is first read, so
        /// bindings in all editors share the same instances and routing matches by reference.
        /// </summary>
        static AdministrationCommands() {
            // The first argument is the display text and the second the command name; the owner
            // type lets WPF identify the command when it is routed.
            Install = new RoutedUICommand("Install", "Install", typeof(AdministrationCommands));
            Uninstall = new RoutedUICommand("Uninstall", "Uninstall", typeof(AdministrationCommands));
            NewEntity = new RoutedUICommand("NewEntity", "NewEntity", typeof(AdministrationCommands));
            NewForm = new RoutedUICommand("NewForm", "NewForm", typeof(AdministrationCommands));
            NewList = new RoutedUICommand("NewList", "NewList", typeof(AdministrationCommands));
            NewAction = new RoutedUICommand("NewAction", "NewAction", typeof(AdministrationCommands));
            NewModule = new RoutedUICommand("NewModule", "NewModule", typeof(AdministrationCommands));
            // The text and name here are "NewNamedSet" although the property is
            // NewNamedSetDefinition; anything matching on the command name must use the shorter
            // form.
            NewNamedSetDefinition = new RoutedUICommand("NewNamedSet", "NewNamedSet", typeof(AdministrationCommands));
            NewCulture = new RoutedUICommand("NewCulture", "NewCulture", typeof(AdministrationCommands));
            SetAsDefaultCulture = new RoutedUICommand("SetAsDefaultCulture", "SetAsDefaultCulture", typeof(AdministrationCommands));


            // The order of assignment is not significant, because the properties are only read
            // after the whole constructor has run.
            NewTCQLStatement = new RoutedUICommand("NewTCQLStatement", "NewTCQLStatement", typeof(AdministrationCommands));

            OpenTCQLStatement = new RoutedUICommand("OpenTCQLStatement", "OpenTCQLStatement", typeof(AdministrationCommands));
            // Ctrl+W triggers this command anywhere a binding for it exists in the focused
            // element's route. Another command bound to the same gesture would compete with it.
            OpenTCQLStatement.InputGestures.Add(new KeyGesture(Key.W, ModifierKeys.Control));

            NewScript = new RoutedUICommand("NewScript", "NewScript", typeof(AdministrationCommands));

            OpenScript = new RoutedUICommand("OpenScript", "OpenScript", typeof(AdministrationCommands));

            // Begin and end are separate commands, so each can report its own CanExecute state to
            // the UI.
            BeginImpersonate = new RoutedUICommand("BeginImpersonate", "BeginImpersonate", typeof(AdministrationCommands));
            EndImpersonate = new RoutedUICommand("EndImpersonate", "EndImpersonate", typeof(AdministrationCommands));

            // The setters are private, so these instances cannot be replaced after the static
            // constructor runs.
            EditPermissions = new RoutedUICommand("EditPermissions", "EditPermissions", typeof(AdministrationCommands));
        }

        /// <summary>
        /// Used for installing all necessary data model elements
        /// </summary>
        public static RoutedUICommand Install { get; private set; }

        /// <summary>
        /// Used for uninstalling all necessary data model elements
        /// </summary>
        public static RoutedUICommand Uninstall { get; private set; }

        /// <summary>
        /// Used for opening the TCQL editor for a new statement
        /// </summary>
        public static RoutedUICommand NewTCQLStatement { get; private set; }

        /// <summary>
        /// Used for opening the TCQL editor for an existing statement
        /// </summary>
        public static RoutedUICommand OpenTCQLStatement { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new entity
        /// </summary>
        public static RoutedUICommand NewEntity { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new form
        /// </summary>
        public static RoutedUICommand NewForm { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new list
        /// </summary>
        public static RoutedUICommand NewList { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new action
        /// </summary>
        public static RoutedUICommand NewAction { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new module
        /// </summary>
        public static RoutedUICommand NewModule { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for an existing script
        /// </summary>
        public static RoutedUICommand OpenScript { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new script
        /// </summary>
        public static RoutedUICommand NewScript { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new named set
        /// </summary>
        public static RoutedUICommand NewNamedSetDefinition { get; private set; }

        /// <summary>
        /// Used for opening a model element editor for a new culture
        /// </summary>
        public static RoutedUICommand NewCulture { get; private set; }

        /// <summary>
        /// Used for setting a culture as default
        /// </summary>
        public static RoutedUICommand SetAsDefaultCulture { get; private set; }

        /// <summary>
        /// Used to begin impersonation
        /// </summary>
        public static RoutedUICommand BeginImpersonate { get; private set; }

        /// <summary>
        /// used to end impersonation
        /// </summary>
        public static RoutedUICommand EndImpersonate { get; private set; }

        /// <summary>
        /// Command to edit permissions
        /// </summary>
        public static RoutedUICommand EditPermissions { get; private set; }
    }
}
