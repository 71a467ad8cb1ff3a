/*
 * Injectable exception wrapper that, unlike the static ExceptionHandler, checks the instrument's
 * status when it catches a failure. If IInstrumentStatus reports a critical error, the log text
 * comes from IInstrument.CreateCriticalErrorMessage and the critical dialog is shown. Otherwise
 * the caller's message and the standard error dialog are used. The showUI flag overrides any
 * callback and limits handling to logging, and neither wrapper asks the logger for stack traces.
 */
using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Taldarix.Common.Exceptions
{
    public class SonoLabExceptionHandler : ISonoLabExceptionHandler
    {
        #region Constructor
        /// <summary>
        /// Dependencies are only stored; none is called until a wrapped action fails.
        /// </summary>
        public SonoLabExceptionHandler(IEventAggregator eventAggregator, IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            _eventAggregator = eventAggregator;
            _instrumentStatus = instrumentStatus;
            _instrument = instrument;
        }
        #endregion

        #region Members

        private IEventAggregator _eventAggregator;
        private IInstrumentStatus _instrumentStatus;
        private IInstrument _instrument;

        #endregion

        #region ISonoLabExceptionHandler interface methods

        /// <summary>
        /// Runs action on the calling thread and swallows every failure except an abort, which is
        /// rethrown. Nothing is returned, so callers cannot tell success from a handled failure.
        /// </summary>
        public void ExecuteLogAndDisplayException(Action action, ILogger logger, string message = "SonoLab Error",
                            LogAction logAction = LogAction.Error, Func<Exception, LogAndDisplayOption> handleExceptionLogAndDisplay = null, bool showUI = true)
       {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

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
                // showUI false overrides the callback: even a callback answer that asks for
                // display becomes LogOnly.
                if (!showUI)
                {
                    logAndDisplay = LogAndDisplayOption.LogOnly;
                }
                // CriticalError is read when the exception is caught, after the action ran, so a
                // failure that itself sets the critical state gets the critical message and
                // dialog.
                if (_instrumentStatus.CriticalError)
                {
                    // The critical text is built from e.Message and replaces the caller's message
                    // in both the log and the dialog.
                    string criticalMsg = _instrument.CreateCriticalErrorMessage(e.Message);
                    if (logAndDisplay.Log())
                    {
                        logger.Log(logAction, criticalMsg, e, false);
                    }
                    if (logAndDisplay.Display())
                    {
                        DisplayCriticalException(e, criticalMsg);
                    }
                }
                else
                {
                    if (logAndDisplay.Log())
                    {
                        logger.Log(logAction, message, e, false);
                    }
                    if (logAndDisplay.Display())
                    {
                        DisplayException(e);
                    }
                }
            }
        }

        /// <summary>
        /// This method send work off the UtilThread
        /// For now its purpose is to prevent deadlock when a call is made to AbortMotion
        /// on the UtilThread the UtilThread will wait while the the worker thread completes
        /// when we are responding to an exception it is possible that we could already be on the 
        /// worker thread which would cause a deadlock
        /// </summary>
        /// <param name="action"></param>
        /// <param name="logger"></param>
        /// <param name="message"></param>
        /// <param name="logAction"></param>
        /// <param name="handleExceptionLogAndDisplay"></param>
        /// <param name="showUI"></param>
        /// <returns></returns>
        public Task ExecuteLogAndDisplayExceptionAsync(Action action, ILogger logger,
                string message = "SonoLab Error", LogAction logAction = LogAction.Error,
                Func<Exception, LogAndDisplayOption> handleExceptionLogAndDisplay = null, bool showUI = true)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // Unlike the synchronous overload, aborts are caught and dropped inside the task. The
            // task therefore completes normally for aborts and for every handled failure; it
            // faults only if the callback, logger or dialog code throws.
            return Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (SonoLabActivityAbortException)
                {
                    // we don't want to display activity aborted errors to user
                }
                catch (Exception e)
                {
                    LogAndDisplayOption logAndDisplay = handleExceptionLogAndDisplay == null ? LogAndDisplayOption.LogAndDisplay : handleExceptionLogAndDisplay(e);
                    if (!showUI)
                    {
                        logAndDisplay = LogAndDisplayOption.LogOnly;
                    }
                    // Same critical-state branch as the synchronous overload, evaluated on the
                    // pool thread.
                    if (_instrumentStatus.CriticalError)
                    {
                        string criticalMsg = _instrument.CreateCriticalErrorMessage(e.Message);
                        if (logAndDisplay.Log())
                        {
                            logger.Log(logAction, criticalMsg, e, false);
                        }

                        if (logAndDisplay.Display())
                        {
                            DisplayCriticalException(e, criticalMsg);
                        }
                    }
                    else
                    {
                        if (logAndDisplay.Log())
                        {
                            logger.Log(logAction, message, e, false);
                        }

                        if (logAndDisplay.Display())
                        {
                            DisplayException(e);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Same chain report as ExceptionHandler.CreateExceptionMessage, but without the property
        /// section or the FileNotFoundException file name. The timestamp is formatted by
        /// ToLongDateTimeString.
        /// </summary>
        public string CreateExceptionMessage(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException(nameof(ex));
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Time: " + DateTime.Now.ToLongDateTimeString());
            // Puts a dash line between chain levels but not before the first.
            bool needDelimiter = false;
            for (; ex != null; ex = ex.InnerException)
            {
                if (needDelimiter)
                {
                    sb.AppendLine("----------------------");
                }
                sb.AppendLine("Type: " + ex.GetType().FullName);
                sb.AppendLine("Message: " + ex.Message);
                sb.AppendLine("Stack: " + ex.StackTrace);
                System.Collections.IDictionary exData = ex.Data;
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

        #endregion

        #region Private helper methods

        private void DisplayException(Exception ex, string title = "SonoLab Error")
        {
            StaticDialogBoxManager.ShowErrorDialog(title, ex);
        }

        /// <summary>
        /// Uses a view model so the dialog's ExceptionMessage can be replaced by criticalMsg. A
        /// null or empty criticalMsg keeps whatever the view model set from ex.
        /// </summary>
        private void DisplayCriticalException(Exception ex, string criticalMsg, string title = "Critical SonoLab Error")
        {
            ExceptionDialogViewModel eVM = new ExceptionDialogViewModel(title, ex);
            if (!string.IsNullOrEmpty(criticalMsg))
            {
                eVM.ExceptionMessage = criticalMsg;
            }
            // Shown through CriticalExceptionDialogView rather than the standard error dialog that
            // DisplayException uses.
            StaticDialogBoxManager.ShowDialog(title, eVM, typeof(CriticalExceptionDialogView), true, true);
        }
        #endregion

    }
}
