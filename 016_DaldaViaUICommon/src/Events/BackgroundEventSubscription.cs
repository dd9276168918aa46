/*
 * Runs each subscriber's action through a new BackgroundWorker, so the handler executes on a
 * thread-pool thread and the publishing thread does not wait for it. The action and filter
 * references go to the base subscription unchanged.
 */
using System.ComponentModel;

namespace DaldaVia.UI.Common.Events
{
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference) : base(actionReference, filterReference)
        {
        }

        public override void InvokeAction(System.Action<TPayload> action, TPayload argument)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                                 {
                                     // The argument arrives boxed in e.Argument; a value equal to
                                     // default(TPayload) is passed on as default, and any other
                                     // value is cast back.
                                     action(Equals(e.Argument, default(TPayload))
                                                          ? default(TPayload)
                                                          : (TPayload)e.Argument);
                                 };
            worker.RunWorkerCompleted += (sender, e) =>
                                 {
                                     if (e.Error != null)
                                     {
                                         throw new System.Reflection.TargetInvocationException(e.Error);
                                     }
                                 };
            worker.RunWorkerAsync(argument);

        }
    }
}
