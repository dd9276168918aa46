/*
 * Captures the calling thread's culture and UI culture before scheduling, then sets them on the
 * worker thread before the delegate runs. Formatting and resource lookup inside the task then
 * follow the caller's cultures. The Action overload reuses the generic one and returns a null
 * result.
 */
namespace DaldaVia.Data
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Starts tasks that run with the culture and UI culture of the thread that starts them.
    /// </summary>
    public static class TaskFactoryExtension
    {
        public static Task<T> StartNewWithCulture<T>(this TaskFactory factory, Func<T> function)
        {
            // These are read here, on the starting thread, because reading them inside the lambda
            // would give the pool thread's cultures.
            var culture = CultureInfo.CurrentCulture;
            var uiCulture = CultureInfo.CurrentUICulture;
            return factory.StartNew(() =>
            {
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                return function();
            });
        }

        public static Task StartNewWithCulture(this TaskFactory factory, Action action)
        {
            return factory.StartNewWithCulture<object>(() =>
            {
                action();
                return null;
            });
        }
    }
}
