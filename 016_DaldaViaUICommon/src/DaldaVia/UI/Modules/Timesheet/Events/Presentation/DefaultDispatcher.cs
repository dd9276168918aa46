/*
 * Posts a delegate to the WPF application's dispatcher at Normal priority without waiting for it;
 * when there is no current Application, the call is dropped.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace DaldaVia.UI.Modules.Timesheet.Events.Presentation
{
    public class DefaultDispatcher : IDispatcherFacade
    {
        public void BeginInvoke(Delegate method, Object arg)
        {
            if (Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, method, arg);
        }
    }
}
