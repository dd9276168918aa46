using System.Windows.Controls;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.Windows.Controls.Events
{
        /// <summary>
        /// Event which is raised when a modal window should be prepared
        /// </summary>
        public class PrepareWindowEvent : CompositePresentationEvent<PrepareWindowEventArgs>
        {
        }

        /// <summary>
        /// Event arguments for modal window events
        /// </summary>
        public class PrepareWindowEventArgs
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="PrepareWindowEventArgs"/> class.
            /// </summary>
            /// <param name="modalWindow">The modal window.</param>
            public PrepareWindowEventArgs(ModalWindow modalWindow)
            {
                // The window is passed as is; subscribers change that same instance.
                this.ModalWindow = modalWindow;
            }

            /// <summary>
            /// Gets the modal window.
            /// </summary>
            public ModalWindow ModalWindow { get; private set; }
        }
}
