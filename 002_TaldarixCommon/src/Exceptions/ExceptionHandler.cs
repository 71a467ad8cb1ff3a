/*
 * Runs caller-supplied delegates inside try/catch wrappers that log, show an error dialog, ignore
 * or rethrow failures, and turns exception chains into text reports. Every wrapper lets
 * SonoLabActivityAbortException pass its general catch untouched, so an abort is never swallowed;
 * in the async wrapper it faults the returned task instead. Logging goes either to the logger
 * argument through LogException, or to the class-wide _logger for the ignoring helpers. Display
 * goes through StaticDialogBoxManager, modal or non-modal. The only shared mutable state is
 * NonModalExceptionWindow, which keeps the last non-modal error window so the next failure can
 * close it.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Taldarix.Common.Exceptions
{
    public static class ExceptionHandler
    {
        /// <summary>
        /// Last non-modal error window opened by ExecuteLogAndDisplayException; being static, it is
        /// shared by every caller and thread using this class.
        /// </summary>
        private static Window NonModalExceptionWindow { get; set; }

        /// <summary>
        /// Returns true if action completes, false if it threw and rethrow is off. On failure the
        /// optional callback decides whether to log, display or both; with no callback both happen.
        /// With rethrow true the exception is logged and shown first and then re-raised, so a
        /// failure never comes back as false.
        /// </summary>
        public static bool ExecuteLogAndDisplayException(Action action, ILogger logger,
            string logMessage = "SonoLab Error", LogAction logAction = LogAction.Error,
            Func<Exception, LogAndDisplayOption> handleExceptionLogAndDisplay = null,
            bool nonModal = false, bool rethrow = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            bool success = false;
            try
            {
                action();
                success = true;
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The callback can replace the default choice; DontDisplayUserCancelledMotion is
                // one callback with the matching signature.
                LogAndDisplayOption logAndDisplay = handleExceptionLogAndDisplay == null ? LogAndDisplayOption.LogAndDisplay : handleExceptionLogAndDisplay(e);
                if (logAndDisplay.Log())
                {
                    // Logs logMessage exactly as given, not LogException's caller-name default,
                    // and always asks for the stack trace.
                    logger.Log(logAction, logMessage, e, true);
                }
                if (logAndDisplay.Display())
                {
                    if (nonModal)
                    {
                        // A WPF Window belongs to its UI thread while this catch can run on any
                        // thread, so the old window is closed through UIHelpers.Invoke.
                        UIHelpers.Invoke(() =>
                        {
                            NonModalExceptionWindow?.Close();
                        });
                        // A second non-modal failure closes the first failure's window before
                        // opening its own, so only the newest window is tracked.
                        NonModalExceptionWindow = DisplayExceptionNonModal(e);
                    }
                    else
                    {
                        DisplayException(e);
                    }
                }

                if (rethrow)
                {
                    throw;
                }
            }
            return success;
        }

        /// <summary>
        /// Signature matches the handleExceptionLogAndDisplay callback. A SonoLabMotionException
        /// whose MotionControllerError is UserTerminated is logged but not displayed; every other
        /// exception, motion or not, gets the default of logging and display.
        /// </summary>
        public static LogAndDisplayOption DontDisplayUserCancelledMotion(Exception ex)
        {
            if (ex is SonoLabMotionException sme && sme.MotionControllerError == MotionErrorType.UserTerminated)
            {
                return LogAndDisplayOption.LogOnly;
            }
            else
            {
                return LogAndDisplayOption.LogAndDisplay;
            }
        }

        // See also SonoLabExceptionHandler which provides similar routines through extensibility
        public static Task ExecuteLogAndDisplayExceptionAsync(Action action, ILogger logger,
            string caption = "SonoLab Error", LogAction logAction = LogAction.Error,
            Func<Exception, LogAndDisplayOption> handleExceptionLogAndDisplay = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // The action, logging and display all run on a thread-pool thread, not the caller's
            // thread. Handled failures let the task complete normally, but an abort is rethrown
            // inside the lambda and leaves the task faulted. There is no rethrow or non-modal
            // option here, and caption becomes the log message, not a dialog title.
            Task t = Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (SonoLabActivityAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    LogAndDisplayOption logAndDisplay = handleExceptionLogAndDisplay == null ? LogAndDisplayOption.LogAndDisplay : handleExceptionLogAndDisplay(e);
                    if (logAndDisplay.Log())
                    {
                        LogException(e, logger, caption, logAction, true);
                    }
                    if (logAndDisplay.Display())
                    {
                        DisplayException(e);
                    }
                }
            });
            return t;
        }

        /// <summary>
        /// Class-wide logger for the ignoring helpers, which take no logger argument.
        /// </summary>
        private static ILogger _logger = LoggerManager.GetLogger();

        /// <summary>
        /// Handles an already-caught exception without running anything. LogException gets a null
        /// message, so the log text comes from SystemHelpers.GetCallerMethodName, and title is used
        /// only for the modal dialog.
        /// </summary>
        public static void LogAndDisplayException(Exception ex, ILogger logger,
            string title = "SonoLab Error", LogAction logAction = LogAction.Error, bool logStackTrace = false)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            LogException(ex, logger, null, logAction, logStackTrace);
            DisplayException(ex, title);
        }

        /// <summary>
        /// Returns true on success and false on any failure except an abort. logIgnoredException
        /// only controls the warning written to _logger.
        /// </summary>
        public static bool ExecuteAndIgnoreAllExceptions(Action action, bool logIgnoredException = true)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            bool success = false;
            try
            {
                action();
                success = true;
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The warning interpolates ex, so its text is whatever that exception type's
                // ToString returns.
                if (logIgnoredException)
                    _logger.Warn($"Ignoring exception:{Environment.NewLine}{ex}", ex);
            }
            return success;
        }

        /// <summary>
        /// Catches only exceptions whose runtime type equals one listed in exceptionTypesToIgnore.
        /// A subclass of a listed type is not caught and propagates, as does every unlisted type.
        /// Ignored failures are not logged and return false.
        /// </summary>
        public static bool ExecuteAndIgnoreExceptions(Action action, params Type[] exceptionTypesToIgnore)
        {
            bool success = false;
            try
            {
                action();
                success = true;
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception ex) when (exceptionTypesToIgnore.Contains(ex.GetType()))
            {
                //do nothing
            }
            return success;
        }

        /// <summary>
        /// A null function returns defaultValue without running anything. Only an exception of
        /// exactly exType is swallowed, logged as a warning and replaced by defaultValue; any other
        /// type, including subclasses of exType, propagates.
        /// </summary>
        public static T ExecuteAndIgnoreExceptionReturnDefault<T>(Func<T> function, Type exType, T defaultValue = default(T))
        {
            if (function == null)
            {
                return defaultValue;
            }

            T returnValue;
            try
            {
                returnValue = function();
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception exc) when (exc.GetType() == exType)
            {
                _logger.Warn($"Ignoring exception:{Environment.NewLine}{exc}", exc);
                returnValue = defaultValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns true on success, or false if the action threw and rethrow is off. With a null
        /// message, LogException labels the entry with the caller's method name; the stack trace is
        /// always logged.
        /// </summary>
        public static bool ExecuteAndLogException(Action action, ILogger logger, string message = null, LogAction logAction = LogAction.Error, bool rethrow = false)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            bool success = false;
            try
            {
                action();
                success = true;
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex, logger, message, logAction, true);
                if (rethrow)
                    throw;
            }
            return success;
        }

        /// <summary>
        /// Returns the function's value, or resultIfException when it throws and rethrow is off. A
        /// failure therefore cannot be told apart from a real result equal to resultIfException.
        /// </summary>
        public static T ExecuteAndLogException<T>(Func<T> function, ILogger logger, T resultIfException = default(T), string message = null, LogAction logAction = LogAction.Error, bool rethrow = false)
        {
            if (function == null)
            {
                throw new ArgumentNullException(nameof(function));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            T result;
            try
            {
                result = function();
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex, logger, message, logAction, true);
                if (rethrow)
                {
                    throw;
                }
                result = resultIfException;
            }

            return result;
        }

        /// <summary>
        /// Like the logging overload, but also shows a modal dialog before any rethrow, so the user
        /// sees the error even when it is re-raised. There is no callback, so every non-abort
        /// failure is both logged and displayed.
        /// </summary>
        public static T ExecuteLogAndDisplayException<T>(Func<T> function, ILogger logger, T resultIfException = default(T), string message = null, LogAction logAction = LogAction.Error, bool rethrow = false)
        {
            if (function == null)
            {
                throw new ArgumentNullException(nameof(function));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            T result;
            try
            {
                result = function();
            }
            catch (SonoLabActivityAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogException(ex, logger, message, logAction, true);
                DisplayException(ex);
                if (rethrow)
                {
                    throw;
                }
                result = resultIfException;
            }

            return result;
        }

        /// <summary>
        /// Central log call for most wrappers. When message is null, the text becomes "Exception in
        /// " followed by whatever SystemHelpers.GetCallerMethodName returns.
        /// </summary>
        public static void LogException(Exception ex, ILogger logger, string message = null, LogAction logAction = LogAction.Error, bool logStackTrace = false)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (message == null)
            {
                string callerMethodName = SystemHelpers.GetCallerMethodName();
                message = $"Exception in {callerMethodName}";
            }
            logger.Log(logAction, message, ex, logStackTrace);
        }

        /// <summary>
        /// Names skipped by CreateExceptionPropertyMessage. Message, Data, InnerException and
        /// StackTrace are printed by CreateExceptionMessage's chain loop instead. A name a type
        /// lacks simply matches nothing.
        /// </summary>
        readonly static string[] _propertiesToIgnore = new[] { "Message", "Data", "InnerException", "TargetSite", "StackTrace", "HelpLink", "Source", "Namespace" };

        /// <summary>
        /// Builds a multi-line report: a timestamp, then the outer exception's extra public
        /// properties. After that, for the outer exception and each inner one in turn, it adds the
        /// type, the message, the FileNotFoundException file name if any, the stack and the Data
        /// entries.
        /// </summary>
        public static string CreateExceptionMessage(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            StringBuilder sb = new StringBuilder();
            // Local time in month/day/year order, on a 24-hour clock with milliseconds.
            sb.AppendLine($"Time: { DateTime.Now:MM/dd/yyyy HH:mm:ss.fff}");

            // Lists properties only for the outermost exception, and passes includeData false
            // because the loop below prints Data at every level.
            sb.Append(CreateExceptionPropertyMessage(ex, false));
            // Set after the first pass, so dashes only separate levels. An outer exception with
            // one inner one yields its block, a dash line, then the inner block, with no leading
            // dash line.
            bool needDelimiter = false;
            for (; ex != null; ex = ex.InnerException)
            {
                if (needDelimiter)
                {
                    sb.AppendLine("----------------------");
                }
                sb.AppendLine("Type: " + ex.GetType().FullName);
                sb.AppendLine("Message: " + ex.Message);
                if (ex is FileNotFoundException fileNotFound && !string.IsNullOrEmpty(fileNotFound.FileName))
                {
                    sb.AppendLine("Filename: " + fileNotFound.FileName);
                }
                // StackTrace is null for an exception that was never thrown, which concatenates to
                // nothing after the label.
                sb.AppendLine("Stack: " + ex.StackTrace);
                IDictionary exData = ex.Data;
                if ((exData != null) && (exData.Count > 0))
                {
                    sb.AppendLine("Data:");
                    foreach (object key in exData.Keys)
                    {
                        sb.AppendLine($"    {key} = {exData[key]}");
                    }
                }

                needDelimiter = true;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes each public instance property not in _propertiesToIgnore as "ex.Name = value" on
        /// a new line. Examples are HResult on any exception and MotionControllerError on a
        /// SonoLabMotionException. The order is whatever reflection returns.
        /// </summary>
        public static string CreateExceptionPropertyMessage(Exception ex, bool includeData)
        {
            StringBuilder sb = new StringBuilder();
            IEnumerable<PropertyInfo> properties = ex.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty)
                .Where(pi => !_propertiesToIgnore.Contains(pi.Name));
            foreach (PropertyInfo property in properties)
            {
                // A getter that throws drops only that property from the text, with a warning on
                // _logger, rather than failing the whole report.
                ExecuteAndIgnoreAllExceptions(() =>
                {
                    string propertyName = property.Name;
                    string value = FormatObject(property.GetValue(ex));
                    sb.Append($"{Environment.NewLine}ex.{propertyName} = {value}");
                });
            }

            if (includeData)
            {
                foreach (object key in ex.Data.Keys)
                {
                    ExecuteAndIgnoreAllExceptions(() =>
                    {
                        string value = FormatObject(ex.Data[key]);
                        sb.Append($"\nex.Data[{key}] = {value}");
                    });
                }
            }
            return sb.ToString();
        }

        private static string FormatObject(object obj)
        {
            // Null values print as <null> instead of empty text.
            return obj?.ToString() ?? "<null>";
        }

        private static void DisplayException(Exception ex, string title = "SonoLab Error")
        {
            // Modal error dialog through StaticDialogBoxManager; every modal display path in this
            // class ends here.
            StaticDialogBoxManager.ShowErrorDialog(title, ex);
        }

        private static Window DisplayExceptionNonModal(Exception ex, string title = "SonoLab Error")
        {
            // Returns the window so ExecuteLogAndDisplayException can store it and close it on the
            // next non-modal failure.
            return StaticDialogBoxManager.ShowErrorDialogNonModal(title, ex);
        }
    }
}
