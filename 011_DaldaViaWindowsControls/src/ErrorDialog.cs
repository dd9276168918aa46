namespace DaldaVia.Windows.Controls
{
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Telerik.Windows.Controls;

    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;
    using DaldaVia.UI.Common;
    using DaldaVia.Windows.Controls.Events;

    /// <summary>
    /// Control displays error messages to a user
    /// </summary>
    public class ErrorDialog : Control
    {
        /// <summary>
        /// CancelCommand property
        /// </summary>
        public static readonly DependencyProperty CancelDialogCommandProperty = DependencyProperty.Register("CancelDialogCommand", typeof(ICommand), typeof(ErrorDialog), new PropertyMetadata(null));

        /// <summary>
        /// Send Report Mail property
        /// </summary>
        public static readonly DependencyProperty SendReportMailCommandProperty = DependencyProperty.Register("SendReportMailCommand", typeof(ICommand), typeof(ErrorDialog), new PropertyMetadata(null));

        /// <summary>
        /// Title property
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ErrorDialog), new PropertyMetadata(null, OnTitleChanged));

        /// <summary>
        /// Message property
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ErrorDialog), new PropertyMetadata(null));

        /// <summary>
        /// TitleStyle property
        /// </summary>
        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register("TitleStyle", typeof(Style), typeof(ErrorDialog), new PropertyMetadata(null));

        /// <summary>
        /// VersionInfoText property
        /// </summary>
        public static readonly DependencyProperty VersionInfoTextProperty = DependencyProperty.Register("VersionInfoText", typeof(string), typeof(ErrorDialog), new PropertyMetadata(null));

        /// <summary>
        /// TextWrapping property
        /// </summary>
        public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(ErrorDialog), new PropertyMetadata(TextWrapping.NoWrap));

        /// <summary>
        /// HorizontalScrollBarVisibilityProperty
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(
            "HorizontalScrollBarVisibility", typeof(System.Windows.Controls.ScrollBarVisibility), typeof(ErrorDialog), new PropertyMetadata(System.Windows.Controls.ScrollBarVisibility.Auto));

        /// <summary>
        /// A delegate which can be overriden to define what happens if the send error report function of the ModalWindow is used.
        /// This gives app the possibility to create a custom function to send error reports to developers.
        /// </summary>
        public static Action<ErrorDialog> SendErrorReportFunction
        {
            get;
            set;
        }

        /// <summary>
        /// Description property
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register(
                "Description",
                typeof(string),
                typeof(ErrorDialog),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes static members of the <see cref="ErrorDialog"/> class.
        /// </summary>
        static ErrorDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ErrorDialog), new FrameworkPropertyMetadata(typeof(ErrorDialog)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDialog"/> class.
        /// </summary>
        public ErrorDialog()
        {
            // The cancel command is always executable and closes the dialog with a positive result
            // rather than a negative one.
            this.CancelDialogCommand = new DelegateCommand((o) => { this.SetDialogResult(true); }, (o) => { return true; });
            // The send command is enabled only while CanOpenReportEmail holds, so with no report
            // function assigned the button stays disabled.
            this.SendReportMailCommand = new DelegateCommand((o) => { this.OpenReportEmail(); }, (o) => { return this.CanOpenReportEmail(); });
            this.AllowReportMail = true;
            // Version details are filled in at construction, so every dialog shows them without
            // the caller setting anything.
            this.VersionInfoText = AssemblyVersionInformation.Default.CombinedVersionInformation;

            // Falls back to a fixed support address when the application resource is null or
            // empty, so the description always has an address to format in.
            var supportMail = !string.IsNullOrEmpty(DaldaVia.UI.Common.GlobalApplicationResources.ApplicationSupportEmail) ? DaldaVia.UI.Common.GlobalApplicationResources.ApplicationSupportEmail : "support@helpdesk.example";
            // The resource string is a format pattern whose first placeholder receives the support
            // address.
            this.Description = string.Format(Windows.Controls.Properties.Resources.ErrorDialog_Description, supportMail);
        }

        /// <summary>
        /// Error event
        /// </summary>
        public static event EventHandler<ErrorDialogEventArgs> Error;

        /// <summary>
        /// Gets or sets Description
        /// </summary>
        public string Description
        {
            get { return (string)this.GetValue(DescriptionProperty); }
            set { this.SetValue(DescriptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets Title
        /// </summary>
        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets Message
        /// </summary>
        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        public string VersionInfoText
        {
            get { return (string)this.GetValue(VersionInfoTextProperty); }
            set { this.SetValue(VersionInfoTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text wrapping.
        /// </summary>
        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)this.GetValue(TextWrappingProperty); }
            set { this.SetValue(TextWrappingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal scroll bar visibility
        /// </summary>
        public System.Windows.Controls.ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (System.Windows.Controls.ScrollBarVisibility)this.GetValue(HorizontalScrollBarVisibilityProperty); }
            set { this.SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets TitleStyle
        /// </summary>
        public Style TitleStyle
        {
            get { return (Style)this.GetValue(TitleStyleProperty); }
            set { this.SetValue(TitleStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets CancelDialogCommand
        /// </summary>
        public DelegateCommand CancelDialogCommand
        {
            get { return (DelegateCommand)this.GetValue(CancelDialogCommandProperty); }
            private set { this.SetValue(CancelDialogCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets SendReportMailCommand
        /// </summary>
        public DelegateCommand SendReportMailCommand
        {
            get { return (DelegateCommand)this.GetValue(SendReportMailCommandProperty); }
            private set { this.SetValue(SendReportMailCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets if the user may report a mail or if this functionality is disabled 
        /// </summary>
        private bool AllowReportMail
        {
            get;
            set;
        }

        /// <summary>
        /// Show a error message with default title "Error".
        /// </summary>
        /// <param name="ex">The Exception to show the error message for.</param>
        public static void ShowErrorMessage(Exception ex)
        {
            ShowErrorMessage(ex, true);
        }

        /// <summary>
        /// Show a message with default title "Error".
        /// </summary>
        /// <param name="ex">The Exception to show the error message for.</param>
        /// <param name="showFriendlyMessage">A flag to determine whether to show the exception message or a friendly message, default is true.</param>
        /// <param name="blocking">A flag to determine whether to use modal window or non-blocking style message.</param>
        public static void ShowErrorMessage(Exception ex, bool showFriendlyMessage, bool blocking = false)
        {
            Exception exInner = ex;
            // Only the first inner exception of an AggregateException is inspected for its type
            // and message; any other inner exceptions are ignored here.
            if (ex is AggregateException)
            {
                exInner = ((AggregateException)ex).InnerException;
            }

            // A server-side deserialization failure shows the server's own message and stack trace
            // instead of local details, and is always non-blocking, whatever the blocking flag
            // says.
            if (exInner is JsonDeserializationException)
            {
                var exJson = exInner as JsonDeserializationException;
                ShowErrorMessage(exJson.ServerMessage, exJson.ServerStackTrace, TextWrapping.NoWrap, ex);
            }
            else if (showFriendlyMessage && exInner is ValidationException)
            {
                // Exception type ValidationException has no contextual information about the exception on the client side,
                // because it is thrown on the server side. They may be used only for validation rule configured as server side validation.
                ShowMessage(exInner.Message, ex);
            }
            else if (showFriendlyMessage && exInner is SecurityException)
            {
                // Exception type SecurityException has no contextual information about the exception on the client side,
                // because it is thrown on the server side.
                ShowMessage(exInner.Message, ex);
            }
            else
            {
                // The full details are built from the outer exception, so aggregate wrapping stays
                // visible, while the title uses the inner message.
                StringBuilder message = new StringBuilder();
                Logger.GetExceptionInfo(ex, message, true);
                ShowErrorMessage(exInner.Message, message.ToString(), TextWrapping.NoWrap, blocking, ex);
            }
        }

        /// <summary>
        /// Show a message to the user.
        /// </summary>
        /// <param name="title">The title of the dialog or window.</param>
        /// <param name="message">The content of the message.</param>
        public static void ShowErrorMessage(string title, string message)
        {
            ShowErrorMessage(title, message, TextWrapping.NoWrap);
        }

        /// <summary>
        /// Show a message to the user.
        /// </summary>
        /// <param name="title">The title of the dialog or window.</param>
        /// <param name="message">The content of the message.</param>
        public static void ShowErrorMessage(string title, string message, TextWrapping textWrapping)
        {
            ShowErrorMessage(title, message, textWrapping, null);
        }

        /// <summary>
        /// Show a message to the user.
        /// </summary>
        /// <param name="title">The title of the dialog or window.</param>
        /// <param name="message">The content of the message.</param>
        /// <param name="textWrapping">The value for text wrapping</param>
        /// <param name="exception">Exception which triggered the message</param>
        public static void ShowErrorMessage(string title, string message, TextWrapping textWrapping, Exception exception = null)
        {
            // Tracing happens before dispatch, so the error is recorded even if no dialog is ever
            // shown or a handler suppresses it.
            DaldaVia.UI.Common.Tracing.Tracing.Instance.ReportError($"{title}\r\n{message}");

            // With a running application the dialog is queued on the UI thread, which makes this
            // safe to call from a background thread and means it returns before the dialog
            // appears.
            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    ShowErrorDialog(title, message, textWrapping, exception);
                }));
            }
            else
            {
                // Without an application dispatcher no ErrorDialog can be hosted, so handlers
                // still get first refusal and then a plain alert shows only the message.
                var eventArgs = new ErrorDialogEventArgs(title, message, exception);
                OnError(eventArgs);

                if (!eventArgs.Handled)
                {
                    DialogParameters dlgParams = new DialogParameters();
                    dlgParams.Content = message;
                    // The header is a single space rather than empty, the same placeholder used
                    // when a title is missing elsewhere.
                    dlgParams.Header = " ";
                    RadWindow.Alert(dlgParams);
                }
            }
        }

        /// <summary>
        /// Show a message box or non-blocking error message to the user
        /// </summary>
        /// <param name="title">The title of the dialog or window.</param>
        /// <param name="message">The content of the message.</param>
        /// <param name="textWrapping">The value for text wrapping</param>
        /// <param name="blocking">display blocking or non-blocking error message</param>
        public static void ShowErrorMessage(string title, string message, TextWrapping textWrapping, bool blocking, Exception exception = null)
        {
            // Blocking mode calls the dialog directly on the current thread, so the caller must
            // already be on the UI thread and waits until the modal window closes.
            if (blocking)
            {
                ShowErrorDialog(title, message, textWrapping, exception);
            }
            else
            {
                // This will run ShowErrorDialog in the context of main/UI thread.
                ShowErrorMessage(title, message, textWrapping, exception); 
            }
        }

        /// <summary>
        /// Show a message to the user.
        /// </summary>
        /// <param name="message">The content of the message.</param>
        public static void ShowMessage(string message, Exception exception = null)
        {
            ShowMessage(string.Empty, message, exception);
        }

        /// <summary>
        /// Show a message to the user.
        /// </summary>
        /// <param name="title">The title of the dialog or window.</param>
        /// <param name="message">The content of the message.</param>
        public static void ShowMessage(string title, string message, Exception exception = null)
        {
            // Plain messages are traced as warnings, not errors, and the title is not included.
            DaldaVia.UI.Common.Tracing.Tracing.Instance.ReportWarning(message);

            if (Application.Current != null && Application.Current.Dispatcher != null)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(
                () =>
                {
                    // The final true argument marks these event args as a message rather than an
                    // error, letting handlers tell the two kinds apart.
                    var eventArgs = new ErrorDialogEventArgs(title, message, exception, true);
                    OnError(eventArgs);

                    if (!eventArgs.Handled)
                    {
                        // An empty title is replaced with a single space before it is used as the
                        // alert header.
                        if (string.IsNullOrEmpty(title))
                        {
                            title = " ";
                        }

                        DialogParameters dlgParams = new DialogParameters();
                        dlgParams.Content = message;
                        dlgParams.Header = title;
                        RadWindow.Alert(dlgParams);
                    }
                }));
            }
            else
            {
                // On this path the title is dropped; handlers always receive an empty title.
                var eventArgs = new ErrorDialogEventArgs(string.Empty, message, exception, true);
                OnError(eventArgs);

                if (!eventArgs.Handled)
                {
                    DialogParameters dlgParams = new DialogParameters();
                    dlgParams.Content = message;
                    dlgParams.Header = " ";
                    RadWindow.Alert(dlgParams);
                }
            }
        }

        /// <summary>
        /// Get all error information.
        /// </summary>
        public void OpenReportEmail()
        {
            // Does nothing when no report function is assigned; the command is normally disabled
            // in that case anyway.
            if (SendErrorReportFunction != null)
            {
                SendErrorReportFunction(this);
            }
        }

        /// <summary>
        /// Get all the error information.
        /// </summary>
        /// <returns>True if possible to report mail.</returns>
        public bool CanOpenReportEmail()
        {
            return SendErrorReportFunction != null && this.AllowReportMail;
        }

        /// <summary>
        /// Triggers the <see cref="Error" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ErrorDialogEventArgs" /> instance containing the event data.</param>
        protected static void OnError(ErrorDialogEventArgs e)
        {
            // Copying the handler to a local first means an unsubscribe on another thread between
            // the null check and the call cannot cause a null call.
            EventHandler<ErrorDialogEventArgs> h = Error;

            if (h != null)
            {
                // The event is static, so the sender is always null; handlers get all context from
                // the event args.
                h(null, e);
            }
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = (ErrorDialog)d;

            // Setting the trimmed value re-enters this callback; the inequality check stops that
            // second call from setting it again.
            if (dialog.Title != dialog.Title.Trim())
            {
                dialog.Title = dialog.Title.Trim();
            }
        }

        /// <summary>
        /// Handlers run first and may set Handled to suppress the dialog entirely.
        /// </summary>
        private static void ShowErrorDialog(string title, string message, TextWrapping textWrapping, Exception exception = null)
        {
            // Let any assigned handler process the error first
            var eventArgs = new ErrorDialogEventArgs(title, message, exception);
            OnError(eventArgs);

            // Only actually create a dialog if no handler has completely handled the event
            if (!eventArgs.Handled)
            {
                ErrorDialog dialog = new ErrorDialog();

                dialog.TextWrapping = textWrapping;

                // With wrapping on, the horizontal scroll bar is disabled so the text wraps at the
                // dialog width rather than growing sideways.
                if (textWrapping == TextWrapping.Wrap)
                {
                    dialog.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;
                }

                dialog.Title = title;
                dialog.Message = message;

                var modalWindow = new Controls.ModalWindow
                {
                    Title = Windows.Controls.Properties.Resources.ErrorDialog_Title,
                    Content = dialog,
                    MinHeight = 100,
                    Width = 600,
                };

                try
                {
                    // Subscribers may adjust the window before it is shown; any exception they
                    // throw is swallowed so a failing subscriber cannot stop the error from being
                    // displayed.
                    DaldaVia.UI.Common.Events.EventAggregator.Instance.GetEvent<PrepareWindowEvent>().Publish(new PrepareWindowEventArgs(modalWindow));
                }
                catch (Exception)
                {
                }

                // ShowDialog blocks until the user closes the window.
                modalWindow.ShowDialog();
            }
        }
    }
}
