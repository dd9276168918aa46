/*
 * Subscription that passes each invocation to the given dispatcher instead of calling the action
 * directly; with DefaultDispatcher the action is queued, so the publisher returns before it runs
 * on the UI thread.
 */
using System;
using DaldaVia.UI.Common.Events;
using System.Windows.Threading;

namespace DaldaVia.UI.Modules.Timesheet.Events.Presentation
{
    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly IDispatcherFacade dispatcher;

        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, IDispatcherFacade dispatcher)
            : base(actionReference, filterReference)
        {
            this.dispatcher = dispatcher;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            dispatcher.BeginInvoke(action, argument);
        }
    }
}
