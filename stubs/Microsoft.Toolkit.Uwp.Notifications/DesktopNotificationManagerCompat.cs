// Desktop toast activation: the notifier for this program, its toast history, and the activator base that receives toast clicks.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public static class DesktopNotificationManagerCompat
    {
        public static DesktopNotificationHistoryCompat History { get; } = new DesktopNotificationHistoryCompat();

        public static ToastNotifier CreateToastNotifier()
        {
            return ToastNotificationManager.CreateToastNotifier();
        }
    }

    public class DesktopNotificationHistoryCompat
    {
        public void RemoveGroup(string group)
        {
            ToastNotificationManager.History.RemoveGroup(group);
        }
    }

    /// <summary>
    /// The text the user typed into the inputs of a toast, by input id.
    /// </summary>
    public class NotificationUserInput
    {
        private readonly IDictionary<string, string> values;

        public NotificationUserInput(IDictionary<string, string> values)
        {
            this.values = values;
        }

        public string this[string key]
        {
            get { return this.values[key]; }
        }
    }

    [ComImport]
    [Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INotificationActivationCallback
    {
    }

    /// <summary>
    /// Base of the program's COM-visible class that Windows calls when a toast or one of its buttons
    /// is clicked.
    /// </summary>
    public abstract class NotificationActivator
    {
        public abstract void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId);
    }
}
