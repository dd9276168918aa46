// Plain stand-in of the Windows toast notifier (WinRT Windows.UI.Notifications, Windows.Data.Xml.Dom): shown toasts are kept in a list.
using System.Collections.Generic;

namespace Windows.Data.Xml.Dom
{
    public class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            this.document.LoadXml(xml);
        }

        public string GetXml()
        {
            return this.document.OuterXml;
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public string Group { get; set; }

        /// <summary>
        /// Never raised in this stub; Windows raises it when the user dismisses the toast or it
        /// times out.
        /// </summary>
        public event System.EventHandler<ToastDismissedEventArgs> Dismissed;
    }

    public class ToastDismissedEventArgs : System.EventArgs
    {
    }

    public class ToastNotifier
    {
        /// <summary>
        /// Only records the toast; Windows would display it.
        /// </summary>
        public void Show(ToastNotification notification)
        {
            lock (ToastNotificationManager.Shown)
            {
                ToastNotificationManager.Shown.Add(notification);
            }
        }
    }

    public static class ToastNotificationManager
    {
        internal static readonly List<ToastNotification> Shown = new List<ToastNotification>();

        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier();
        }
    }

    public class ToastNotificationHistory
    {
        public void RemoveGroup(string group)
        {
            lock (ToastNotificationManager.Shown)
            {
                ToastNotificationManager.Shown.RemoveAll(n => n.Group == group);
            }
        }
    }
}
