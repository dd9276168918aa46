// Squirrel's own logging hook (SimpleSplat): a logger the program registers and the updater writes to.
using System;
using System.Collections.Generic;

namespace Squirrel.SimpleSplat
{
    public enum LogLevel
    {
        Debug = 1,
        Info,
        Warn,
        Error,
        Fatal,
    }

    public interface ILogger
    {
        LogLevel Level { get; set; }

        void Write(string message, LogLevel logLevel);
    }

    /// <summary>
    /// Services by type; the last registration wins.
    /// </summary>
    public class SquirrelLocator
    {
        private readonly Dictionary<Type, Func<object>> factories = new Dictionary<Type, Func<object>>();

        public static SquirrelLocator Current { get; } = new SquirrelLocator();

        public static SquirrelLocator CurrentMutable
        {
            get { return Current; }
        }

        /// <summary>
        /// Takes no contract argument, unlike Squirrel's Splat resolver, whose Register also
        /// accepts an optional contract string.
        /// </summary>
        public void Register(Func<object> factory, Type serviceType)
        {
            lock (this.factories)
            {
                this.factories[serviceType] = factory;
            }
        }

        public object GetService(Type serviceType)
        {
            Func<object> factory;
            lock (this.factories)
            {
                return this.factories.TryGetValue(serviceType, out factory) ? factory() : null;
            }
        }
    }
}
