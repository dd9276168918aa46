using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace DaldaVia.Common
{
    /// <summary>
    /// Tasks that run with the culture and UI culture of the thread that starts them, and the logging
    /// of failed tasks.
    /// </summary>
    public static class TaskExtensions
    {
        public static Task StartNewWithCulture(this TaskFactory factory, Action action, TaskCreationOptions creationOptions = TaskCreationOptions.None)
        {
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            return factory.StartNew(() =>
            {
                SetCulture(culture, uiCulture);
                action();
            }, creationOptions);
        }

        public static Task<TResult> StartNewWithCulture<TResult>(this TaskFactory factory, Func<TResult> function, TaskCreationOptions creationOptions = TaskCreationOptions.None)
        {
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            return factory.StartNew(() =>
            {
                SetCulture(culture, uiCulture);
                return function();
            }, creationOptions);
        }

        public static Task ContinueWithWithCulture(this Task task, Action<Task> continuation, TaskContinuationOptions continuationOptions = TaskContinuationOptions.None)
        {
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            return task.ContinueWith(t =>
            {
                SetCulture(culture, uiCulture);
                continuation(t);
            }, continuationOptions);
        }

        /// <summary>
        /// Logs the exceptions of the task when it fails and hands the task on.
        /// </summary>
        public static TTask DebugWriteExceptions<TTask>(this TTask task) where TTask : Task
        {
            task.ContinueWith(t =>
            {
                Debug.WriteLine(t.Exception);
                Logger.Write(LogLevel.Error, t.Exception, "Task failed.");
            }, TaskContinuationOptions.OnlyOnFaulted);
            return task;
        }

        /// <summary>
        /// Waits for an asynchronous operation on a pool thread, so a synchronisation context of the
        /// caller cannot dead-lock it.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> function)
        {
            return Task.Run(function).GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> function)
        {
            Task.Run(function).GetAwaiter().GetResult();
        }

        private static void SetCulture(CultureInfo culture, CultureInfo uiCulture)
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
        }
    }
}
