namespace DaldaVia.UI.Modules.Navigation
{
    using System.Windows.Input;

    /// <summary>
    /// Represents the Navigation module commands.
    /// </summary>
    public class NavigationModuleCommands
    {
        #region Constructors

        /// <summary>
        /// Initializes static members of the <see cref="NavigationModuleCommands"/> class.
        /// </summary>
        static NavigationModuleCommands()
        {
            // The name and owner type identify the command for routing; bindings elsewhere react
            // to it by identity, not by text.
            Navigate = new RoutedUICommand("Navigate", "Navigate", typeof(NavigationModuleCommands));
            // Separate command so that handlers can open the target in a new tab instead of the
            // current one.
            NavigateNewTab = new RoutedUICommand("NavigateNewTab", "NavigateNewTab", typeof(NavigationModuleCommands));
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the navigate.
        /// </summary>
        /// <value>
        /// The navigate.
        /// </value>
        public static RoutedUICommand Navigate { get; private set; }

        /// <summary>
        /// Gets the navigate to new tab.
        /// </summary>
        /// <value>
        /// The navigate to new tab.
        /// </value>
        public static RoutedUICommand NavigateNewTab { get; private set; }

        #endregion Properties
    }
}
