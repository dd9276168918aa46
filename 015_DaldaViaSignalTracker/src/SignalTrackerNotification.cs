/*
 * Shows Windows toast notifications and receives their clicks back through a COM-visible
 * activator. The two update prompts each return a Task<bool> backed by a static
 * TaskCompletionSource. That source stays pending until OnActivated sees the matching button or
 * body click, or the toast is dismissed, which sets the result and clears the field. The note prompt carries the event time in its
 * button arguments and passes the typed text to the PersistUserNote callback. Every toast's
 * arguments are QueryString-encoded with an "action" key, which is how OnActivated tells them
 * apart, and all activation handling runs on the WPF dispatcher thread.
 */
using Microsoft.QueryStringDotNET;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DaldaVia.Common;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace DaldaVia.SignalTracker
{
    /// <summary>
    /// Exposed to COM under this fixed Guid with INotificationActivationCallback as its source
    /// interface, so toast clicks can be routed into OnActivated; a different Guid gives the
    /// activator a different COM identity.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INotificationActivationCallback))]
    [Guid("4df67456-555a-570c-9ac5-55cb8e919840"), ComVisible(true)]
    public class SignalTrackerNotification : NotificationActivator
    {
        /// <summary>
        /// Receives the event time and typed text from a saveNote activation; while it is null,
        /// submitted notes are dropped without being logged.
        /// </summary>
        public static Action<DateTime, string> PersistUserNote { get; set; }

        /// <summary>
        /// Guards the check-and-create of the two pending results, so concurrent prompt calls share
        /// one pending result.
        /// </summary>
        static object lockObject = new object();
        /// <summary>
        /// Non-null while an update-available toast awaits an answer; OnActivated completes it and
        /// resets it to null.
        /// </summary>
        static TaskCompletionSource<bool> NewerVersionAvailableResult { get; set; }
        static TaskCompletionSource<bool> NewerVersionInstalledResult { get; set; }

        private const string UserNoteQuery = "UserNoteQuery";

        /// <summary>
        /// When a toast is already awaiting an answer, the pending task is returned and no second
        /// toast is shown, so every caller in the meantime gets the same answer.
        /// </summary>
        public static Task<bool> NewerVersionAvailable(string title, string message, string install, string notNow)
        {
            lock (lockObject)
            {
                if (NewerVersionAvailableResult != null)
                {
                    return NewerVersionAvailableResult.Task;
                }

                NewerVersionAvailableResult = new TaskCompletionSource<bool>();

                // Launch is what OnActivated receives when the toast body rather than a button is
                // clicked; it equals the install button's arguments, so a body click resolves the
                // task with true.
                var content = new ToastContent()
                {
                    Launch = new QueryString()
                    {
                        { "action", "newerVersionAvailable" },
                        { "install", bool.TrueString }
                    }.ToString(),

                    Visual = new ToastVisual()
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = title
                                },

                                new AdaptiveText()
                                {
                                    Text = message
                                }
                            }
                        }
                    },

                    Actions = new ToastActionsCustom()
                    {
                        Buttons =
                        {
                            new ToastButton(install, new QueryString()
                            {
                                { "action", "newerVersionAvailable" },
                                { "install", bool.TrueString }
                            }.ToString()),

                            new ToastButton(notNow, new QueryString()
                            {
                                { "action", "newerVersionAvailable" },
                                { "install", bool.FalseString }
                            }.ToString())
                        }
                    }
                };

                // ToastContent renders to an XML string, and ToastNotification needs it loaded
                // into a WinRT XmlDocument.
                var doc = new XmlDocument();
                doc.LoadXml(content.GetContent());

                var notif = new ToastNotification(doc);

                var pending = NewerVersionAvailableResult;
                notif.Dismissed += (sender, e) =>
                {
                    lock (lockObject)
                    {
                        if (NewerVersionAvailableResult == pending)
                        {
                            NewerVersionAvailableResult = null;
                        }
                    }
                    pending.TrySetResult(false);
                };

                DesktopNotificationManagerCompat.CreateToastNotifier().Show(notif);

                // The task completes when OnActivated handles a newerVersionAvailable
                // activation or the toast is dismissed; until then, repeat calls get this same task.
                return NewerVersionAvailableResult.Task;
            }
        }

        /// <summary>
        /// Follows the same pending-task pattern as NewerVersionAvailable, with its own result
        /// field and a "restart" key; a body click also counts as restart=True.
        /// </summary>
        public static Task<bool> NewerVersionInstalled(string title, string message, string install, string notNow)
        {
            lock (lockObject)
            {
                if (NewerVersionInstalledResult != null)
                {
                    return NewerVersionInstalledResult.Task;
                }

                NewerVersionInstalledResult = new TaskCompletionSource<bool>();

                var content = new ToastContent()
                {
                    Launch = new QueryString()
                    {
                        { "action", "newerVersionInstalled" },
                        { "restart", bool.TrueString }
                    }.ToString(),

                    Visual = new ToastVisual()
                    {
                        BindingGeneric = new ToastBindingGeneric()
                        {
                            Children =
                            {
                                new AdaptiveText()
                                {
                                    Text = title
                                },

                                new AdaptiveText()
                                {
                                    Text = message
                                }
                            }
                        }
                    },

                    Actions = new ToastActionsCustom()
                    {
                        Buttons =
                        {
                            new ToastButton(install, new QueryString()
                            {
                                { "action", "newerVersionInstalled" },
                                { "restart", bool.TrueString }
                            }.ToString()),

                            new ToastButton(notNow, new QueryString()
                            {
                                { "action", "newerVersionInstalled" },
                                { "restart", bool.FalseString }
                            }.ToString())
                        }
                    }
                };

                var doc = new XmlDocument();
                doc.LoadXml(content.GetContent());

                var notif = new ToastNotification(doc);

                var pending = NewerVersionInstalledResult;
                notif.Dismissed += (sender, e) =>
                {
                    lock (lockObject)
                    {
                        if (NewerVersionInstalledResult == pending)
                        {
                            NewerVersionInstalledResult = null;
                        }
                    }
                    pending.TrySetResult(false);
                };

                DesktopNotificationManagerCompat.CreateToastNotifier().Show(notif);

                return NewerVersionInstalledResult.Task;
            }
        }

        /// <summary>
        /// Returns nothing; the answer arrives later through PersistUserNote, keyed by the
        /// eventTime written into the save button in the "O" round-trip format, which keeps all
        /// ticks and the DateTimeKind.
        /// </summary>
        public static void ShowUserNoteQuery(DateTime eventTime, string title, string message, string saveNote, string notePlaceholder)
        {
            // Clears any earlier note toast still shown, so only the newest query remains; this
            // works because every note toast is placed in this group below.
            DesktopNotificationManagerCompat.History.RemoveGroup(UserNoteQuery);

            // No Launch is set, so clicking the body activates with empty arguments, which
            // OnActivated ignores.
            var content = new ToastContent()
            {
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = title
                            },

                            new AdaptiveText()
                            {
                                Text = message
                            }
                        }
                    }
                },

                Actions = new ToastActionsCustom()
                {
                    Inputs =
                    {
                        new ToastTextBox("noteText")
                        {
                            // The text box id "noteText" is the key OnActivated reads from
                            // userInput.
                            PlaceholderContent = notePlaceholder,
                        }
                    },

                    Buttons =
                    {
                        new ToastButton(saveNote, new QueryString()
                        {
                            { "action", "saveNote" },
                            { "eventTime", eventTime.ToString("O") }
                        }.ToString())
                    }
                }
            };

            var doc = new XmlDocument();
            doc.LoadXml(content.GetContent());

            var notif = new ToastNotification(doc);
            notif.Group = UserNoteQuery;

            DesktopNotificationManagerCompat.CreateToastNotifier().Show(notif);
        }

        /// <summary>
        /// Called through COM when the user clicks a toast or one of its buttons; a blocking Invoke
        /// runs the work on the WPF dispatcher, so the result fields and PersistUserNote are
        /// touched on the UI thread.
        /// </summary>
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                if (arguments.Length == 0)
                {
                    return;
                }

                try
                {
                    var args = QueryString.Parse(arguments);

                    // Unknown actions match no case and are ignored.
                    switch (args["action"])
                    {
                        case "newerVersionAvailable":
                            {
                                // bool.Parse accepts the "True"/"False" strings that
                                // bool.TrueString and bool.FalseString wrote when the toast was
                                // built.
                                var install = bool.Parse(args["install"]);

                                Logger.Write(LogLevel.DiagVerbose, "Toast.newerVersionAvailable {0}", install);

                                if (NewerVersionAvailableResult != null)
                                {
                                    // Completing the task resumes callers awaiting
                                    // NewerVersionAvailable, and clearing the field lets the next
                                    // call show a fresh toast; a later click on the old toast
                                    // finds null and is only logged.
                                    NewerVersionAvailableResult.SetResult(install);
                                    NewerVersionAvailableResult = null;
                                }
                                else
                                {
                                    Logger.Write(LogLevel.Diag, "Toast.newerVersionAvailable handler no longer there.");
                                }
                            }
                            break;
                        case "newerVersionInstalled":
                            {
                                var restart = bool.Parse(args["restart"]);

                                Logger.Write(LogLevel.DiagVerbose, "Toast.newerVersionInstalled {0}", restart);

                                if (NewerVersionInstalledResult != null)
                                {
                                    NewerVersionInstalledResult.SetResult(restart);
                                    NewerVersionInstalledResult = null;
                                }
                                else
                                {
                                    Logger.Write(LogLevel.Diag, "Toast.newerVersionInstalled handler no longer there.");
                                }
                            }
                            break;
                        case "saveNote":
                            if (PersistUserNote != null)
                            {
                                var note = userInput["noteText"];
                                // RoundtripKind restores the Kind recorded in the "O" string: a
                                // trailing Z yields a Utc DateTime, and an offset yields Local.
                                var time = DateTime.Parse(args["eventTime"], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
                                PersistUserNote(time, note);
                            }
                            break;
                    }
                }
                catch (Exception exc)
                {
                    // Parse failures and callback exceptions are logged here instead of
                    // propagating back through COM.
                    Logger.Write(LogLevel.Error, exc, "Could not handle toast activation.");
                }
            });
        }
    }
}
