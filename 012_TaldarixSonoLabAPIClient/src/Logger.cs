/*
 * Raises LogEvent with a severity, message and optional exception; when no handler is subscribed,
 * Error, Warn and Info do nothing.
 */
using System;

namespace Taldarix.SonoLab.APIClient {
    public delegate void Log(LogType logType, string msg, Exception ex);

    public enum LogType {
        Error,
        Warn,
        Info
    }

    public static class Logger {
        public static event Log LogEvent;

        public static void Error(string msg, Exception ex = null) {
            LogEvent?.Invoke(LogType.Error, msg, ex);
        }

        public static void Warn(string msg, Exception ex = null) {
            LogEvent?.Invoke(LogType.Warn, msg, ex);
        }

        public static void Info(string msg, Exception ex = null) {
            LogEvent?.Invoke(LogType.Info, msg, ex);
        }

        public static string Format(DateTime dateTime) {
            // Produces a 24-hour timestamp with milliseconds after a comma instead of a dot.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss,fff");
        }
    }
}
