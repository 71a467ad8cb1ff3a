/*
 * Central factory for the program's loggers, where LoggerType chooses null, in-memory or
 * log4net-backed file loggers. File logging relies on Configure, which publishes the log and
 * board-settings roots as log4net global properties and loads the XML configuration. The first
 * caller-named file logger is kept as MainErrorLogger. GetAppendersAndLoggers later indexes the
 * configured file appenders and loggers into LoggerList, attaching that logger to entries for
 * loggers that have no appenders.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using log4net.Config;

namespace Taldarix.Common
{
    public static class LoggerManager
    {
        public static LoggerType LoggerType { get; set; }

        public static ILogger GetLogger()
        {
            if (LoggerType == LoggerType.Null) return new NullLogger();

            // Frame 1 is the method that called GetLogger, so the logger is keyed to that caller's
            // declaring type.
            StackFrame frame = new StackFrame(1, false);
            var method = frame.GetMethod();
            var type = method.DeclaringType;

            if (LoggerType == LoggerType.InMemory) return new InMemoryLogger(type.FullName);

            var logger = new FileLogger(type);

            // Only the first file logger created through this overload becomes MainErrorLogger;
            // later calls leave it unchanged.
            if (MainErrorLogger == null)
            {
                MainErrorLogger = logger;
            }

            return logger;
        }

        public static ILogger GetLogger(String loggerName)
        {
            if (LoggerType == LoggerType.Null) return new NullLogger();

            if (LoggerType == LoggerType.InMemory) return new InMemoryLogger(loggerName);

            // Unlike the parameterless overload, this never sets MainErrorLogger.
            return new FileLogger(loggerName);
        }

        private static IAppender GetLog4NetAppender(String name)
        {
            IAppender[] appenders = LogManager.GetRepository().GetAppenders();
            // Returns null when no appender has that name; SingleOrDefault throws if several share
            // it.
            return appenders?.SingleOrDefault(appender => appender.Name == name);
        }

        public static void Configure(string logFileRoot = null, string boardSettingsRoot = null)
        {
            // Does nothing for Null and InMemory loggers.
            if(LoggerType != LoggerType.File) return;

            // Null arguments fall back to the Standards directories; both properties are set
            // before XmlConfigurator.Configure loads the application's log4net configuration.
            GlobalContext.Properties["LogFileRoot"] = logFileRoot == null ? Standards.Instance.SonoLab10LogsDirectory : logFileRoot;
            GlobalContext.Properties["BoardSettingsRoot"] = boardSettingsRoot == null ? Standards.Instance.SonoLab10BoardSettingsDirectory : boardSettingsRoot;

            XmlConfigurator.Configure();
        }

        public static List<ILoggerRepository> GetRepositories()
        {
            var results = LogManager.GetAllRepositories();
            return results.ToList();
        }

        private static List<ILoggerInfo> _loggerList = null;
        public static List<ILoggerInfo> LoggerList
        {
            get
            {
                // Created lazily on first access, so callers never see null.
                if(_loggerList == null)
                {
                    _loggerList = new List<ILoggerInfo>();
                }
                return _loggerList;
            }
        }

        private static string MainLogFile
        {
            get
            {
                // Built from the entry assembly's version: version 10.2 gives SonoLab_10_2.log,
                // while a minor version other than 0, 1 or 2 gives an empty string.
                var version = Assembly.GetEntryAssembly().GetName().Version;
                var majorVersion = version.Major.ToString();
                var minorVersion = version.Minor.ToString();
                switch (minorVersion)
                {
                    case "0":
                    case "1":
                    case "2":
                        return "SonoLab_" + majorVersion + "_" + minorVersion + ".log";
                    default:
                        return string.Empty;
                }
            }
        }

        private static string ErrorLogFile
        {
            get
            {
                // Follows the same version rule as MainLogFile with an -Errors suffix, for example
                // SonoLab_10_2-Errors.log.
                var version = Assembly.GetEntryAssembly().GetName().Version;
                var majorVersion = version.Major.ToString();
                var minorVersion = version.Minor.ToString();
                switch (minorVersion)
                {
                    case "0":
                    case "1":
                    case "2":
                        return "SonoLab_" + majorVersion + "_" + minorVersion + "-Errors.log";
                    default:
                        return string.Empty;
                }
            }
        }

        private static FileAppender MainAppender { get; set; }

        private static LoggerInfo MainLoggerInfo { get; set; }

        private static FileAppender ErrorAppender { get; set; }

        private static LoggerInfo ErrorLoggerInfo { get; set; }

        private static FileLogger MainErrorLogger { get; set; }

        private static void GetAppendersAndLoggers()
        {
            // Indexing happens once, because a non-empty LoggerList skips the whole scan.
            if (LoggerList != null && LoggerList.Count > 0) return;

            foreach (var appender in (from a in LogManager.GetRepository().GetAppenders() where a is FileAppender select a))
            {
                var fa = appender as FileAppender;
                var fileinfo = new FileInfo(fa.File);

                // Appenders are matched by file name alone, ignoring the directory, and a later
                // match overwrites an earlier one.
                if(fileinfo.Name == MainLogFile)
                {
                    MainAppender = fa;
                }
                else if (fileinfo.Name == ErrorLogFile)
                {
                    ErrorAppender = fa;
                }
            }

            var hier = LogManager.GetRepository() as Hierarchy;

            var loggers = LogManager.GetRepository().GetCurrentLoggers().ToList();

            var count = 0;

            foreach (var log in loggers)
            {
                count++;
                var logger = hier.GetLogger(log.Name, hier.LoggerFactory);

                var appenders = logger.Appenders.ToArray().ToList();

                // A logger with no appenders of its own gets two entries, one for the main
                // appender and one for the error appender; LoggerInfo throws ArgumentNullException
                // if either appender was not found above.
                if(appenders == null || appenders.Count == 0)
                {
                    Debug.WriteLine($"[{count}] appender = NONE\tlogger = {log.Name}");
                    LoggerList.Add(new LoggerInfo(MainAppender, logger, MainErrorLogger));
                    LoggerList.Add(new LoggerInfo(ErrorAppender, logger, MainErrorLogger));
                }

                // Loggers that have appenders get one entry per FileAppender with no FileLogger
                // attached, and other appender types are skipped.
                foreach (var appender in appenders.OfType<FileAppender>())
                {
                    Debug.WriteLine($"[{count}] appender = {appender.Name}\tlogger = {log.Name}");
                    LoggerList.Add(new LoggerInfo(appender, logger, null));                    
                }                
            }
        }
    }
}
