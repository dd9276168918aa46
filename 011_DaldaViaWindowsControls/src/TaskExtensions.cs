/*
 * Bridges tasks to Rx observables that deliver their notifications on the dispatcher, and reports
 * faulted tasks through the error dialog. RunSync blocks the caller until the sequence completes.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DaldaVia.Data;
using System.Collections.Generic;

namespace DaldaVia.Windows.Controls
{
    public static class TaskExtensions
    {
        public static void HandleErrorsWithMessage(this Task task)
        {
            // The continuation runs only when the task faults and passes its AggregateException to
            // the dialog. Tasks that succeed or are cancelled are ignored.
            task.ContinueWith(t => ErrorDialog.ShowErrorMessage(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        internal static IObservable<Unit> ObserveOnDispatcher(this Task source)
        {
            return source.ToObservable().ObserveOnDispatcher();
        }

        internal static IObservable<EntityObject> ObserveOnDispatcher(this Task<EntityObject[]> source)
        {
            // The array result is flattened so each entity becomes one notification. An empty
            // array completes with no items.
            return source.ToObservable().SelectMany(x => x).ObserveOnDispatcher();
        }

        internal static IObservable<EntityObject> ObserveOnDispatcher(this Task<EntityObject> source)
        {
            return source.ToObservable().ObserveOnDispatcher();
        }

        /// <summary>
        /// Runs the sequence to its end on the calling thread and returns its items; an error of the
        /// sequence is thrown here.
        /// </summary>
        internal static IList<T> RunSync<T>(Func<IObservable<T>> source)
        {
            return source().ToList().Wait();
        }
    }

}
