/*
 * Contract for hosts that open a control in a docked Telerik pane at a given position, with
 * target, title and originating pane.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data.DataModel.View;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public interface IApplicationPartContainer
    {
        void Open(Control control, DockPosition dockPosition, string target, string title, RadPane sourcePane);
    }
}
