namespace DaldaVia.UI.Common.Commands
{
    using System.Windows;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// This behavior hooks to the ButtonBase.Click event and executes a command 
    /// when the Click event occurs. 
    /// </summary>
    public class ButtonBaseClickCommandBehavior : CommandBehaviorBase<ButtonBase>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonBaseClickCommandBehavior"/> class.
        /// </summary>
        /// <param name="clickableObject">The "Clickable" object.</param>
        public ButtonBaseClickCommandBehavior(ButtonBase clickableObject) : base(clickableObject)
        {
            // The handler is attached for the lifetime of clickableObject, and this behavior stays
            // referenced from the button's Click event as long as the button lives.
            clickableObject.Click += this.OnClick;
        }

        /// <summary>
        /// Executes the command, if it's set, when the click event occurs
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            // ExecuteCommand comes from CommandBehaviorBase; the sender and event arguments are
            // not passed on.
            this.ExecuteCommand();
        }
    }
}
