/*
 * Process-wide holder, reached through Current, for a Windows Forms context menu that stays null
 * until assigned.
 */
using System.Windows.Forms;

namespace DaldaVia.SignalTracker
{
    public class TrayIcon
    {
        static TrayIcon current = new TrayIcon();

        public static TrayIcon Current
        {
            get { return current; }
        }

        ContextMenu contextMenu;

        public ContextMenu ContextMenu
        {
            get { return contextMenu; }
            set { contextMenu = value; }
        }
    }

}
