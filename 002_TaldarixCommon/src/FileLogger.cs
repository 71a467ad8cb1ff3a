/*
 * Wraps a log4net logger so that each log call only formats its line on the calling thread and
 * queues the write. One shared background task drains the queue in order and makes the actual
 * log4net call. The queue and its consumer are static, so all FileLogger instances share one
 * ordering: entries are written in the order their Log calls added them, across every logger name.
 * Callers never wait on log4net appenders, and the level properties simply read the wrapped
 * logger's current settings.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using log4net;
using log4net.Appender;

namespace Taldarix.Common
{
    public class FileLogger : ILogger
    {
        private ILog _log4netLog;

        public bool IsWriteLineEnabled { get; set; } = false;
        private static BlockingCollection<Action> _actions;

        static FileLogger()
        {
            // Backed by a ConcurrentQueue, so GetConsumingEnumerable yields actions first in,
            // first out and blocks while the queue is empty.
            _actions = new BlockingCollection<Action>(new ConcurrentQueue<Action>());
            Task.Run(() =>
            {
                ExceptionHandler.ExecuteAndIgnoreAllExceptions(() =>
                {
                    Thread.CurrentThread.Name = string.Format("FileLogger ({0})", Thread.CurrentThread.ManagedThreadId);
                    // While the collection stays open for adding, this loop waits for the next
                    // entry instead of ending.
                    foreach (Action action in _actions.GetConsumingEnumerable())
                    {
                        ExceptionHandler.ExecuteAndIgnoreAllExceptions(() => action(), true);
                    }
                }, true);
            });
        }

        public FileLogger(string loggerName)
        {
            _log4netLog = LogManager.GetLogger(loggerName);
        }

        public FileLogger(Type loggerType)
        {
            _log4netLog = LogManager.GetLogger(loggerType);
        }

        public bool IsDebugEnabled
        {
            get { return _log4netLog.IsDebugEnabled; }
        }

        public bool IsInfoEnabled
        {
            get { return _log4netLog.IsInfoEnabled; }
        }

        public bool IsWarnEnabled
        {
            get { return _log4netLog.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
            get { return _log4netLog.IsErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
            get { return _log4netLog.IsFatalEnabled; }
        }

        public void Debug(object message)
        {
            Log(LogAction.Debug, message);
        }

        public void Info(object message)
        {
            Log(LogAction.Info, message);
        }

        public void Warn(object message)
        {
            Log(LogAction.Warn, message);
        }

        public void Error(object message)
        {
            Log(LogAction.Error, message);
        }

        public void Fatal(object message)
        {
            Log(LogAction.Fatal, message);
        }

        public void Debug(object message, Exception ex)
        {
            Log(LogAction.Debug, message, ex);
        }

        public void Info(object message, Exception ex)
        {
            Log(LogAction.Info, message, ex);
        }

        public void Warn(object message, Exception ex)
        {
            Log(LogAction.Warn, message, ex);
        }

        public void Error(object message, Exception ex)
        {
            Log(LogAction.Error, message, ex);
        }

        public void Fatal(object message, Exception ex)
        {
            Log(LogAction.Fatal, message, ex);
        }

        /// <summary>
        /// Formatting happens here on the caller's thread, so a format string that does not match
        /// its arguments throws to the caller rather than inside the queue.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            Log(LogAction.Debug, string.Format(format, args));
        }

        public void InfoFormat(string format, params object[] args)
        {
            Log(LogAction.Info, string.Format(format, args));
        }

        public void WarnFormat(string format, params object[] args)
        {
            Log(LogAction.Warn, string.Format(format, args));
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Log(LogAction.Error, string.Format(format, args));
        }

        public void FatalFormat(string format, params object[] args)
        {
            Log(LogAction.Fatal, string.Format(format, args));
        }

        /// <summary>
        /// The thread name and message prefix are captured before queuing, so the line names the
        /// thread that logged rather than the queue's worker thread.
        /// </summary>
        public void Log(LogAction logAction, object msg, Exception ex = null, bool logStackTrace = false)
        {
            string threadName = Thread.CurrentThread.Name ?? string.Format("({0})", Thread.CurrentThread.ManagedThreadId);
            // Example: an unnamed thread with id 7 gives "(7)", padded on the left to 26
            // characters so the message text starts in the same column for every thread.
            string message = string.Format("Thread:[{0}] - {1}", threadName.PadLeft(26), msg);

            _actions.Add(() =>
            {
                // Exception details are appended on the worker thread, after earlier entries have
                // been written, and the exception object is also passed to log4net as its own
                // argument.
                if (ex != null)
                {
                    message += ExceptionHandler.CreateExceptionPropertyMessage(ex, true);
                    if (logStackTrace)
                    {
                        message += ex.StackTrace;
                    }
                }

                // A LogAction outside these five cases queues an action that writes nothing.
                switch (logAction)
                {
                    case LogAction.Debug:
                        _log4netLog.Debug(message, ex);
                        break;
                    case LogAction.Info:
                        _log4netLog.Info(message, ex);
                        break;
                    case LogAction.Warn:
                        _log4netLog.Warn(message, ex);
                        break;
                    case LogAction.Error:
                        _log4netLog.Error(message, ex);
                        break;
                    case LogAction.Fatal:
                        _log4netLog.Fatal(message, ex);
                        break;
                }
            });
        }

        /// <summary>
        /// Changes only the lower bound of the first LevelRangeFilter on the named appender. It
        /// returns without effect when no appender has that name, when the appender is not a
        /// RollingFileAppender, or when it has no such filter.
        /// </summary>
        public static void SetMinLevel(string logName, LoggingLevel loggingLevel)
        {
            RollingFileAppender appender = GetLog4NetAppender(logName) as RollingFileAppender;
            if (appender == null) return;

            log4net.Filter.LevelRangeFilter levelFilter = GetLevelRangeFilter(appender.FilterHead);
            if (levelFilter == null) return;

            levelFilter.LevelMin = loggingLevel.GetLog4NetLevel();
        }

        /// <summary>
        /// Walks the filter chain from its head through the Next links and returns the first range
        /// filter, or null at the end of the chain.
        /// </summary>
        private static log4net.Filter.LevelRangeFilter GetLevelRangeFilter(log4net.Filter.IFilter filter)
        {
            while (filter != null)
            {
                var rangeFilter = filter as log4net.Filter.LevelRangeFilter;
                if (rangeFilter != null)
                {
                    return rangeFilter;
                }
                filter = filter.Next;
            }
            return null;
        }

        private static log4net.Appender.IAppender GetLog4NetAppender(string name)
        {
            var rep = log4net.LogManager.GetRepository();
            var list = rep.GetAppenders();
            // SingleOrDefault returns null when no appender matches and throws
            // InvalidOperationException when two appenders share the name.
            return list.SingleOrDefault<log4net.Appender.IAppender>(appender => appender.Name == name);
        }
    }
}
