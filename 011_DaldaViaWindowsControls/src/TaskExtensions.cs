using System;
using System.Linq;
using System.Threading.Tasks;
using DaldaVia.Data;
using DaldaVia.Data.Property;

namespace DaldaVia.Windows.Controls
{
    public static class TaskExtensions
    {
        public static void HandleErrorsWithMessage(this Task task)
        {
            // Runs only if the task faults. t.Exception is the AggregateException holding every
            // failure.
            task.ContinueWith(t => ErrorDialog.ShowErrorMessage(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// These deliver on the dispatcher of the calling thread, so call them on the UI thread.
        /// </summary>
        internal static IObservable<Unit> ObserveOnDispatcher(this Task source)
        {
            return source.ToObservable().ObserveOnDispatcher();
        }

        internal static IObservable<EntityObject> ObserveOnDispatcher(this Task<EntityObject[]> source)
        {
            // Flattens the array so subscribers get one notification per entity, then completion.
            return source.ToObservable().SelectMany(x => x).ObserveOnDispatcher();
        }

        internal static IObservable<EntityObject> ObserveOnDispatcher(this Task<EntityObject> source)
        {
            return source.ToObservable().ObserveOnDispatcher();
        }
    }

}
