using System;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls.Dialogs
{
    /// <summary>
    /// Shows the page (default form) of an entity object in a dialog, through the show form event.
    /// </summary>
    public static class BaseDaldaViaPageDialog
    {
        /// <summary>
        /// Opens the form of the entity object on the default connection; the callback gets the way it was closed.
        /// </summary>
        public static void ShowPage(EntityObject entityObject, Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> responseCallback)
        {
            EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(
                new ShowFormEventArgs(entityObject, DataContextConnections.Default, entityObject.ModelEntityName, null, null, responseCallback));
        }
    }
}
