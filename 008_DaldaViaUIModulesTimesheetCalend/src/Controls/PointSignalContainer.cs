using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    /// <summary>
    /// Container-Control für Messwertdarstellung
    /// </summary>
    public class PointSignalContainer : Grid
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PointSignalContainer"/> Klasse.
        /// </summary>
        public PointSignalContainer()
        {
        }

    }
}
