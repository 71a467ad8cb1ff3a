using System;
using System.ComponentModel.Design;
using System.Threading.Tasks;

namespace Taldarix.Common.Interfaces
{
    public interface ISonoLabExceptionHandler
    {
        /// <summary>
        /// Attempt to execute some code, log exceptions and optionally display them to the user.
        /// </summary>
        /// <param name="action">A function with no parameters and no return value that does some work that may throw an exception.</param>
        /// <param name="message">A short message containing a general description of what went wrong.</param>
        void ExecuteLogAndDisplayException(Action action,
                ILogger logger,
                string message = "SonoLab Error",
                LogAction logAction = LogAction.Error,
                Func<Exception, LogAndDisplayOption> handleExceptionLogAndDisplay = null,
                bool showUI = true);
        Task ExecuteLogAndDisplayExceptionAsync(Action action,
                ILogger logger,
                string caption = "SonoLab Error",
                LogAction logAction = LogAction.Error,
                Func<Exception, LogAndDisplayOption> handleExceptionLogAndDisplay = null,
                bool showUI = true);
        string CreateExceptionMessage(Exception ex);
    }

    /// <summary>
    /// Exception logging and display options to use when catching an exception.
    /// </summary>
    public enum LogAndDisplayOption
    {
        LogAndDisplay,
        LogOnly,
        DisplayOnly,
        NeitherLogNorDisplay
    }
}
