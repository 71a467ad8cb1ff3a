/*
 * Defines leveled logging. Each of the five levels has a plain-message overload, a
 * message-plus-exception overload and a format-string overload, plus a read-only check for whether
 * that level is enabled.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    public interface ILogger
    {
        /// <summary>
        /// These flags are read-only, so a caller can test a level before building a costly message
        /// but cannot change levels through this interface.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }
        bool IsInfoEnabled  { get; }
        bool IsWarnEnabled  { get; }

        // If this is true, all logging calls are instead written as WriteLines to the Debug output window
        bool IsWriteLineEnabled { get; set; }

        void Debug     (object message);
        void Debug     (object message, Exception ex);
        void DebugFormat(string format, params object[] args);

        void Error      (object message);
        void Error      (object message, Exception ex);
        void ErrorFormat(string format, params object[] args);

        void Fatal      (object message);
        void Fatal      (object message, Exception ex);
        void FatalFormat(string format, params object[] args);

        void Info       (object message);
        void Info       (object message, Exception ex);
        void InfoFormat (string format, params object[] args);

        void Warn       (object message);
        void Warn       (object message, Exception ex);
        void WarnFormat (string format, params object[] args);

        /// <summary>
        /// Log picks the level through a LogAction value instead of the method name. Because ex
        /// defaults to null and logStackTrace to false, a two-argument call passes no exception and
        /// asks for no stack trace.
        /// </summary>
        void Log(LogAction logAction, object message, Exception ex = null, bool logStackTrace = false);
    }
}
