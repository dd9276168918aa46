/*
 * Shows a balloon tip on the application's tray icon and answers whether the user clicked it
 * (true) or it was closed or timed out (false). Without a tray icon the answer is false.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DaldaVia.UI.Common.Notifications
{
    public static class Balloon
    {
        public static Task<bool> Create(int timeout, string title, string text, ToolTipIcon icon)
        {
            var notifyIcon = DaldaViaApplication.Current.NotifyIcon;
            if (notifyIcon == null)
            {
                return Task.FromResult(false);
            }

            var result = new TaskCompletionSource<bool>();
            EventHandler clicked = null;
            EventHandler closed = null;
            clicked = (o, e) => Answer(notifyIcon, clicked, closed, result, true);
            closed = (o, e) => Answer(notifyIcon, clicked, closed, result, false);
            notifyIcon.BalloonTipClicked += clicked;
            notifyIcon.BalloonTipClosed += closed;
            notifyIcon.ShowBalloonTip(timeout, title, text, icon);
            return result.Task;
        }

        private static void Answer(NotifyIcon notifyIcon, EventHandler clicked, EventHandler closed, TaskCompletionSource<bool> result, bool answer)
        {
            notifyIcon.BalloonTipClicked -= clicked;
            notifyIcon.BalloonTipClosed -= closed;
            result.TrySetResult(answer);
        }
    }
}
