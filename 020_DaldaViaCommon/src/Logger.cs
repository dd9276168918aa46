using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace DaldaVia.Common
{
    /// <summary>
    /// The log of a program: XML trace records in "[file name].xml", the log of the previous start
    /// kept as "[file name].xml.1". A message is written when its level is at least as severe as
    /// <see cref="LogLevel"/> (Critical is the most severe, All lets everything through). Nothing is
    /// written before Initialize or after Shutdown.
    /// </summary>
    public static class Logger
    {
        private static readonly object sync = new object();
        private static TraceListener listener;

        static Logger()
        {
            LogLevel = LogLevel.Information;
        }

        public static bool IsInitialized
        {
            get { return listener != null; }
        }

        /// <summary>
        /// The file the log is written to.
        /// </summary>
        public static string FileName { get; private set; }

        public static LogLevel LogLevel { get; set; }

        public static void Initialize(string fileName, LogLevel logLevel)
        {
            lock (sync)
            {
                Shutdown();
                var path = Path.GetFullPath(fileName + ".xml");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                try
                {
                    if (File.Exists(path))
                    {
                        File.Copy(path, path + ".1", true);
                        File.Delete(path);
                    }
                }
                catch (IOException)
                {
                    // Another process still writes the old log; the new records are appended to it.
                }

                FileName = path;
                LogLevel = logLevel;
                listener = new XmlWriterTraceListener(path);
            }
        }

        public static void Shutdown()
        {
            lock (sync)
            {
                if (listener != null)
                {
                    listener.Flush();
                    listener.Close();
                    listener = null;
                }
            }
        }

        public static bool IsEnabled(LogLevel level)
        {
            return listener != null && (int)level <= (int)LogLevel;
        }

        public static void Write(LogLevel level, string message, params object[] args)
        {
            if (IsEnabled(level))
            {
                WriteEntry(level, Format(message, args));
            }
        }

        /// <summary>
        /// The message is built only when it is written.
        /// </summary>
        public static void Write(LogLevel level, Func<string> message)
        {
            if (IsEnabled(level))
            {
                WriteEntry(level, message());
            }
        }

        public static void Write(LogLevel level, Exception exception, string message = null, params object[] args)
        {
            if (IsEnabled(level))
            {
                var text = new StringBuilder();
                if (message != null)
                {
                    text.AppendLine(Format(message, args));
                }

                GetExceptionInfo(exception, text, true);
                WriteEntry(level, text.ToString());
            }
        }

        public static void Write(LogLevel level, Exception exception, Func<string> message)
        {
            if (IsEnabled(level))
            {
                Write(level, exception, message(), new object[0]);
            }
        }

        /// <summary>
        /// Appends type and message of the exception and of all its inner exceptions (every one of an
        /// AggregateException), each with its stack trace when <paramref name="withStackTrace"/> is set.
        /// </summary>
        public static void GetExceptionInfo(Exception exception, StringBuilder text, bool withStackTrace)
        {
            if (exception == null)
            {
                return;
            }

            text.AppendFormat("{0}: {1}", exception.GetType().FullName, exception.Message).AppendLine();
            if (withStackTrace && exception.StackTrace != null)
            {
                text.AppendLine(exception.StackTrace);
            }

            var aggregate = exception as AggregateException;
            if (aggregate != null)
            {
                foreach (var inner in aggregate.InnerExceptions)
                {
                    text.AppendLine("---> ");
                    GetExceptionInfo(inner, text, withStackTrace);
                }
            }
            else if (exception.InnerException != null)
            {
                text.AppendLine("---> ");
                GetExceptionInfo(exception.InnerException, text, withStackTrace);
            }
        }

        private static string Format(string message, object[] args)
        {
            return args == null || args.Length == 0 ? message : string.Format(message, args);
        }

        private static void WriteEntry(LogLevel level, string message)
        {
            var eventType = Enum.IsDefined(typeof(TraceEventType), (int)level) ? (TraceEventType)level : TraceEventType.Information;
            lock (sync)
            {
                if (listener != null)
                {
                    listener.TraceEvent(new TraceEventCache(), AppDomain.CurrentDomain.FriendlyName, eventType, 0, message);
                    listener.Flush();
                }
            }
        }
    }
}
